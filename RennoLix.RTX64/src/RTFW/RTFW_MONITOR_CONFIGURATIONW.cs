/*
 * Mirrors a native monitor configuration record in Unicode with sequential layout, so field order,
 * widths and the inline string buffer must match the native side exactly.
 */
using System;
using System.Runtime.InteropServices;


namespace RennoLix.RTX64.RTFW
{
    [Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct RTFW_MONITOR_CONFIGURATIONW
    {
        /// <summary>
        /// Pointer-sized, so 4 bytes in a 32-bit process and 8 in a 64-bit one.
        /// </summary>
        public UIntPtr Size;
        [MarshalAs(UnmanagedType.U8)]
        public UInt64 MTBSize;
        /// <summary>
        /// U1 marshals each Boolean as one byte rather than the default 4-byte BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public Boolean AutoEnable;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean AutoStart;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean AutoRotateLogFiles;
        [MarshalAs(UnmanagedType.U8)]
        public UInt64 MaximumSessionSize;
        /// <summary>
        /// Inline 260-char UTF-16 buffer; longer strings are truncated so the terminator fits.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.MAX_PATH)]
        public String SessionFolder;
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 MaximumFolderSize;
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 PreTriggerEventsToSave;
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 MaximumEventsInSession;
    }
}
