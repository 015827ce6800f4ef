using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Control;

namespace RennoLix.KINGSTAR.ControlPanel
{
    /// <summary>
    /// Held while KsApi polls the KINGSTAR connection state through its Api.
    /// </summary>
    public class UpdateConnectionStateLock
    {
        public object Lock { get; } = new object();
    }

    /// <summary>
    /// Held while RtxStatusCache probes the KINGSTAR and PLC mutexes.
    /// </summary>
    public class UpdateKsProcessesLock
    {
        public object Lock { get; } = new object();
    }

    /// <summary>
    /// The subsystem control that the panel uses: each start or stop holds both update locks, so
    /// neither the connection poller nor the mutex prober holds real-time handles while the
    /// subsystem or one of its parts comes up or goes down. State reads take no lock.
    /// </summary>
    public sealed class RtControlSubsystemWithUpdateLocks : IRtControlSubsystem
    {
        private readonly IRtControlSubsystem _controlSubsystem;
        private readonly UpdateConnectionStateLock _updateConnectionStateLock;
        private readonly UpdateKsProcessesLock _updateKsProcessesLock;

        public RtControlSubsystemWithUpdateLocks(IRtControlSubsystem controlSubsystem, UpdateConnectionStateLock updateConnectionStateLock, UpdateKsProcessesLock updateKsProcessesLock)
        {
            _controlSubsystem = controlSubsystem;
            _updateConnectionStateLock = updateConnectionStateLock;
            _updateKsProcessesLock = updateKsProcessesLock;
        }

        public SubsystemState GetState() => _controlSubsystem.GetState();

        public SubsystemState GetStateEx() => _controlSubsystem.GetStateEx();

        public void Start()
        {
            lock (_updateConnectionStateLock.Lock)
            lock (_updateKsProcessesLock.Lock)
            {
                _controlSubsystem.Start();
            }
        }

        public void StartNAL()
        {
            lock (_updateConnectionStateLock.Lock)
            lock (_updateKsProcessesLock.Lock)
            {
                _controlSubsystem.StartNAL();
            }
        }

        public void StartTcpipStack()
        {
            lock (_updateConnectionStateLock.Lock)
            lock (_updateKsProcessesLock.Lock)
            {
                _controlSubsystem.StartTcpipStack();
            }
        }

        public void Stop()
        {
            lock (_updateConnectionStateLock.Lock)
            lock (_updateKsProcessesLock.Lock)
            {
                _controlSubsystem.Stop();
            }
        }

        public void StopNAL()
        {
            lock (_updateConnectionStateLock.Lock)
            lock (_updateKsProcessesLock.Lock)
            {
                _controlSubsystem.StopNAL();
            }
        }

        public void StopTcpipStack()
        {
            lock (_updateConnectionStateLock.Lock)
            lock (_updateKsProcessesLock.Lock)
            {
                _controlSubsystem.StopTcpipStack();
            }
        }
    }
}
