/*
 * Keeps a velocity move and lets its velocity and profile be changed while it runs. As in the
 * other move commands, each setter stores the value and calls Update, which sends the values under
 * tickLock while the status is Busy and adopts the returned status. A velocity change made while
 * InVelocity is true also replaces the _run completion source and raises _velocityDownloading.
 * While that flag is raised, SetCompletionSource does not complete the new source; this lasts
 * until Update has sent the change.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.VelocityMove(double, double, McDirection)"/>.
    /// </summary>
    /// <remarks>
    /// The command is indefinite; the only way to stop it is by sending an <see cref="ICommand.Stop"/> on it.
    /// <para/>
    /// Note that a command maintains internally a reference to the underlying <see cref="Motion"/> object.
    /// This means that you must still call <see cref="Dispose"/> before disposing the <see cref="Motion"/> object.
    /// </remarks>
    /// <seealso cref="Motion.VelocityMove(double, double, McDirection)"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class MoveVelocityCommand : KsCommand, IMoveVelocityCommand
    {
        /// <summary>
        /// This flag is true from a velocity change made during InVelocity until Update has passed
        /// that change to UpdateCommand; only SetCompletionSource reads it.
        /// </summary>
        private bool _velocityDownloading;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        /// <inheritdoc cref="IMoveVelocityCommand.Direction"/>
        [Description("Move direction.")]
        public McDirection Direction { get; private set; }

        /// <inheritdoc cref="IMoveVelocityCommand.BufferMode"/>
        [Description("Buffer mode.")]
        public McBufferMode BufferMode { get; private set; }


        /// <inheritdoc cref="IMoveVelocityCommand.Velocity"/>
        [DisplayName("Velocity")]
        [Description("Target maximum speed.")]
        public double Velocity
        {
            get => this._velocity;
            set
            {
                // Only a different value starts a new wait: the flag is raised and _run gets a
                // fresh TaskCompletionSource, so the source completed for the earlier velocity is
                // not reused. Setting the same value only resends.
                if (InVelocity && value != this._velocity)
                {
                    this._velocityDownloading = true;
                    this._run = new TaskCompletionSource<object>();
                }

                this._velocity = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveVelocityCommand.Acceleration"/>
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

        /// <inheritdoc cref="IMoveVelocityCommand.Deceleration"/>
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

        /// <inheritdoc cref="IMoveVelocityCommand.Jerk"/>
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


        internal MoveVelocityCommand(BaseSubsystem subsystem,
                                     KsCommandStatus status,
                                     double velocity,
                                     double acceleration,
                                     double deceleration,
                                     double jerk,
                                     McDirection direction,
                                     McBufferMode bufferMode) : base(subsystem, status)
        {
            this._velocity = velocity;
            this._acceleration = acceleration;
            this._deceleration = deceleration;
            this._jerk = jerk;
            // The flag starts false, so SetCompletionSource can complete _run as soon as
            // InVelocity is reached.
            this._velocityDownloading = false;
            this.Direction = direction;
            this.BufferMode = bufferMode;
        }

        private void Update()
        {
            lock (this._subsystem.tickLock)
            {
                if (!this._status.Busy)
                {
                    return;
                }

                // Velocity is passed as both the second and the third argument, the third being
                // the end-velocity slot of the continuous moves, with 0 as the first argument.
                this._status = new KsCommandStatus<byte[]>(this._subsystem.motion.UpdateCommand(0, this.Velocity, this.Velocity, this.Acceleration, this.Deceleration, this.Jerk, this._status));

                // The flag is cleared after the controller call and before UpdateProperties, so
                // any SetCompletionSource call from then on can complete _run.
                this._velocityDownloading = false;

                var removeCommand = false;
                this.UpdateProperties(ref removeCommand);

                if (removeCommand)
                {
                    this._subsystem.RemoveCommand(this);
                }
            }
        }

        /// <summary>
        /// Runs the base completion logic first. Then, while InVelocity is true and no velocity
        /// change is waiting to be sent, it completes _run with false; TrySetResult leaves an
        /// already completed source unchanged, so repeated calls change nothing.
        /// </summary>
        protected override void SetCompletionSource(bool activeChangedToFalse, bool busyChangedToFalse, bool doneChangedToTrue)
        {
            base.SetCompletionSource(activeChangedToFalse, busyChangedToFalse, doneChangedToTrue);

            if (InVelocity && !this._velocityDownloading)
            {
                this._run.TrySetResult(false);
            }
        }
    }
}
