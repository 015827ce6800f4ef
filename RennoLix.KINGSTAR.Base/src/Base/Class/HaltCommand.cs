using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of Axis.Halt. As with StopCommand, only the braking
    /// profile can change while the halt runs; the buffer mode is fixed.
    /// </summary>
    internal class HaltCommand : KsCommand, IHaltCommand
    {
        private double _deceleration;
        private double _jerk;

        public McBufferMode BufferMode { get; private set; }

        public double Deceleration { get => _deceleration; set { _deceleration = value; Update(); } }

        public double Jerk { get => _jerk; set { _jerk = value; Update(); } }

        internal HaltCommand(BaseSubsystem subsystem, KsCommandStatus status, double deceleration, double jerk, McBufferMode bufferMode) : base(subsystem, status)
        {
            _deceleration = deceleration;
            _jerk = jerk;
            BufferMode = bufferMode;
        }

        /// <summary>Sends only deceleration and jerk, as StopCommand does.</summary>
        private void Update()
        {
            lock (_subsystem.tickLock)
            {
                if (!_status.Busy)
                    return;

                _status = new KsCommandStatus<byte[]>(_subsystem.motion.UpdateCommand(0, 0, 0, 0, Deceleration, Jerk, _status));

                var removeCommand = false;
                UpdateProperties(ref removeCommand);
                if (removeCommand)
                    _subsystem.RemoveCommand(this);
            }
        }
    }
}
