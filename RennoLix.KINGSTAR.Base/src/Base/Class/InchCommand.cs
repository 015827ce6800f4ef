/*
 * Holds an axis inch command whose direction is fixed at construction, while its distance,
 * velocity, acceleration, deceleration and jerk can change as it runs. Every setter stores its
 * value and calls Update. Update sends the current step distance and profile to the runtime under
 * the subsystem tick lock, replaces the cached status with the reply, and lets KsCommand publish
 * what changed.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of Axis.Inch. The direction is fixed; the step distance
    /// and the profile values can change while the axis inches.
    /// </summary>
    internal class InchCommand : KsCommand, IInchCommand
    {
        private double _distance;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        public McDirection Direction { get; private set; }

        public double Distance { get => _distance; set { _distance = value; Update(); } }

        public double Velocity { get => _velocity; set { _velocity = value; Update(); } }

        public double Acceleration { get => _acceleration; set { _acceleration = value; Update(); } }

        public double Deceleration { get => _deceleration; set { _deceleration = value; Update(); } }

        public double Jerk { get => _jerk; set { _jerk = value; Update(); } }

        internal InchCommand(BaseSubsystem subsystem, KsCommandStatus status, double distance, double velocity, double acceleration, double deceleration,
                             double jerk, McDirection direction) : base(subsystem, status)
        {
            _distance = distance;
            _velocity = velocity;
            _acceleration = acceleration;
            _deceleration = deceleration;
            _jerk = jerk;
            Direction = direction;
        }

        /// <summary>
        /// Resends all five values on any single change, with the distance in the position slot and
        /// 0 as the end velocity. Once the command is no longer busy it sends nothing, although the
        /// setter has already stored the new value.
        /// </summary>
        private void Update()
        {
            lock (_subsystem.tickLock)
            {
                if (!_status.Busy)
                    return;

                _status = new KsCommandStatus<byte[]>(_subsystem.motion.UpdateCommand(Distance, Velocity, 0, Acceleration, Deceleration, Jerk, _status));

                var removeCommand = false;
                UpdateProperties(ref removeCommand);
                if (removeCommand)
                    _subsystem.RemoveCommand(this);
            }
        }
    }
}
