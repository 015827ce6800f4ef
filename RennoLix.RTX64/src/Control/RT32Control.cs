/*
 * Declares control-side types: two status enums, a contract for starting and stopping a subsystem
 * and its TCP/IP stack, and a struct laid out to marshal a native network status block.
 */
using System.Management.Instrumentation;
using System.Runtime.InteropServices;
using RennoLix.RTX64.RTAPI;

namespace RennoLix.RTX64.Control
{
    //***********************************************************************
    //    Enums
    //***********************************************************************

    /// <summary>
    /// RTX64 Control SDK native enumerations and constants
    /// </summary>
    public enum ComponentStatus
    {
        Unknown = 0,
        Stopped = 1,
        Started = 2,
        Stopping = 3,
        Starting = 4,
        Transitioning = 5,
        NotConfigured = 6,
        Error = 7
    }

    public interface IControlSubsystem
    {
        SubsystemState State { get; }
        string ExtendedStatus { get; }
        void Start();
        void Stop();
        void StopForce();
        void StartTcpipStack();
        void StopTcpipStack(uint timeoutInSeconds = 30);
    }

    /// <summary>
    /// Field order is the native layout; ClientPIDs and InterfaceStatus marshal inline as fixed
    /// blocks of 2048 and 50 four-byte entries.
    /// </summary>
    public struct NetworkControlRegion
    {
        private const int RT_NETWORK_MAX_CLIENTS = 2048;
        private const int RT_NETWORK_MAX_INTERFACE_NAME = 64;
        private const int RT_NETWORK_MAX_INTERFACES = 50;

        /// <summary>
        /// Stored as a four-byte unsigned value in the native block.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public ComponentStatus State;
        public int ErrorCode;
        public int PID;
        public int ClientCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = RT_NETWORK_MAX_CLIENTS, ArraySubType = UnmanagedType.U4)]
        public int[] ClientPIDs;

        public int InterfaceCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = RT_NETWORK_MAX_INTERFACES, ArraySubType = UnmanagedType.U4)]
        public ComponentStatus[] InterfaceStatus;
    }

    /// <summary>
    /// Numbered differently from ComponentStatus (STOPPED is 0 here, Stopped is 1 there), so
    /// casting one enum to the other mixes up states.
    /// </summary>
    public enum SubsystemState
    {
        STOPPED = 0,
        STARTED = 1,
        ERROR = 2,
        UNKNOWN = 3,
        TRANSITIONING = 4,
        NOT_CONFIGURED = 5
    }
}
