/*
 * Keeps a continuous absolute move that has been sent to the controller and lets its target
 * position, velocities and profile all be changed while it runs; Direction and BufferMode are set
 * only by the constructor. Every public setter stores its value and calls Update. Under tickLock
 * and only while the status is Busy, Update sends Position, Velocity, EndVelocity, Acceleration,
 * Deceleration and Jerk, together with the current status, to the motion object and replaces the
 * status with the result.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.ContinuousAbsoluteMove(double, double, double, double, double, double, McDirection, McBufferMode)"/>.
    /// </summary>
    /// <seealso cref="Motion.ContinuousAbsoluteMove(double, double, double, double, double, double, McDirection, McBufferMode)"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class MoveContinuousAbsoluteCommand : KsCommand, IMoveContinuousAbsoluteCommand
    {
        /// <summary>
        /// Update reads these backing fields through the property getters; the constructor writes
        /// them directly, so building the object sends nothing.
        /// </summary>
        private double _position;
        private double _velocity;
        private double _endVelocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        /// <inheritdoc cref="IMoveContinuousAbsoluteCommand.Direction"/>
        [Description("Move direction.")]
        public McDirection Direction { get; private set; }

        /// <inheritdoc cref="IMoveContinuousAbsoluteCommand.BufferMode"/>
        public McBufferMode BufferMode { get; private set; }


        /// <inheritdoc cref="IMoveContinuousAbsoluteCommand.Position"/>
        [DisplayName("Position")]
        [Description("Target position to move to.")]
        public double Position
        {
            get => this._position;
            set
            {
                // Changing Position resends all six values, not only the position, and setting an
                // equal value also triggers a send.
                this._position = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveContinuousAbsoluteCommand.Velocity"/>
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

        /// <inheritdoc cref="IMoveContinuousAbsoluteCommand.EndVelocity"/>
        [DisplayName("End Velocity")]
        [Description("Motor speed after completing this position.")]
        public double EndVelocity
        {
            get => this._endVelocity;
            set
            {
                // EndVelocity goes in as the third UpdateCommand argument, the slot that the
                // fixed-path commands fill with 0.
                this._endVelocity = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveContinuousAbsoluteCommand.Acceleration"/>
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

        /// <inheritdoc cref="IMoveContinuousAbsoluteCommand.Deceleration"/>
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

        /// <inheritdoc cref="IMoveContinuousAbsoluteCommand.Jerk"/>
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
        /// Direction and BufferMode are set only here; Update never sends them, so they keep their
        /// construction values.
        /// </summary>
        internal MoveContinuousAbsoluteCommand(BaseSubsystem subsystem,
                                               KsCommandStatus status,
                                               double position,
                                               double velocity,
                                               double endVelocity,
                                               double acceleration,
                                               double deceleration,
                                               double jerk,
                                               McDirection direction,
                                               McBufferMode bufferMode) : base(subsystem, status)
        {
            this._position = position;
            this._velocity  = velocity;
            this._endVelocity = endVelocity;
            this._acceleration = acceleration;
            this._deceleration = deceleration;
            this._jerk = jerk;
            this.Direction = direction;
            this.BufferMode = bufferMode;
        }

        private void Update()
        {
            lock (this._subsystem.tickLock)
            {
                // Once the status is no longer Busy, the setters still change the stored values,
                // but no update reaches the controller and the command is not removed.
                if (!this._status.Busy)
                {
                    return;
                }

                // All six values are read back from the properties, so Update always sends the
                // latest stored set; the returned byte array becomes the new status.
                this._status = new KsCommandStatus<byte[]>(this._subsystem.motion.UpdateCommand(this.Position, this.Velocity, this.EndVelocity, this.Acceleration, this.Deceleration, this.Jerk, this._status));

                var removeCommand = false;
                // If UpdateProperties sets removeCommand, the command is taken out of the
                // subsystem while tickLock is still held.
                this.UpdateProperties(ref removeCommand);

                if (removeCommand)
                {
                    this._subsystem.RemoveCommand(this);
                }
            }
        }
    }
}
