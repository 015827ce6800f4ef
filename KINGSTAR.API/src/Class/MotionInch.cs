/*
 * Inches one axis. Distance and the motion profile are frozen while Busy, but the InchForward and
 * InchBackward flags can be set at any time and are sent on every CommandSpecificAction call, so
 * toggling them steers a running command. Each call mirrors the reported in-velocity and done
 * flags. Aborting uses AbortCommand with the queue slot.
 */
using System;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class MotionInch : MotionCommand
    {
        public Axis Axis { get; private set; }

        #region Arguments
        private double _distance;
        /// <summary>
        /// Distance, Velocity, Acceleration, Deceleration and Jerk all throw when changed while
        /// Busy and return silently when the value is unchanged.
        /// </summary>
        public double Distance { get { return _distance; } set { if (_distance == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _distance = value; OnPropertyChanged("Distance"); } }

        private double _velocity;
        public double Velocity { get { return _velocity; } set { if (_velocity == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _velocity = value; OnPropertyChanged("Velocity"); } }

        private double _acceleration;
        public double Acceleration { get { return _acceleration; } set { if (_acceleration == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _acceleration = value; OnPropertyChanged("Acceleration"); } }

        private double _deceleration;
        public double Deceleration { get { return _deceleration; } set { if (_deceleration == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _deceleration = value; OnPropertyChanged("Deceleration"); } }

        private double _jerk;
        public double Jerk { get { return _jerk; } set { if (_jerk == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _jerk = value; OnPropertyChanged("Jerk"); } }

        #endregion

        #region ReadBack
        private bool _inVelocity;
        public bool InVelocity { get { return _inVelocity; } private set { if (value != _inVelocity) { _inVelocity = value; OnPropertyChanged("InVelocity"); } } }

        private bool _done;
        public bool Done { get { return _done; } private set { if (value != _done) { _done = value; OnPropertyChanged("Done"); } } }

        private bool _inchForward;
        /// <summary>
        /// The direction flags have no Busy guard, unlike the arguments above; they are inputs even
        /// though they sit among the readbacks.
        /// </summary>
        public bool InchForward { get { return _inchForward; } set { if (value != _inchForward) { _inchForward = value; OnPropertyChanged("InchForward"); } } }
        private bool _inchBackward;
        public bool InchBackward { get { return _inchBackward; } set { if (value != _inchBackward) { _inchBackward = value; OnPropertyChanged("InchBackward"); } } }
        #endregion



        public MotionInch(Axis axis) : base(axis.container)
        {
            if (axis == null) throw new ArgumentException("You need to provide a valid axis for this move");

            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Clearing the direction flags means a reset also drops any pending forward or
            // backward request, not only the readbacks.
            InVelocity = false;
            Done = false;
            InchForward = false;
            InchBackward = false;

            base.ResetCommand();
        }


        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
            // The abort targets the axis and the queue slot the command was given, the same path
            // as the test command.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            var inV = false;
            var done = false;
            // InchForward and InchBackward are read fresh on each call. The API reports no
            // separate active flag, so active is copied from busy after the call.
            Axis.container.aPI.MC.Inch(Axis.IndexAlias, ref queueIndex, InchForward, InchBackward, Distance, Velocity, Acceleration, Deceleration, Jerk, ref inV, ref done, ref busy, ref commandAborted, ref error, ref errorId);

            InVelocity = inV;
            Done = done;
            active = busy;

            // The method returns true only while none of done, aborted or error is reported.
            if (done || commandAborted || error) return false;
            return true;
        }
    }
}
