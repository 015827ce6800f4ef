using System;
using System.Runtime.InteropServices;

namespace RennoLix.RTX64.RTFW
{
    /// <summary>
    /// The TCP/IP stack's settings as RtfwGet/SetTCPIPConfiguration exchange them. A class, because
    /// the callers copy the native result back into an existing instance.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal class RTFW_TCPIP_CONFIGURATION
    {
        public UInt32 Memory;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean StartWithNAL;
        public UInt32 TickInterval;
        public UInt32 MaxSockets;
        public UInt32 MaxArpEntries;
        public UInt32 IPReassemblyTimeout;
        public UInt32 TimerIdealProcessor;
        public UInt32 TimerPriority;
        public UInt32 TimerExecutePriority;
        public UInt32 MaxConcurrency;
        public UInt32 IdealProcessor;
    }
}
