using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of Axis.MoveAbsolute. Position and profile values can
    /// change while the move runs; direction and buffer mode are fixed.
    /// </summary>
    internal class MoveAbsoluteCommand : KsCommand, IMoveAbsoluteCommand
    {
        private double _position;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        public McDirection Direction { get; private set; }

        public McBufferMode BufferMode { get; private set; }

        public double Position { get => _position; set { _position = value; Update(); } }

        public double Velocity { get => _velocity; set { _velocity = value; Update(); } }

        public double Acceleration { get => _acceleration; set { _acceleration = value; Update(); } }

        public double Deceleration { get => _deceleration; set { _deceleration = value; Update(); } }

        public double Jerk { get => _jerk; set { _jerk = value; Update(); } }

        internal MoveAbsoluteCommand(BaseSubsystem subsystem, KsCommandStatus status, double position, double velocity, double acceleration,
                                     double deceleration, double jerk, McDirection direction, McBufferMode bufferMode) : base(subsystem, status)
        {
            _position = position;
            _velocity = velocity;
            _acceleration = acceleration;
            _deceleration = deceleration;
            _jerk = jerk;
            Direction = direction;
            BufferMode = bufferMode;
        }

        /// <summary>
        /// Sends position and profile values under the subsystem tick lock, as MoveRelativeCommand
        /// does; nothing once the command is no longer busy.
        /// </summary>
        private void Update()
        {
            lock (_subsystem.tickLock)
            {
                if (!_status.Busy)
                    return;

                _status = new KsCommandStatus<byte[]>(_subsystem.motion.UpdateCommand(Position, Velocity, 0, Acceleration, Deceleration, Jerk, _status));

                var removeCommand = false;
                UpdateProperties(ref removeCommand);
                if (removeCommand)
                    _subsystem.RemoveCommand(this);
            }
        }
    }
}
