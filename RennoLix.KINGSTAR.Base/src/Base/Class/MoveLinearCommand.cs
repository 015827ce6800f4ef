/*
 * Tracks a linear move to an array Position and lets its velocity, acceleration, deceleration and
 * jerk be retuned while the move is Busy. The target, coordinate system, buffer mode and
 * transition settings are set by the constructor. Every profile setter saves the value and calls
 * Update, which, under the subsystem's tickLock, sends the four values with the current status to
 * the motion object and adopts the returned status.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.LinearMove(double[], double, double, double, double, McCoordSystem, McBufferMode, McTransitionMode, double[])"/>.
    /// </summary>
    /// <remarks>
    /// Note that a command maintains internally a reference to the underlying <see cref="Motion"/> object.
    /// This means that you must still call <see cref="Dispose"/> before disposing the <see cref="Motion"/> object.
    /// </remarks>
    /// <seealso cref="Motion.LinearMove(double[], double, double, double, double, McCoordSystem, McBufferMode, McTransitionMode, double[])"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class MoveLinearCommand : KsCommand, IMoveLinearCommand
    {
        /// <summary>
        /// The constructor assigns these fields directly; going through the properties instead
        /// would call Update during construction.
        /// </summary>
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        /// <inheritdoc cref="IMoveLinearCommand.CoordSystem"/>
        [Description("Planning coordinate system.")]
        public McCoordSystem CoordSystem { get; private set; }

        /// <inheritdoc cref="IMoveLinearCommand.BufferMode"/>
        [Description("Buffer mode.")]
        public McBufferMode BufferMode { get; private set; }

        /// <inheritdoc cref="IMoveLinearCommand.TransitionMode"/>
        [Description("Blend mode.")]
        public McTransitionMode TransitionMode { get; private set; }

        /// <inheritdoc cref="IMoveLinearCommand.TransitionParameter"/>
        [Description("Blend parameters.")]
        public double[] TransitionParameter { get; private set; }


        /// <inheritdoc cref="IMoveLinearCommand.Position"/>
        [Description("Target position to move to.")]
        public double[] Position { get; private set; }


        /// <inheritdoc cref="IMoveLinearCommand.Velocity"/>
        [DisplayName("Velocity")]
        [Description("Target maximum speed.")]
        public double Velocity
        {
            get => this._velocity;
            set
            {
                // The value is saved before Update so that Update, which reads the getter, sends
                // it; if the status is not Busy, the value stays here unsent.
                this._velocity = value;
                this.Update();
            }
        }

        /// <inheritdoc cref="IMoveLinearCommand.Acceleration"/>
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

        /// <inheritdoc cref="IMoveLinearCommand.Deceleration"/>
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

        /// <inheritdoc cref="IMoveLinearCommand.Jerk"/>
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
        /// The Position and transitionParameter arrays are kept by reference, so later edits the
        /// caller makes to them show through the properties but are never sent by Update.
        /// </summary>
        internal MoveLinearCommand(BaseSubsystem subsystem,
                                   KsCommandStatus status,
                                   double[] position,
                                   double velocity,
                                   double acceleration,
                                   double deceleration,
                                   double jerk,
                                   McCoordSystem coordSystem,
                                   McBufferMode bufferMode,
                                   McTransitionMode transitionMode,
                                   double[] transitionParameter) : base(subsystem, status)
        {
            this.Position = position;
            this._velocity = velocity;
            this._acceleration = acceleration;
            this._deceleration = deceleration;
            this._jerk = jerk;
            this.CoordSystem = coordSystem;
            this.BufferMode = bufferMode;
            this.TransitionMode = transitionMode;
            this.TransitionParameter = transitionParameter;
        }

        private void Update()
        {
            // The lock serializes this method with other holders of tickLock, so two of them never
            // read or replace the status at once.
            lock (this._subsystem.tickLock)
            {
                // Commands that are no longer Busy skip the controller call and the removal check.
                if (!this._status.Busy)
                {
                    return;
                }

                // 0 is passed for the first and third arguments, so Position is never resent and
                // only the profile values change. The returned byte array replaces the status that
                // was passed in.
                this._status = new KsCommandStatus<byte[]>(this._subsystem.motion.UpdateCommand(0, this.Velocity, 0, this.Acceleration, this.Deceleration, this.Jerk, this._status));

                var removeCommand = false;
                // When UpdateProperties sets removeCommand to true, the subsystem drops this
                // command before the lock is released.
                this.UpdateProperties(ref removeCommand);

                if (removeCommand)
                {
                    this._subsystem.RemoveCommand(this);
                }
            }
        }
    }
}
