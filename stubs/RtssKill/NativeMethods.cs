// Stands in for the real-time subsystem's side: the real-time API (Rtapi) functions that RtssKill imports.
// They answer from the RTSS process table of the real-time subsystem's stand-in (stubs/RTX64, RTAPI.Rtapi).
using System;
using System.Text;
using RennoLix.RTX64.RTAPI;

namespace RtssKill
{
    internal static class NativeMethods
    {
        internal static bool RtEnumProcesses(int[] processIds, int bytes, out int bytesNeeded) => Rtapi.RtEnumProcesses(processIds, bytes, out bytesNeeded);

        internal static IntPtr RtOpenProcess(uint desiredAccess, bool inheritHandle, int processId) => Rtapi.RtOpenProcess(desiredAccess, inheritHandle, processId);

        internal static bool RtTerminateProcess(IntPtr process, int exitCode) => Rtapi.RtTerminateProcess(process, exitCode);

        internal static bool RtIsDebuggerPresent(uint processId, out bool debuggerPresent) => Rtapi.RtIsDebuggerPresent(processId, out debuggerPresent);

        internal static uint RtGetModuleBaseName(IntPtr process, IntPtr module, StringBuilder baseName, int size) => Rtapi.RtGetModuleBaseName(process, module, baseName, size);

        internal static bool RtGetProcessAffinityMask(IntPtr process, out ulong processAffinityMask, out ulong systemAffinityMask)
            => Rtapi.RtGetProcessAffinityMask(process, out processAffinityMask, out systemAffinityMask);

        internal static bool RtGetExitCodeProcess(IntPtr process, out int exitCode) => Rtapi.RtGetExitCodeProcess(process, out exitCode);

        internal static bool RtCloseHandle(IntPtr handle) => Rtapi.RtCloseHandle(handle);
    }
}
