using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;

namespace RTX64TaskManager
{
    using System.Runtime.CompilerServices;
    using TMInternal;

    /// <summary>
    /// This is a wrapper class to expose windows process to RTX task manager.
    /// </summary>
    internal class WindowsProcess : RT_PROCOBJ
    {
        /// <summary>
        /// This is a windows process that is being wrapped.
        /// </summary>
        public Process WinProcess { get; set; }

        public WindowsProcess(Process process)
        {
            WinProcess = process;
        }

        public DateTime StartTime => WinProcess.StartTime;

        public DateTime ExitTime => WinProcess.ExitTime;

        public bool HasExited => WinProcess.HasExited;

        public int ExitCode => WinProcess.ExitCode;

        public void Start()
        {
            Start(false);
        }

        public void Start(bool noWaitThread)
        {
            WinProcess.Start();
        }

        public IntPtr Handle => WinProcess.Handle;

        /// <summary>
        /// Returns 0 once the process has exited instead of reading the Id of a finished process.
        /// </summary>
        public int Id => WinProcess.HasExited ? 0 : WinProcess.Id;

        /// <summary>
        /// Reads as 0 after exit. Otherwise the mask bits are reinterpreted as unsigned, so the bit
        /// for processor 63 is kept.
        /// </summary>
        public ulong ProcessAffinityMask => WinProcess.HasExited ? (ulong)0 : unchecked((ulong)WinProcess.ProcessorAffinity.ToInt64());

        /// <summary>
        /// Windows processes report no ideal processor here; this is always 0.
        /// </summary>
        public uint IdealProcessor => 0;

        public void Kill()
        {
            WinProcess.Kill();
        }

        public bool WaitForExit()
        {
            // Waits at most int.MaxValue milliseconds, about 24.8 days, and returns false if that
            // time passes.
            return WinProcess.WaitForExit(int.MaxValue);
        }

        public bool WaitForExit(int milliseconds)
        {
            return WinProcess.WaitForExit(milliseconds);
        }

        /// <summary>
        /// Helper function that returns the exit code after waiting for the process
        /// to exit.
        /// </summary>
        public int WaitForExitCode()
        {
            WaitForExit();
            return ExitCode;
        }

        public int WaitForExitCode(int milliseconds)
        {
            // ExitCode is read only after the wait succeeds; a timeout throws instead.
            if (!WaitForExit(milliseconds))
                throw new TimeoutException("Timed out waiting for process to LogExit");

            return ExitCode;
        }

        /// <summary>
        /// This returns the start info of the process that is being wrapped by this wrapper object.
        /// </summary>
        public ProcessStartInfo StartInfo
        {
            get { return WinProcess.StartInfo; }
            set
            {
                WinProcess.StartInfo = value;
            }
        }

        /// <summary>
        /// This is the process Name that is being wrapped by this wrapper object.
        /// </summary>
        public string ProcessName => WinProcess.ProcessName;
    }
}
