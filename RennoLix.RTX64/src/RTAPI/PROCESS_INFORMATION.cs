/*
 * Mirrors Win32 PROCESS_INFORMATION; sequential layout means field order and types must stay as
 * declared.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoLix.RTX64.RTAPI
{
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal struct PROCESS_INFORMATION
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public Int32 dwProcessId;
        public Int32 dwThreadId;
    }
}
