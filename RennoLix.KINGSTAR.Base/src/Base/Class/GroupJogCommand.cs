using System;
using System.Linq;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of Group.Jog. The velocities (one per group axis) are fixed; the ramp
    /// values can change while the group jogs, and setting Cancel ends the jog.
    /// </summary>
    internal class GroupJogCommand : KsCommand, IGroupJogCommand
    {
        private double _acceleration;
        private double _deceleration;
        private double _jerk;
        private bool _cancel;

        public double[] Velocity { get; private set; }

        public double Acceleration { get => _acceleration; set { _acceleration = value; Update(); } }

        public double Deceleration { get => _deceleration; set { _deceleration = value; Update(); } }

        public double Jerk { get => _jerk; set { _jerk = value; Update(); } }

        public bool Cancel
        {
            get => _cancel;
            set
            {
                if (value == _cancel)
                    return;
                _cancel = value;
                if (value)
                    Abort();
                OnPropertyChanged();
            }
        }

        internal GroupJogCommand(BaseSubsystem subsystem, KsCommandStatus status, double[] velocity, double acceleration, double deceleration,
                                 double jerk) : base(subsystem, status)
        {
            Velocity = velocity;
            _acceleration = acceleration;
            _deceleration = deceleration;
            _jerk = jerk;
        }

        /// <summary>Sends the ramp values with the path velocity the axis velocities make together.</summary>
        private void Update()
        {
            lock (_subsystem.tickLock)
            {
                if (!_status.Busy)
                    return;

                _status = new KsCommandStatus<byte[]>(_subsystem.motion.UpdateCommand(0, Math.Sqrt(Velocity.Sum(v => v * v)), 0, Acceleration, Deceleration, Jerk, _status));

                var removeCommand = false;
                UpdateProperties(ref removeCommand);
                if (removeCommand)
                    _subsystem.RemoveCommand(this);
            }
        }
    }

    /// <summary>
    /// Provides the result of an invocation of Group.Inch: a group jog whose steps have the given distances.
    /// </summary>
    internal class GroupInchCommand : GroupJogCommand, IGroupInchCommand
    {
        public double[] Distance { get; private set; }

        internal GroupInchCommand(BaseSubsystem subsystem, KsCommandStatus status, double[] distance, double[] velocity, double acceleration,
                                  double deceleration, double jerk) : base(subsystem, status, velocity, acceleration, deceleration, jerk)
        {
            Distance = distance;
        }
    }
}
