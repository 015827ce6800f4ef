/*
 * Holds an axis homing command whose position, direction and homing mode are fixed by the
 * constructor, while its five profile values can change as it runs. Each profile setter stores the
 * new value and then calls Update. Update sends the current profile with the fixed position to the
 * runtime, replaces the cached status with the reply, and lets KsCommand publish any changed
 * flags. Once the status is no longer busy, the setters still store values but nothing is sent.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of Axis.Home. The home position, direction and homing
    /// mode are fixed; the profile values can change while the homing runs.
    /// </summary>
    internal class HomeCommand : KsCommand, IHomeCommand
    {
        private double _velocity;
        private double _endVelocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        public double Position { get; private set; }

        public McDirection Direction { get; private set; }

        public McHomingMode HomingMode { get; private set; }

        public double Velocity { get => _velocity; set { _velocity = value; Update(); } }

        public double EndVelocity { get => _endVelocity; set { _endVelocity = value; Update(); } }

        public double Acceleration { get => _acceleration; set { _acceleration = value; Update(); } }

        public double Deceleration { get => _deceleration; set { _deceleration = value; Update(); } }

        public double Jerk { get => _jerk; set { _jerk = value; Update(); } }

        internal HomeCommand(BaseSubsystem subsystem, KsCommandStatus status, double position, double velocity, double endVelocity, double acceleration,
                             double deceleration, double jerk, McDirection direction, McHomingMode homingMode) : base(subsystem, status)
        {
            Position = position;
            _velocity = velocity;
            _endVelocity = endVelocity;
            _acceleration = acceleration;
            _deceleration = deceleration;
            _jerk = jerk;
            Direction = direction;
            HomingMode = homingMode;
        }

        /// <summary>Sends the home position with the profile values, as the move commands do.</summary>
        private void Update()
        {
            lock (_subsystem.tickLock)
            {
                // The busy check and the send happen inside the tick lock, so no other locked
                // status update can run between them.
                if (!_status.Busy)
                    return;

                // The whole profile goes out on every change, so setting one value also resends
                // the current values of the other four.
                _status = new KsCommandStatus<byte[]>(_subsystem.motion.UpdateCommand(Position, Velocity, EndVelocity, Acceleration, Deceleration, Jerk, _status));

                var removeCommand = false;
                // UpdateProperties sets removeCommand when the reply is no longer busy, and the
                // command then leaves the subsystem's list at once.
                UpdateProperties(ref removeCommand);
                if (removeCommand)
                    _subsystem.RemoveCommand(this);
            }
        }
    }
}
