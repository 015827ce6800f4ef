// Stands in for the real-time subsystem's side: the process functions of its native real-time API (Rtapi),
// answered from the RTSS process table in the stand-in's state folder (see StandIn.cs). Handles are
// process-local; failures return false/zero and set the last Win32 error, as the native calls do.
using System;
using System.Linq;
using System.Text;
using RennoLix.RTX64.RTAPI.Diagnostics;

namespace RennoLix.RTX64.RTAPI
{
    public static class Rtapi
    {
        internal const int ERROR_INVALID_HANDLE = 6;
        internal const int ERROR_INVALID_PARAMETER = 87;
        internal const uint DebuggerFlags = (uint)(ProcessFlagDefinitions.RTPROC_FLAG_DEBUGGED | ProcessFlagDefinitions.RTPROC_FLAG_DEBUG_ATTACHED);

        /// <summary>The process a handle was opened on, or null (and ERROR_INVALID_HANDLE) for any other handle.</summary>
        internal static StandIn.RtssProcess ProcessOf(IntPtr handle)
        {
            object pid = StandIn.Target(handle);
            StandIn.RtssProcess process = pid is int ? StandIn.Processes().FirstOrDefault(p => p.Pid == (int)pid) : null;
            if (process == null)
                StandIn.SetLastError(ERROR_INVALID_HANDLE);
            return process;
        }

        public static bool RtEnumProcesses(int[] processIds, int bytes, out int bytesNeeded)
        {
            int[] running = StandIn.Processes().Where(p => p.Running).Select(p => p.Pid).Take(bytes / sizeof(int)).ToArray();
            Array.Copy(running, processIds, running.Length);
            bytesNeeded = running.Length * sizeof(int);
            return true;
        }

        public static IntPtr RtOpenProcess(uint desiredAccess, bool inheritHandle, int processId)
        {
            if (StandIn.FindRunning(processId) != null)
                return StandIn.NewHandle(processId);
            StandIn.SetLastError(ERROR_INVALID_PARAMETER);
            return IntPtr.Zero;
        }

        public static bool RtTerminateProcess(IntPtr process, int exitCode)
        {
            StandIn.RtssProcess target = ProcessOf(process);
            return target != null && (StandIn.EndProcess(target.Pid, exitCode) || StandIn.Fail(5 /* ERROR_ACCESS_DENIED */));
        }

        public static bool RtIsDebuggerPresent(uint processId, out bool debuggerPresent)
        {
            StandIn.RtssProcess target = StandIn.FindRunning((int)processId);
            debuggerPresent = target != null && (target.Flags & DebuggerFlags) != 0;
            return target != null || StandIn.Fail(ERROR_INVALID_PARAMETER);
        }

        public static uint RtGetModuleBaseName(IntPtr process, IntPtr module, StringBuilder baseName, int size)
        {
            StandIn.RtssProcess target = ProcessOf(process);
            if (target == null)
                return 0;
            string name = target.Image.Substring(target.Image.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            baseName.Clear().Append(name.Length < size ? name : name.Substring(0, size - 1));
            return (uint)baseName.Length;
        }

        public static bool RtGetProcessAffinityMask(IntPtr process, out ulong processAffinityMask, out ulong systemAffinityMask)
        {
            StandIn.RtssProcess target = ProcessOf(process);
            processAffinityMask = target?.Affinity ?? 0;
            systemAffinityMask = target != null ? StandIn.RtssMask : 0;
            return target != null;
        }

        public static bool RtGetExitCodeProcess(IntPtr process, out int exitCode)
        {
            StandIn.RtssProcess target = ProcessOf(process);
            exitCode = target?.ExitCode ?? 0;
            return target != null;
        }

        public static bool RtCloseHandle(IntPtr handle) => StandIn.CloseHandle(handle);
    }
}
