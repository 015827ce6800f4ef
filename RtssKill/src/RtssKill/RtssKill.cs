/*
 * Lists, inspects and terminates RTSS processes through RTX64 native calls, and prints the RTX64
 * subsystem's scheduled tasks as text boxes. A caller either sets ProcessIDs and calls
 * KillProcess, or calls ShowProcessInfo. ShowProcessInfo enumerates PIDs, builds a ProcessInfo for
 * each through GetProcInfo, then prints the RTX64 processor list and a grid that marks scheduled
 * PIDs via IsScheduledTask. ShowScheduledTaskInfo reads the scheduled processes, sizes its boxes
 * to the longest field and formats affinity masks with ToAffinityCores. Native failures are stored
 * in the shared Error property, which each new failure overwrites, and are described on the
 * console.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;


namespace RtssKill
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class RtssKill : IDisposable
    {
        // Maximum # of cores supported by RtssKill as it's currently written
        private const int MaxCores = 64;

        public RtssKill() { }
        ~RtssKill()
        {
            // The finalizer passes false; Dispose(bool) only flips IsDisposed, so there is nothing
            // else to release either way.
            Dispose(false);
        }
        /// <summary>Parameter to also show processes that need a forced kill</summary>
        public bool ShowAll { get; set; }
        /// <summary>Parameter to allow full kill of RTSS processes</summary>
        public bool Force { get; set; }
        /// <summary>Kills the processes given in ProcessIDs</summary>
        public void KillProcess()
        {
            // A null list makes the call a no-op; an empty list simply runs the loop zero times.
            if (ProcessIDs == null) return;

            foreach (int pid in ProcessIDs)
            {
                bool debuggerPresent;
                // A false return means the query itself failed, as opposed to debuggerPresent
                // being false; the last error then decides the message.
                bool isPresent = NativeMethods.RtIsDebuggerPresent((uint)pid, out debuggerPresent);
                if (!isPresent)
                {
                    Error = ERROR.GetLastWinError();
                    // An invalid-parameter error from the debugger query is reported to the user
                    // as the PID not existing, and the loop moves to the next PID.
                    if (Error == WIN_ERROR.ERROR_INVALID_PARAMETER)
                    {
                        Console.WriteLine("Failed to Terminate Process {0}.", pid);
                        Console.WriteLine("Process {0} cannot not be found.", pid);
                    }
                    else
                        Console.WriteLine(ERROR.TransCodeToMsg(Error, false));
                    continue;
                }

                // A process with the RTX64 debugger attached is skipped rather than terminated,
                // and the kill loop continues with the remaining PIDs.
                if (debuggerPresent)
                {
                    Console.WriteLine($"Process {pid} cannot be terminated while the RTX64 Debugger is attached to it.  Please end the debugging session before terminating the process.");
                    continue;
                }

                IntPtr hPid = NativeMethods.RtOpenProcess(
                    1, false, pid);
                if (hPid != IntPtr.Zero)
                {
                    // Terminates with exit code 0; on failure the error is recorded in Error and
                    // printed, but the handle is still closed below.
                    bool success = NativeMethods.RtTerminateProcess(hPid, 0);
                    if (!success)
                    {
                        Error = ERROR.GetLastWinError();
                        Console.WriteLine("Failed to Terminate Process {0} ERRORCODE {1}", pid, Error);
                        Console.WriteLine(ERROR.TransCodeToMsg(Error, false));
                    }

                    // Closed on both the success and the failure path of the terminate call, so
                    // every opened handle is released.
                    NativeMethods.RtCloseHandle(hPid);
                }
                else
                {
                    Error = ERROR.GetLastWinError();
                    // When the open fails but no error code was set, only a generic failure line
                    // is printed, without an error number.
                    if (Error == WIN_ERROR.ERROR_SUCCESS)
                    {
                        Console.WriteLine("Failed to Terminate Process {0}", pid);
                    }
                    else
                    {
                        Console.WriteLine("Failed to Terminate Process {0}  ERROR -{1}", pid, Error);
                    }
                    Console.WriteLine(ERROR.TransCodeToMsg(Error, false));
                }
            }
        }
        /// <summary>Comand line usage</summary>
        public string Usage()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Usage: RTSSKill [ processid | /? ]");
            sb.AppendLine("RTSSKill /s [orderid]");
            sb.AppendLine();
            sb.AppendLine("processid      Terminates the specified process ID.");
            sb.AppendLine("/?             Displays this usage summary.");
            sb.AppendLine("/s             Displays the current list of scheduled tasks");
            sb.AppendLine("/s orderid     removes a scheduled task from the current list of scheduled tasks");
            sb.AppendLine();
            sb.AppendLine("If no parameters are given, RTSSKill displays running RTSS processes.");
            return sb.ToString();
        }
        /// <summary>Retrieves the information of a given RTSS process</summary>
        public ProcessInfo GetProcInfo(int processid)
        {
            ProcessInfo pinfo = null;
            // Returns null when the process cannot be opened or its affinity query fails; Error is
            // updated only in the affinity failure case.
            IntPtr hPid = NativeMethods.RtOpenProcess((UInt32)MaxCores, false, processid);
            if (hPid != IntPtr.Zero)
            {
                ulong processMask;
                ulong sysMask;
                bool success = NativeMethods.RtGetProcessAffinityMask(hPid, out processMask, out sysMask);
                if (!success)
                {
                    Error = ERROR.GetLastWinError();
                    // The handle is closed before the early return so it does not stay open when
                    // the affinity query fails.
                    NativeMethods.RtCloseHandle(hPid);
                    return null;
                }

                // The name is read into a buffer of 1024 characters, whose capacity is passed to
                // the native call as the limit.
                StringBuilder name = new StringBuilder(1024);
                NativeMethods.RtGetModuleBaseName(hPid, IntPtr.Zero, name, name.Capacity);

                int exitcode;
                NativeMethods.RtGetExitCodeProcess(hPid, out exitcode);

                // The process mask, system mask and exit code go into the ProcessInfo just as the
                // native calls returned them.
                pinfo = new ProcessInfo(processid, name.ToString(), processMask, sysMask, exitcode);

                NativeMethods.RtCloseHandle(hPid);
            }

            return pinfo;
        }
        /// <summary>Retrieves the list schedule process tasks</summary>
        public void ShowScheduledTaskInfo()
        {
            using (Subsystem subsystem = new Subsystem())
            {
                var procs = subsystem.GetArrayOfScheduledProcesses();
                // With no scheduled processes a single message is printed and no boxes are drawn.
                if (procs.Count() == 0)
                {
                    Console.WriteLine("There are no scheduled tasks.\n");
                    return;
                }

                int maxFilename = 0;
                int maxParams = 0;
                int maxCores = 0;

                // First pass only measures: it finds the longest file name, parameter string and
                // formatted core list, so every box can share one width.
                foreach (IConfigScheduledProcess proc in procs)
                {
                    if (proc.FileName.Length > maxFilename)
                    {
                        maxFilename = proc.FileName.Length;
                    }
                    if (proc.Parameters.Length > maxParams)
                    {
                        maxParams = proc.Parameters.Length;
                    }

                    string strCores = ToAffinityCores(proc.AffinityMask);
                    if (strCores.Length > maxCores)
                    {
                        maxCores = strCores.Length;
                    }
                }

                int maxLength = 0;
                maxLength = Math.Max(maxCores, maxLength);
                maxLength = Math.Max(maxParams, maxLength);
                maxLength = Math.Max(maxFilename, maxLength);
                // The width matches one row: "│ " (2) + label padded to 9 + " : " (3) + value
                // padded to maxLength + " │" (2). For maxLength 20 the box is 36 wide, with 34
                // dashes between the corners.
                int boxWidth = 11 + maxLength + 3 + 2;
                Console.WriteLine("{0} Scheduled Tasks\n", procs.Length);

                StringBuilder sb = new StringBuilder();
                // OrderID is simply this position in the array, counting from 0; it is the number
                // the usage text says /s takes to remove a task.
                int i = 0;
                foreach (IConfigScheduledProcess proc in procs)
                {
                    FileInfo fi = new FileInfo(proc.FileName);
                    sb.AppendLine("┌" + new string('─', boxWidth - 2) + "┐");
                    sb.AppendLine(string.Format($"│ {{0,-9}} : {{1,-{maxLength} }} │", "OrderID", i));
                    sb.AppendLine(string.Format($"│ {{0,-9}} : {{1,-{maxLength} }} │", "Name", fi));
                    sb.AppendLine(string.Format($"│ {{0,-9}} : {{1,-{maxLength} }} │", "Params", proc.Parameters));
                    sb.AppendLine(string.Format($"│ {{0,-9}} : {{1,-{maxLength} }} │", "Affinity", ToAffinityCores(proc.AffinityMask)));
                    // An IdealProcessor of 0 is shown as "Default" instead of a core number.
                    sb.AppendLine(string.Format($"│ {{0,-9}} : {{1,-{maxLength} }} │", "Proc", (proc.IdealProcessor == 0) ? "Default" : proc.IdealProcessor.ToString()));
                    sb.AppendLine("└" + new string('─', boxWidth - 2) + "┘");
                    sb.AppendLine();

                    i++;
                }
                Console.WriteLine(sb.ToString());
            }
        }
        // Returns a string in the form (n,n,n...) of the cores enabled in the given mask
        private static string ToAffinityCores(ulong mask)
        {
            // A zero mask is shown as "Default" rather than as empty parentheses.
            if (mask == 0) return "Default";

            string[] cores = new string[MaxCores];
            int index = 0;
            for (int i = 0; i < MaxCores; i++)
            {
                // Each set bit adds its index in ascending order; for example, mask 11 (binary
                // 1011) yields "(0,1,3)".
                if ((mask & (((ulong)1) << i)) != 0)
                {
                    cores[index++] = i.ToString();
                }
            }
            return $"({string.Join(",", cores, 0, index)})";
        }
        /// <summary>Retrieves the list running RTSS processes</summary>
        public void ShowProcessInfo()
        {
            // The PID buffer holds 1000 ints, and its size in bytes (4000 with 4-byte ints) is
            // what RtEnumProcesses is given.
            int[] processids = new int[1000];
            int size = Marshal.SizeOf(typeof(int));
            int bytes = size * 1000;
            int needed;

            using (RennoLix.RTX64.Config.Machine machine = new RennoLix.RTX64.Config.Machine())
            {
                // The logical core count is printed before enumeration, so it appears even when
                // enumeration fails.
                Console.WriteLine("{0} Processors", machine.NumberLogicalCores);
            }

            bool success = NativeMethods.RtEnumProcesses(processids, bytes, out needed);
            if (success)
            {
                // needed is a byte count; dividing by the int size gives the number of PIDs
                // written, e.g. 12 bytes gives 3 entries.
                int total = needed / size;
                int count = 0;
                int maxProcLen = 0;

                List<ProcessInfo> procs = new List<ProcessInfo>();

                for (int i = 0; i < total; i++)
                {
                    int pid = processids[i];
                    // Zero entries and processes whose information cannot be read are silently
                    // left out of the list.
                    if (pid == 0) { continue; }

                    ProcessInfo pinfo = GetProcInfo(pid);
                    if (pinfo == null) { continue; }

                    if (pinfo.Name.Length > maxProcLen)
                    {
                        maxProcLen = pinfo.Name.Length;
                    }

                    procs.Add(pinfo);
                }

                if (procs.Count > 0)
                {
                    // Get the total cores expected.
                    int totalMaskedCores = 0;

                    // Create a list of system cores from the system mask
                    // Currently the system mask is the same for all procs... at least it should be.  Get the first.
                    StringBuilder maskCores = new StringBuilder();
                    // The processor line comes only from the first process's system mask; the
                    // other processes' masks are not compared.
                    ulong sysMask = procs[0].SystemAffinityMask;
                    for (int core = 0; core < MaxCores; core++)
                    {
                        ulong maskTest = ((ulong)1) << core;

                        // Skip if bit is not set
                        if ((maskTest & sysMask) != maskTest) { continue; }

                        // The post-increment counts cores and puts ", " before every core except
                        // the first; for example, mask 12 (binary 1100) prints "RTX64 Processors:
                        // 2, 3".
                        if (totalMaskedCores++ != 0)
                            maskCores.AppendFormat(", {0}", core);
                        else
                            maskCores.Append(core);
                    }
                    Console.WriteLine("RTX64 Processor{0}: {1}",
                        (totalMaskedCores > 1) ? "s" : "", maskCores);
                }

                // The name column is the longest name plus 2, at least 14 and at most 40; a
                // 5-character name gives 14, a 30-character name gives 32, and a 50-character name
                // gives 40.
                int colWidth = Math.Max(maxProcLen + 2, 14);
                if (colWidth > 40)
                {
                    colWidth = 40;
                }
                StringGrid grid = new StringGrid(2, StringGrid.Line.Single, StringGrid.Line.Single,
                    StringGrid.Line.Single, StringGrid.Line.Single, StringGrid.Line.Single,
                    new StringGrid.Column("PID", 1, 11), new StringGrid.Column("Name", 1, colWidth),
                    new StringGrid.Column("Scheduled Task"));

                foreach (ProcessInfo pinfo in procs)
                {
                    bool showMe = true;
                    if (!ShowAll)
                    {
                        // Unless ShowAll is set, names for which NeedsForceKill returns true are
                        // hidden and not counted.
                        if (pinfo.Name.NeedsForceKill())
                        {
                            showMe = false;
                        }
                    }
                    if (!showMe) { continue; }


                    count++;
                    // Each row calls IsScheduledTask, which opens a new Subsystem and scans all
                    // scheduled processes for that PID.
                    grid.Rows.Add(new StringGrid.Row(pinfo.ProcessID, pinfo.Name, IsScheduledTask((ulong)pinfo.ProcessID) ? "X" : ""));
                }

                if (count > 0)
                {
                    // The grid is printed only when at least one row passed the filter; otherwise
                    // a message says no RTSS applications are running.
                    Console.WriteLine("\n" + grid);
                }
                else
                {
                    Console.WriteLine("There are no RTSS applications running.");
                }
                // The grid is disposed on both the printed and the empty path, but it is only
                // created when enumeration succeeds.
                grid.Dispose();
            }
            else
            {
                // An enumeration failure prints the error code and its text, and no process list
                // or grid is shown.
                Error = ERROR.GetLastWinError();
                Console.WriteLine("Error enumerating processes {0}", Error);
                Console.WriteLine(ERROR.TransCodeToMsg(Error, false));
            }
        }

        static bool IsScheduledTask(ulong PID)
        {
            IConfigScheduledProcess[] procs;
            using (Subsystem subsystem = new Subsystem())
            {
                procs = subsystem.GetArrayOfScheduledProcesses();
                foreach (IConfigScheduledProcess sched in procs)
                {
                    // A match on any scheduled entry returns at once; the using block still
                    // disposes the Subsystem on that early return.
                    if (PID == sched.ProcessID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Holds what GetProcInfo read for one process: its PID, name, both affinity masks and its
        /// exit code.
        /// </summary>
        public class ProcessInfo : IEquatable<int>, IDisposable
        {
            public int ProcessID;
            public ulong ProcessAffinityMask;
            public ulong SystemAffinityMask;
            public int ExitCode;

            public string Name;

            public ProcessInfo(int processID, string name
                , ulong processAffinityMask, ulong systemAffinityMask, int exitcode)
            {
                ProcessID = processID;
                Name = name;
                ProcessAffinityMask = processAffinityMask;
                SystemAffinityMask = systemAffinityMask;
                ExitCode = exitcode;
            }

            #region IEquatable<int> Members

            public bool Equals(int processID)
            {
                // Equality with an int compares only the PID and ignores the name and the masks.
                return ProcessID == processID;
            }

            #endregion


            #region IDisposable Members

            public bool IsDisposed { get; private set; }

            ~ProcessInfo()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                // Disposal only sets the flag; it holds no handle, since GetProcInfo closes its
                // process handle before returning.
                if (!IsDisposed)
                {
                    IsDisposed = true;
                }
            }
            #endregion
        }


        /// <summary>
        /// Set by whichever of the kill, lookup or enumeration calls failed most recently; a later
        /// successful call does not reset it.
        /// </summary>
        public WIN_ERROR Error { get; set; }

        /// <summary>
        /// PIDs of RTSS processes to kill
        /// </summary>
        public List<int> ProcessIDs { get; set; }

        /// <summary>
        /// Only Dispose(bool) sets this flag, and calling Dispose again has no further effect.
        /// </summary>
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
            }
        }
    }
}
