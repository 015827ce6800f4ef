// Stands in for the task manager's TMInternal library: the records the Task Manager builds from the agent's
// process/thread memory (see TMInternal.cs). Compiled into RTX64TaskManager.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RTX64TaskManager;

namespace TMInternal
{
    /// <summary>A process as the Task Manager shows it, with its threads.</summary>
    public class TM_PROCESS
    {
        public uint ProcessId;
        public uint NtProcessId;
        public ERTSTATE ProcessState;
        public uint AffinedProcessorNum;
        public ulong ProcessorAffinityMask;
        public NativeMethods.FILETIME ProcessCreationTime;
        public ulong LocalMemoryUsage;
        public string ProcessPath;
        public string ProcessArguments;
        public uint NumOfHandles;
        public uint LocalMemoryExpandEnabled;
        public ulong LocalPoolExternalMinimumSize;
        public ulong LocalPoolExternalExpandSize;
        public ulong TotalLocalPoolExternalSize;
        public uint ExtAllocateExtMSpaceAtStartup;
        public double CpuPerCent;
        public List<TM_THREAD> Threads = new List<TM_THREAD>();
    }

    /// <summary>A thread as the Task Manager shows it.</summary>
    public class TM_THREAD
    {
        public uint ProcessId;
        public uint ThreadId;
        public ERTSTATE ThreadState;
        public string ThreadStateDisplay;
        public uint AffinedProcessorNum;
        public ulong ProcessorAffinityMask;
        public int Priority;
        public NativeMethods.FILETIME ThreadCreationTime;
        public NativeMethods.FILETIME ThreadExitTime;
        public FILETIME ThreadExecuteTime;
        public uint uNoStopCount;
        public double CpuPerCent;
        public bool WindowsThread;
    }
}
