/*
 * Keeps a direct move to a set target position whose speed, acceleration, deceleration and jerk
 * ratios can be changed while it runs. Position, coordinate system, buffer mode and transition
 * settings are set once by the constructor. Setting any of the four ratios stores it and calls
 * Update. While the status is Busy and under tickLock, Update sends the ratios to the motion
 * object and takes its result as the new status.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.MoveDirect(double[], double, double, double, double, McCoordSystem, McBufferMode, McTransitionMode, double[])"/>.
    /// </summary>
    /// <seealso cref="Motion.MoveDirect(double[], double, double, double, double, McCoordSystem, McBufferMode, McTransitionMode, double[])"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class MoveDirectCommand : KsCommand, IMoveDirectCommand
    {
        /// <summary>
        /// These are ratio values rather than absolute quantities. Update passes them in the same
        /// argument positions that the other move commands use for velocity, acceleration,
        /// deceleration and jerk.
        /// </summary>
        private double _velratio;
        private double _accratio;
        private double _decratio;
        private double _jerkratio;

        /// <inheritdoc cref="IMoveDirectCommand.CoordSystem"/>
        [Description("Planning coordinate system.")]
        public McCoordSystem CoordSystem { get; private set; }

        /// <inheritdoc cref="IMoveDirectCommand.BufferMode"/>
        [Description("Buffer mode.")]
        public McBufferMode BufferMode { get; private set; }

        /// <inheritdoc cref="IMoveDirectCommand.TransitionMode"/>
        [Description("Blend mode.")]
        public McTransitionMode TransitionMode { get; private set; }

        /// <inheritdoc cref="IMoveDirectCommand.TransitionParameter"/>
        [Description("Blend parameters.")]
        public double[] TransitionParameter { get; private set; }


        /// <inheritdoc cref="IMoveDirectCommand.Position"/>
        [Description("Target position to move to.")]
        public double[] Position { get; private set; }


        /// <inheritdoc cref="IMoveDirectCommand.VelRatio"/>
        [DisplayName("Velocity Factor")]
        [Description("Target maximum speed.")]
        public double VelRatio
        {
            get => this._velratio;
            set
            {
                // The value is stored first so that Update sends it; it is kept even when the
                // command is no longer Busy and nothing is sent.
                this._velratio = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveDirectCommand.AccRatio"/>
        [DisplayName("Acceleration Factor")]
        [Description("Acceleration of the move path.")]
        public double AccRatio
        {
            get => this._accratio;
            set
            {
                this._accratio = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveDirectCommand.DecRatio"/>
        [DisplayName("Deceleration Factor")]
        [Description("Deceleration of the move path.")]
        public double DecRatio
        {
            get => this._decratio;
            set
            {
                this._decratio = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveDirectCommand.JerkRatio"/>
        [DisplayName("Jerk Factor")]
        [Description("Jerk of the move profile.")]
        public double JerkRatio
        {
            get => this._jerkratio;
            set
            {
                this._jerkratio = value;
                Update();
            }
        }


        /// <summary>
        /// Position and transitionParameter are kept as the caller's array references. The ratios
        /// go straight into their fields, so construction triggers no update.
        /// </summary>
        internal MoveDirectCommand(BaseSubsystem subsystem,
                                   KsCommandStatus status,
                                   double[] position,
                                   double velratio,
                                   double accratio,
                                   double decratio,
                                   double jerkratio,
                                   McCoordSystem coordSystem,
                                   McBufferMode bufferMode,
                                   McTransitionMode transitionMode,
                                   double[] transitionParameter) : base(subsystem, status)
        {
            this.Position = position;
            this._velratio = velratio;
            this._accratio = accratio;
            this._decratio = decratio;
            this._jerkratio = jerkratio;
            this.CoordSystem = coordSystem;
            this.BufferMode = bufferMode;
            this.TransitionMode = transitionMode;
            this.TransitionParameter = transitionParameter;
        }

        private void Update()
        {
            lock (this._subsystem.tickLock)
            {
                // When the status is not Busy there is nothing to update, so the method returns
                // without touching the controller or removing the command.
                if (!this._status.Busy)
                {
                    return;
                }

                // Position is not sent here; the first and third arguments are 0, so only the four
                // ratios can change after the move is issued.
                this._status = new KsCommandStatus<byte[]>(this._subsystem.motion.UpdateCommand(0, this.VelRatio, 0, this.AccRatio, this.DecRatio, this.JerkRatio, this._status));

                var removeCommand = false;
                // UpdateProperties decides, through the ref flag, whether the command is finished;
                // if so, it is removed from the subsystem inside the lock.
                this.UpdateProperties(ref removeCommand);

                if (removeCommand)
                {
                    this._subsystem.RemoveCommand(this);
                }
            }
        }
    }
}
