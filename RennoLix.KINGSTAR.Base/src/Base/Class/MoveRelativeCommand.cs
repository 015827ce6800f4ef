/*
 * Keeps a relative move by a Distance from the current position; Distance and its motion profile
 * can be changed while the move runs, and BufferMode is set once. Each setter stores the value and
 * calls Update. Only while the status is Busy, and under the subsystem's tickLock, Update sends
 * Distance, Velocity, Acceleration, Deceleration and Jerk to the motion object and adopts the
 * returned status.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;


namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.RelativeMove(double, double, double, double, double, McBufferMode)"/>.
    /// </summary>
    /// <seealso cref="Motion.RelativeMove(double, double, double, double, double, McBufferMode)"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class MoveRelativeCommand : KsCommand, IMoveRelativeCommand
    {
        /// <summary>
        /// The constructor fills these fields directly, so creating the command sends nothing to
        /// the controller.
        /// </summary>
        private double _distance;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        /// <inheritdoc cref="IMoveRelativeCommand.BufferMode"/>
        public McBufferMode BufferMode { get; private set; }


        /// <inheritdoc cref="IMoveRelativeCommand.Distance"/>
        [DisplayName("Distance")]
        [Description("Distance relative to the current position to move.")]
        public double Distance
        {
            get => this._distance;
            set
            {
                // Unlike the linear and circular moves, the distance can be changed after the move
                // is issued; it is resent together with the four profile values, even when it
                // equals the old one.
                this._distance = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveRelativeCommand.Velocity"/>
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

        /// <inheritdoc cref="IMoveRelativeCommand.Acceleration"/>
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

        /// <inheritdoc cref="IMoveRelativeCommand.Deceleration"/>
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

        /// <inheritdoc cref="IMoveRelativeCommand.Jerk"/>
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
        /// Values are stored as given, with no checks; status and subsystem go to the base
        /// constructor.
        /// </summary>
        internal MoveRelativeCommand(BaseSubsystem subsystem,
                                     KsCommandStatus status,
                                     double distance,
                                     double velocity,
                                     double acceleration,
                                     double deceleration,
                                     double jerk,
                                     McBufferMode bufferMode) : base(subsystem, status)
        {
            this._distance = distance;
            this._velocity = velocity;
            this._acceleration = acceleration;
            this._deceleration = deceleration;
            this._jerk = jerk;
            this.BufferMode = bufferMode;
        }

        private void Update()
        {
            lock (this._subsystem.tickLock)
            {
                // Once the status is no longer Busy, Update returns before any controller call or
                // removal.
                if (!this._status.Busy)
                {
                    return;
                }

                // Distance goes in the first argument and 0 in the third, the slot the continuous
                // relative move uses for its end velocity; the result is wrapped as the new
                // status.
                this._status = new KsCommandStatus<byte[]>(this._subsystem.motion.UpdateCommand(this.Distance, this.Velocity, 0, this.Acceleration, this.Deceleration, this.Jerk, this._status));

                var removeCommand = false;
                // A true flag from UpdateProperties removes the command from the subsystem while
                // tickLock is held.
                this.UpdateProperties(ref removeCommand);

                if (removeCommand)
                {
                    this._subsystem.RemoveCommand(this);
                }
            }
        }
    }
}
