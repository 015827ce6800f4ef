/*
 * Wraps a single-axis continuous relative move as a MotionCommand. CommandSpecificAction reads
 * every property on each call and passes them to the API's MoveContinuousRelative for the bound
 * axis. Distance, ContinuousUpdate and BufferMode are locked while Busy. End velocity, velocity,
 * acceleration, deceleration and jerk may change during a run only when ContinuousUpdate is true.
 * Results return through ref arguments, and the end-velocity flag is copied into InEndVelocity,
 * which ResetCommand clears again.
 */
using System;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class MotionMoveContinuousRelative : MotionCommand
    {
        public Axis Axis {
            get;
            private set;
        }

        #region Parameters
        private double _distance;
        public double Distance
        {
            get { return _distance; }
            set
            {
                // The same-value return comes before the Busy check, so assigning the current
                // distance while running does nothing instead of throwing.
                if (_distance == value) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the command is running");
                _distance = value;
                OnPropertyChanged("Distance");
            }
        }

        private bool _continuousUpdate;
        /// <summary>
        /// This is refused while Busy, so the mode stays fixed for a run and decides whether the
        /// setters below may change values mid-run.
        /// </summary>
        public bool ContinuousUpdate
        {
            get { return _continuousUpdate; }
            set
            {
                // With no same-value shortcut, even assigning the current value throws while Busy
                // and otherwise always notifies.
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _continuousUpdate = value;
                OnPropertyChanged("ContinuousUpdate");
            }
        }

        private double _endVelocity;
        public double EndVelocity
        {
            get { return _endVelocity; }
            set
            {
                if (_endVelocity == value) return;
                // This is allowed while Busy only when ContinuousUpdate is on, and
                // CommandSpecificAction sends the current value on its next call.
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _endVelocity = value;
                OnPropertyChanged("EndVelocity");
            }
        }

        private double _velocity;
        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value) return;
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        private double _acceleration;
        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration == value) return;
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _acceleration = value;
                OnPropertyChanged("Acceleration");
            }
        }

        private double _deceleration;
        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) return;
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        private double _jerk;
        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) return;
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        private API.MC_BufferMode _bufferMode;
        public API.MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }

        private bool _inEndVelocity;
        /// <summary>
        /// Written only from the API's end-velocity report and by ResetCommand, and it notifies
        /// only when the value flips.
        /// </summary>
        public bool InEndVelocity
        {
            get { return _inEndVelocity; }
            private set
            {
                if (value != _inEndVelocity)
                {
                    _inEndVelocity = value;
                    OnPropertyChanged("InEndVelocity");
                }
            }
        }
        #endregion

        public MotionMoveContinuousRelative(Axis axis)
            : base(axis.container)
        {
            if (axis == null) throw new ArgumentException("You need to provide a valid axis for this move");

            // The axis is bound once here, and the private setter keeps the command on this axis.
            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Clears the last run's end-velocity flag before the base reset, so it does not carry
            // into the next run.
            InEndVelocity = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
            // Forwards the abort for this axis and queue slot to the API, which writes its outcome
            // into the ref arguments.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            // This local is needed because a property cannot be passed by ref, and it is copied
            // into InEndVelocity after the call.
            bool inEndVelocity = false;
            // Unlike the absolute variant, no direction is passed. queueIndex is passed by ref, so
            // the API may write back the slot used.
            Axis.container.aPI.MC.MoveContinuousRelative(Axis.IndexAlias, ref queueIndex, ContinuousUpdate, Distance, EndVelocity,
                Velocity, Acceleration, Deceleration, Jerk, BufferMode, ref inEndVelocity, ref busy, ref active, ref commandAborted, ref error, ref errorId);

            InEndVelocity = inEndVelocity;

            // Returns false once the move reports end velocity, abort or error, and true while
            // none of these is set.
            if (inEndVelocity || commandAborted || error) return false;
            return true;
        }
    }
}
