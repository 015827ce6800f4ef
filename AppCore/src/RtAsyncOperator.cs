/*
 * Gives awaitable start and stop operations for the real-time subsystem and its network stacks.
 * Each method first checks the current state, and only when work is needed does it run the
 * blocking control call on a thread-pool task. Callers such as PlcStarter can therefore await a
 * start without blocking their own thread.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using RennoLix.RTX64.Control;
    using System.Threading.Tasks;

    public sealed class RtAsyncOperator : IRtAsyncOperator
    {
        private readonly IRtControlSubsystem _controlSubsystem;
        private readonly IRtNetwork _network;

        public RtAsyncOperator(IRtControlSubsystem controlSubsystem, IRtNetwork network)
        {
            _controlSubsystem = controlSubsystem;
            _network = network;
        }
        public bool IsStoppingSubsystem { get; private set; }

        /// <summary>
        /// The work is skipped when the state is already STARTED. Any other state leads to a Start
        /// call.
        /// </summary>
        public async Task Start()
        {
            if (_controlSubsystem.GetState() != SubsystemState.STARTED)
            {
                await Task.Run(() =>
                {
                    _controlSubsystem.Start();
                });
            }
        }

        /// <summary>
        /// This check asks the network wrapper, not the subsystem state, whether the NAL is
        /// running.
        /// </summary>
        public async Task StartNAL()
        {
            if (!_network.GetIsNalStarted())
            {
                await Task.Run(() =>
                {
                    _controlSubsystem.StartNAL();
                });
            }
        }

        public async Task StartTcpipStack()
        {
            if (!_network.GetIsTcpipStackStarted())
            {
                await Task.Run(() =>
                {
                    _controlSubsystem.StartTcpipStack();
                });
            }
        }

        /// <summary>
        /// Any state other than STOPPED, not only STARTED, leads to a Stop call.
        /// </summary>
        public async Task Stop()
        {
            if (_controlSubsystem.GetState() != SubsystemState.STOPPED)
            {
                await Task.Run(() =>
                {
                    _controlSubsystem.Stop();
                });
            }
        }
    }
}
