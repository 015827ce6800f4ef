/*
 * Declares what a process wrapper exposes: starting it, with a Boolean option or without one;
 * reading its start and exit times, exit status, handle, id, affinity mask and ideal processor;
 * killing it; and waiting for exit, with or without a millisecond timeout.
 */
using System;
using System.Diagnostics;

namespace RennoLix.RTX64.RTAPI.Diagnostics
{
    public interface IDiagnosticsRtProcess
    {
        DateTime StartTime { get; }
        DateTime ExitTime { get; }
        Boolean HasExited { get; }
        Int32 ExitCode { get; }
        void Start(Boolean noWaitThread);
        void Start();
        IntPtr Handle { get; }
        Int32 Id { get; }
        UInt64 ProcessAffinityMask { get; }
        UInt32 IdealProcessor { get; }
        void Kill();
        Boolean WaitForExit();
        Boolean WaitForExit(int milliseconds);
        Int32 WaitForExitCode();
        Int32 WaitForExitCode(int milliseconds);
        ProcessStartInfo StartInfo { get; set; }
        String ProcessName { get; }
    }
}
