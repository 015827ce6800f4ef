/*
 * Delegate types for native shared-memory create and open calls.
 */
using System;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.RTX64.RTAPI
{
    /// <summary>
    /// The size goes in as separate high and low 32-bit halves; location is passed by ref, so the
    /// callee can write back to it.
    /// </summary>
    internal delegate IntPtr RtCreateSharedMemoryDelegate(int flProtect, int dwMaximumSizeHigh, int dwMaximumSizeLow, string lpName, ref IntPtr location);
    internal delegate IntPtr RtOpenSharedMemoryDelegate(int dwDesiredAccess, bool bInheritHandle, string lpName, ref IntPtr location);
}
