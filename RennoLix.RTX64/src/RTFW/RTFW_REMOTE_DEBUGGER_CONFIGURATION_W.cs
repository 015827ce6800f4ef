using System;
using System.Runtime.InteropServices;

namespace RennoLix.RTX64.RTFW
{
    /// <summary>
    /// The remote debugger host settings as RtfwGet/SetRemoteDebuggerConfigurationW exchange them;
    /// Size holds the structure size.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class RTFW_REMOTE_DEBUGGER_CONFIGURATION_W
    {
        public UInt64 Size;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean HostEnable;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS._hostNameLength)]
        public String HostName;
        public UInt32 HostPort;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS._hostUrlInUseLength)]
        public String HostUrlInUse;
    }
}
