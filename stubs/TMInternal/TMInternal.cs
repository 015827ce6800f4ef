// Stands in for the task-manager agent's side (RTX64TMAgent.rtss): the layout of the RT shared memories it
// shares with the Task Manager (RTX64TMAGENT_COMMSM, the process/thread memory and the CPU memory), in the
// assembly TMInternal that RTX64TaskManager and the agent's stand-in (stubs/RTX64TMAgent) both reference.
using System;
using System.Runtime.InteropServices;
using System.Text;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace TMInternal
{
    /// <summary>State of an RTSS process or thread as the agent reports it.</summary>
    public enum ERTSTATE
    {
        RT_STATE_READY = 0,
        RT_STATE_WAIT,
        RT_STATE_SUSPENDED,
        RT_STATE_SLEEP,
        RT_STATE_FROZEN,
        RT_STATE_DEBUGGED
    }

    /// <summary>Handshake flags of one data channel in the communication memory.</summary>
    [Flags]
    public enum SYS_INFO_AGENT_CONTROL_FLAGS : uint
    {
        SYS_INFO_AGENT_FLAG_ENABLED = 1,
        SYS_INFO_AGENT_FLAG_READY = 2,
        SYS_INFO_AGENT_FLAG_RESIZE = 4,
        SYS_INFO_AGENT_FLAG_TERMINATE = 8
    }

    /// <summary>The communication memory RTX64TMAGENT_COMMSM: names of the data memories and events, flags, period.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct COMSM_DATA
    {
        public SYS_INFO_AGENT_CONTROL_FLAGS GeneralFlags;
        public SYS_INFO_AGENT_CONTROL_FLAGS ProcessesAndThreadControlFlags;
        public SYS_INFO_AGENT_CONTROL_FLAGS CPUDataControlFlags;
        public int SamplingPeriod;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string ProcessesAndThreadsDataSharedMemoryName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string CpuUtilizationSharedMemoryName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string PatDataEnableEventName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string CpuDataEnableEventName;
    }

    /// <summary>The CPU memory: busy time of each core in the last sampling period, in microseconds.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CPU_UTILIZATION_DATA
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public ulong[] CpuLoadUs;
    }

    /// <summary>Head of the process/thread memory; the RT_PROCOBJ records follow it, then the RT_THREADOBJ records.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PROCESSES_THREADS_DATA_HEADER
    {
        public ulong ActualProcessCount;
        public ulong ActualThreadsCount;
        public uint ProcessesDataSize;
        public ulong LastDataTimeStamp;
        public ulong CurrentDataTimeStamp;
    }

    /// <summary>One process record of the process/thread memory.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RT_PROCOBJ
    {
        public uint ProcessId;
        public uint NtProcessId;
        public ERTSTATE ProcessState;
        public uint AffinedProcessorNum;
        public ulong ProcessorAffinityMask;
        public FILETIME ProcessCreationTime;
        public ulong LocalMemoryUsage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] ProcessPath;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] ProcessArguments;
        public uint NumOfHandles;
        public uint LocalMemoryExpandEnabled;
        public ulong LocalPoolExternalMinimumSize;
        public ulong LocalPoolExternalExpandSize;
        public ulong TotalLocalPoolExternalSize;
        public uint ExtAllocateExtMSpaceAtStartup;
    }

    /// <summary>One thread record of the process/thread memory.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RT_THREADOBJ
    {
        public uint ProcessId;
        public uint ThreadId;
        public ERTSTATE ThreadState;
        public uint AffinedProcessorNum;
        public ulong ProcessorAffinityMask;
        public int Priority;
        public FILETIME ThreadCreationTime;
        public FILETIME ThreadExitTime;
        public FILETIME ThreadExecuteTime;
        public uint uNoStopCount;
    }

    public static class TMExtensions
    {
        public static SYS_INFO_AGENT_CONTROL_FLAGS Set(this SYS_INFO_AGENT_CONTROL_FLAGS flags, SYS_INFO_AGENT_CONTROL_FLAGS flag) => flags | flag;

        public static SYS_INFO_AGENT_CONTROL_FLAGS Clear(this SYS_INFO_AGENT_CONTROL_FLAGS flags, SYS_INFO_AGENT_CONTROL_FLAGS flag) => flags & ~flag;

        public static bool IsSet(this SYS_INFO_AGENT_CONTROL_FLAGS flags, SYS_INFO_AGENT_CONTROL_FLAGS flag) => (flags & flag) == flag;

        /// <summary>A NUL-terminated ANSI string of a fixed-size field.</summary>
        public static string ToAnsiString(this byte[] bytes)
        {
            int length = Array.IndexOf(bytes, (byte)0);
            return Encoding.Default.GetString(bytes, 0, length < 0 ? bytes.Length : length);
        }

        /// <summary>The number of the lowest set bit (0 for an empty mask).</summary>
        public static uint GetFirstBit(this ulong mask)
        {
            uint bit = 0;
            while (bit < 63 && (mask & (1UL << (int)bit)) == 0)
                bit++;
            return mask == 0 ? 0 : bit;
        }
    }
}
