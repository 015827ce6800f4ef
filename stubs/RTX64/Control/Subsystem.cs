// Stands in for the real-time subsystem's side: its control service (start, stop and state of the subsystem,
// its NAL and TCP/IP stack). The state lives in subsystem.txt of the stand-in's state folder (see StandIn.cs),
// so a start in one process is seen by the next; each change is posted to the message bus as the subsystem's event.
// The NAL and the TCP/IP stack run as the subsystem's own RTSS processes (RTX64Nal.rtss, RtTcpip.rtss), which the
// process table does not list: their start and end are posted as a process's start and end.
using System.Diagnostics;
using System.Linq;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.RTFW;
using RTX64MessageBusManaged;

namespace RennoLix.RTX64.Control
{
    public class Subsystem : RTX64Object
    {
        public Subsystem() : base("Control.Subsystem")
        {
        }

        public SubsystemState State => StandIn.State;

        public SubsystemState StateEx => StandIn.State;

        public static SubsystemState GetStateOfService() => StandIn.State;

        internal static RTX64Win32Exception Error(RTX64ErrorCode code) =>
            new RTX64Win32Exception(RTX64Exception.GetCustomErrorMessage((int)code), (int)code);

        /// <summary>Starts the subsystem and then its scheduled tasks.</summary>
        public void Start()
        {
            Config.Subsystem.ThrowIfSubsystemStartingStopping();
            if (StandIn.State == SubsystemState.STARTED)
                throw Error(RTX64ErrorCode.RT_ERROR_SUBSYSTEM_NOT_STOPPED);
            StandIn.Set("RtssProcessorsActual", StandIn.Get("RtssProcessorsRequested", 1u));
            StandIn.Set("RestartRequired", RTFW_RESTART_TYPE.RTRT_NONE);
            StandIn.State = SubsystemState.STARTED;
            StandIn.Post(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STARTED, Process.GetCurrentProcess().Id);
            Config.Subsystem.StartScheduledProcesses();
        }

        /// <summary>Stops the subsystem; refused while RTSS processes run.</summary>
        public void Stop()
        {
            if (StandIn.State != SubsystemState.STARTED)
                throw Error(RTX64ErrorCode.RT_ERROR_SUBSYSTEM_NOT_STARTED);
            if (StandIn.Processes().Any(p => p.Running))
                throw Error(RTX64ErrorCode.RT_ERROR_RTSS_PROCESSES_RUNNING);
            StandIn.Post(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STOPPING, Process.GetCurrentProcess().Id);
            string[] started = new[] { "TCPIP", "NAL" }.Where(c => Component(c, out _) == ComponentStatus.Started).ToArray();
            StandIn.Set("NAL", ComponentStatus.Stopped);
            StandIn.Set("TCPIP", ComponentStatus.Stopped);
            foreach (string component in started)
                StandIn.Post(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_PROCESS_TERMINATED, Process.GetCurrentProcess().Id);
            StandIn.State = SubsystemState.STOPPED;
            StandIn.Post(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STOPPED, Process.GetCurrentProcess().Id);
        }

        /// <summary>Ends every RTSS process, then stops the subsystem.</summary>
        public void StopForce()
        {
            foreach (StandIn.RtssProcess process in StandIn.Processes().Where(p => p.Running))
                StandIn.EndProcess(process.Pid, 0);
            Stop();
        }

        public ComponentStatus GetNALStatus(out uint status) => Component("NAL", out status);

        public ComponentStatus GetTCPIPStatus(out uint status) => Component("TCPIP", out status);

        private static ComponentStatus Component(string name, out uint status)
        {
            ComponentStatus componentStatus = StandIn.State == SubsystemState.STARTED ? StandIn.Get(name, ComponentStatus.Stopped) : ComponentStatus.Stopped;
            status = (uint)componentStatus;
            return componentStatus;
        }

        /// <summary>Lets this process go of the subsystem's API, so that it no longer holds the subsystem's objects.</summary>
        public void UnloadRtapi() => StandIn.ReleaseObjects();

        public void StartNAL() => SetComponent("NAL", ComponentStatus.Started, RTX64ErrorCode.RT_ERROR_NAL_STARTED);

        public bool StopNAL() => SetComponent("NAL", ComponentStatus.Stopped, RTX64ErrorCode.RT_ERROR_NAL_STOPPED);

        public void StartTcpipStack() => SetComponent("TCPIP", ComponentStatus.Started, RTX64ErrorCode.RT_ERROR_STACK_STARTED);

        public bool StopTcpipStack(uint timeoutInSeconds = 30) => SetComponent("TCPIP", ComponentStatus.Stopped, RTX64ErrorCode.RT_ERROR_STACK_STOPPED);

        private bool SetComponent(string name, ComponentStatus target, RTX64ErrorCode alreadyThere)
        {
            if (StandIn.State != SubsystemState.STARTED)
                throw Error(RTX64ErrorCode.RT_ERROR_SUBSYSTEM_NOT_STARTED);
            if (Component(name, out _) == target)
                throw Error(alreadyThere);
            StandIn.Set(name, target);
            StandIn.Post(target == ComponentStatus.Started ? RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_PROCESS_STARTED
                : RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_PROCESS_TERMINATED, Process.GetCurrentProcess().Id);
            return true;
        }
    }
}
