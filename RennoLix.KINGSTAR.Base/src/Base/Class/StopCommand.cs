/*
 * Keeps a stop issued on the motion object; its deceleration and jerk can still be changed while
 * it is Busy. Each setter stores its value and calls Update, which, under tickLock, sends the two
 * values with the current status and adopts the returned status.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.Stop(double, double)"/>.
    /// </summary>
    /// <seealso cref="Motion.Stop(double, double)"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class StopCommand : KsCommand, IStopCommand
    {
        private double _deceleration;
        private double _jerk;

        /// <inheritdoc cref="IStopCommand.Deceleration"/>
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

        /// <inheritdoc cref="IStopCommand.Jerk"/>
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


        internal StopCommand(BaseSubsystem subsystem,
                             KsCommandStatus status,
                             double deceleration,
                             double jerk) : base(subsystem, status)
        {
            this._deceleration = deceleration;
            this._jerk = jerk;
        }

        private void Update()
        {
            lock (this._subsystem.tickLock)
            {
                // Nothing is updated once the stop is no longer Busy.
                if (!this._status.Busy)
                {
                    return;
                }

                // Only deceleration and jerk are sent for a stop, so the first four arguments are
                // 0, including the velocity and acceleration slots.
                this._status = new KsCommandStatus<byte[]>(this._subsystem.motion.UpdateCommand(0, 0, 0, 0, this.Deceleration, this.Jerk, this._status));

                var removeCommand = false;
                // If UpdateProperties sets the flag, the stop command is removed from the
                // subsystem inside the lock.
                this.UpdateProperties(ref removeCommand);

                if (removeCommand)
                {
                    this._subsystem.RemoveCommand(this);
                }
            }
        }
    }
}
