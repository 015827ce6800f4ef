/*
 * Keeps the parameters of a running continuous relative move and forwards changes to them to the
 * controller. Distance, Velocity, EndVelocity, Acceleration, Deceleration and Jerk can be set at
 * any time. Each setter saves the value and calls Update, which holds the subsystem's tickLock
 * throughout and does its work only while the status is Busy. BufferMode is set only by the
 * constructor.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.ContinuousRelativeMove(double, double, double, double, double, double, McBufferMode)"/>.
    /// </summary>
    /// <seealso cref="Motion.ContinuousRelativeMove(double, double, double, double, double, double, McBufferMode)"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class MoveContinuousRelativeCommand : KsCommand, IMoveContinuousRelativeCommand
    {
        /// <summary>
        /// The constructor writes these fields directly, so creating the command does not call
        /// Update.
        /// </summary>
        private double _distance;
        private double _velocity;
        private double _endVelocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        /// <inheritdoc cref="IMoveContinuousRelativeCommand.BufferMode"/>
        public McBufferMode BufferMode { get; private set; }


        /// <inheritdoc cref="IMoveContinuousRelativeCommand.Distance"/>
        [DisplayName("Distance")]
        [Description("Distance relative to the current position to move.")]
        public double Distance
        {
            get => this._distance;
            set
            {
                // The field must be set before Update runs, because Update reads Distance through
                // the getter; an equal value is not filtered out and is sent again.
                this._distance = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveContinuousRelativeCommand.Velocity"/>
        [DisplayName("Velocity")]
        [Description("Target maximum speed.")]
        public double Velocity
        {
            get => this._velocity;
            set
            {
                this._velocity = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveContinuousRelativeCommand.EndVelocity"/>
        [DisplayName("End Velocity")]
        [Description("Motor speed after completing this position.")]
        public double EndVelocity
        {
            get => this._endVelocity;
            set
            {
                this._endVelocity = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveContinuousRelativeCommand.Acceleration"/>
        [DisplayName("Acceleration")]
        [Description("Acceleration of the move path.")]
        public double Acceleration
        {
            get => this._acceleration;
            set
            {
                this._acceleration = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveContinuousRelativeCommand.Deceleration"/>
        [DisplayName("Deceleration")]
        [Description("Deceleration of the move path.")]
        public double Deceleration
        {
            get => this._deceleration;
            set
            {
                this._deceleration = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveContinuousRelativeCommand.Jerk"/>
        [DisplayName("Jerk")]
        [Description("Jerk of the move profile.")]
        public double Jerk
        {
            get => this._jerk;
            set
            {
                this._jerk = value;
                Update();
            }
        }


        /// <summary>
        /// Only the status and subsystem go to the base class; the numeric arguments are stored as
        /// given, with no range checks.
        /// </summary>
        internal MoveContinuousRelativeCommand(BaseSubsystem subsystem,
                                               KsCommandStatus status,
                                               double distance,
                                               double velocity,
                                               double endVelocity,
                                               double acceleration,
                                               double deceleration,
                                               double jerk,
                                               McBufferMode bufferMode) : base(subsystem, status)
        {
            this._distance = distance;
            this._velocity = velocity;
            this._endVelocity = endVelocity;
            this._acceleration = acceleration;
            this._deceleration = deceleration;
            this._jerk = jerk;
            this.BufferMode = bufferMode;
        }

        private void Update()
        {
            // The lock makes the Busy check, the status replacement and a possible removal one
            // step with respect to other holders of tickLock.
            lock (this._subsystem.tickLock)
            {
                if (!this._status.Busy)
                {
                    return;
                }

                // Distance takes the first argument, the slot the absolute variant uses for
                // Position, and EndVelocity takes the third. The byte array result is wrapped as
                // the new status, replacing the one passed in.
                this._status = new KsCommandStatus<byte[]>(this._subsystem.motion.UpdateCommand(this.Distance, this.Velocity, this.EndVelocity, this.Acceleration, this.Deceleration, this.Jerk, this._status));

                var removeCommand = false;
                // removeCommand starts false and is left to UpdateProperties; when it comes back
                // true, the subsystem drops this command.
                this.UpdateProperties(ref removeCommand);

                if (removeCommand)
                {
                    this._subsystem.RemoveCommand(this);
                }
            }
        }
    }
}
