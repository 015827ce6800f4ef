/*
 * Wraps an RTX64 control Subsystem so that every state query and every start or stop call runs
 * inside a lock on the RtApiLock it is given. When the same RtApiLock instance is also passed to
 * RtNetwork, calls through the two classes never overlap. The lock is held for a whole start or
 * stop, so a state query from another thread waits until that call returns.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using RennoLix.RTX64.Control;

    public class RtControlSubsystem : IRtControlSubsystem
    {
        private readonly RtApiLock _rtxApiLock;
        /// <summary>
        /// Each wrapper creates its own Subsystem instance. Only the lock is shared.
        /// </summary>
        private readonly Subsystem _subsystem = new Subsystem();

        public RtControlSubsystem(RtApiLock rtxApiLock)
        {
            _rtxApiLock = rtxApiLock;
        }
       
        public SubsystemState GetState()
        {
            lock (_rtxApiLock.Lock)
            {
                return _subsystem.State;
            }
        }

        public SubsystemState GetStateEx()
        {
            lock (_rtxApiLock.Lock)
            {
                return _subsystem.StateEx;
            }
        }

        /// <summary>
        /// This is a blocking call. RtAsyncOperator runs it on a thread-pool task so that awaiting
        /// callers are not blocked.
        /// </summary>
        public void Start()
        {
            lock (_rtxApiLock.Lock)
            {
                _subsystem.Start();
            }
        }

        public void StartNAL()
        {
            lock (_rtxApiLock.Lock)
            {
                _subsystem.StartNAL();
            }
        }

        public void StartTcpipStack()
        {
            lock (_rtxApiLock.Lock)
            {
                _subsystem.StartTcpipStack();
            }
        }

        public void Stop()
        {
            lock (_rtxApiLock.Lock)
            {
                _subsystem.Stop();
            }
        }

        public void StopNAL()
        {
            lock (_rtxApiLock.Lock)
            {
                _subsystem.StopNAL();
            }
        }

        public void StopTcpipStack()
        {
            lock (_rtxApiLock.Lock)
            {
                _subsystem.StopTcpipStack();
            }
        }
    }
}
