using System;
using System.Runtime.InteropServices;

namespace RennoLix.RTX64.RTFW
{
    /// <summary>
    /// The network abstraction layer's settings as RtfwGet/SetNALConfiguration exchange them.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal class RTFW_NAL_CONFIGURATION
    {
        [MarshalAs(UnmanagedType.U1)]
        public Boolean AutoStart;
        public UInt32 IdealProcessor;
        public UInt32 IoctlDispatchIdealProcessor;
        public UInt32 IoctlDispatchPriority;
    }
}
