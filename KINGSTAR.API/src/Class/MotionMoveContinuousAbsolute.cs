/*
 * Wraps a single-axis continuous absolute move as a MotionCommand. The properties hold the move
 * parameters, and CommandSpecificAction reads all of them on each call and passes them to the
 * API's MoveContinuousAbsolute for the bound axis. Position, ContinuousUpdate and BufferMode are
 * locked while Busy. End velocity, velocity, acceleration, deceleration, jerk and direction may
 * change during a run only when ContinuousUpdate is true. Results come back through ref arguments,
 * and the end-velocity flag is copied into InEndVelocity, which ResetCommand clears before the
 * base reset.
 */
using System;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class MotionMoveContinuousAbsolute : MotionCommand
    {
        public Axis Axis {
            get;
            private set;
        }

        #region Parameters
        private double _position;
        public double Position
        {
            get { return _position; }
            set
            {
                // The same-value return comes before the Busy check, so assigning the current
                // position while running does nothing instead of throwing.
                if (_position == value) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the command is running");
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        private bool _continuousUpdate;
        /// <summary>
        /// This is refused while Busy, so the mode stays fixed for a run. It decides whether the
        /// motion parameters below may change mid-run.
        /// </summary>
        public bool ContinuousUpdate
        {
            get { return _continuousUpdate; }
            set
            {
                // There is no same-value shortcut here, so assigning the current value still
                // throws while Busy and otherwise always raises a change notification.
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
                // This is allowed while Busy only when ContinuousUpdate is on.
                // CommandSpecificAction reads the properties on every call, so the new value goes
                // out with its next call.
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

        /// <summary>
        /// Defaults to mcCurrentDirection, which is the value sent when Direction is never set.
        /// </summary>
        private API.MC_Direction _direction = API.MC_Direction.mcCurrentDirection;
        public API.MC_Direction Direction
        {
            get { return _direction; }
            set
            {
                if (_direction == value) return;
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _direction = value;
                OnPropertyChanged("Direction");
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

        public MotionMoveContinuousAbsolute(Axis axis)
            : base(axis.container)
        {
            if (axis == null) throw new ArgumentException("You need to provide a valid axis for this move");

            // The axis is bound once here, and the private setter keeps the command on this axis.
            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Clears the previous run's end-velocity flag before the base reset, so a restarted
            // command does not show a stale InEndVelocity.
            InEndVelocity = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
            // Forwards the abort for this axis and queue slot to the API, which writes the outcome
            // into done, error and errorId.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            // A property cannot be passed by ref, so the API writes into this local, which is then
            // published through InEndVelocity.
            bool inEndVelocity = false;
            // queueIndex is passed by ref, so the API may write back the queue slot the command
            // uses.
            Axis.container.aPI.MC.MoveContinuousAbsolute(Axis.IndexAlias, ref queueIndex, ContinuousUpdate, Position, EndVelocity,
                Velocity, Acceleration, Deceleration, Jerk, Direction, BufferMode, ref inEndVelocity, ref busy, ref active, ref commandAborted, ref error, ref errorId);

            InEndVelocity = inEndVelocity;

            // Returns false once the move is in its end velocity, aborted or in error, and true
            // while none of these has been reported.
            if (inEndVelocity || commandAborted || error) return false;
            return true;
        }
    }
}
