using System;
using System.Runtime.InteropServices;

namespace RTX64TaskManager
{
    /// <summary>
    /// Windows API declarations used by the task manager: process launch, thread times and ideal
    /// processors, the processor topology, and window activation.
    /// </summary>
    public static class NativeMethods
    {
        [Flags]
        public enum DwCreationFlag : uint
        {
            CreateSuspended = 0x00000004
        }

        public enum WindowShowFlags : short
        {
            SwShowdefault = 10
        }

        public enum LOGICAL_PROCESSOR_RELATIONSHIP
        {
            RelationProcessorCore = 0,
            RelationNumaNode = 1,
            RelationCache = 2,
            RelationProcessorPackage = 3,
            RelationGroup = 4,
            RelationAll = 0xffff
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FILETIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SecurityAttributes
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct StartupInfo
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;

            public StartupInfo(WindowShowFlags showWindow) : this()
            {
                cb = Marshal.SizeOf(typeof(StartupInfo));
                dwFlags = 0x00000001; // STARTF_USESHOWWINDOW
                wShowWindow = (short)showWindow;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ProcessInformation
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESSOR_NUMBER
        {
            public ushort Group;
            public byte Number;
            public byte Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GROUP_AFFINITY
        {
            public UIntPtr Mask;
            public ushort Group;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public ushort[] Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESSOR_GROUP_INFO
        {
            public byte MaximumProcessorCount;
            public byte ActiveProcessorCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 38)]
            public byte[] Reserved;
            public UIntPtr ActiveProcessorMask;
        }

        /// <summary>Head of each record: its kind and its whole size in bytes.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_LOGICAL_PROCESSOR_INFORMATION_EX
        {
            public LOGICAL_PROCESSOR_RELATIONSHIP Relationship;
            public int Size;

            public static SYSTEM_LOGICAL_PROCESSOR_INFORMATION_EX FromIntPtr(IntPtr buffer, int offset) =>
                Marshal.PtrToStructure<SYSTEM_LOGICAL_PROCESSOR_INFORMATION_EX>(buffer + offset);
        }

        /// <summary>A core or a package, with its first group mask.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESSOR_RELATIONSHIP
        {
            public byte Flags;
            public byte EfficiencyClass;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Reserved;
            public ushort GroupCount;
            public GROUP_AFFINITY GroupMask;

            public static PROCESSOR_RELATIONSHIP FromIntPtr(IntPtr buffer, int offset) =>
                Marshal.PtrToStructure<PROCESSOR_RELATIONSHIP>(buffer + offset);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NUMA_NODE_RELATIONSHIP
        {
            public uint NodeNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public byte[] Reserved;
            public ushort GroupCount;
            public GROUP_AFFINITY GroupMask;

            public static NUMA_NODE_RELATIONSHIP FromIntPtr(IntPtr buffer, int offset) =>
                Marshal.PtrToStructure<NUMA_NODE_RELATIONSHIP>(buffer + offset);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CACHE_RELATIONSHIP
        {
            public byte Level;
            public byte Associativity;
            public ushort LineSize;
            public uint CacheSize;
            public int Type;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public byte[] Reserved;
            public ushort GroupCount;
            public GROUP_AFFINITY GroupMask;

            public static CACHE_RELATIONSHIP FromIntPtr(IntPtr buffer, int offset) =>
                Marshal.PtrToStructure<CACHE_RELATIONSHIP>(buffer + offset);
        }

        /// <summary>The processor groups, one entry each for the active groups.</summary>
        public struct GROUP_RELATIONSHIP
        {
            public ushort MaximumGroupCount;
            public ushort ActiveGroupCount;
            public PROCESSOR_GROUP_INFO[] GroupInfo;

            public static GROUP_RELATIONSHIP FromIntPtr(IntPtr buffer, int offset)
            {
                var relationship = new GROUP_RELATIONSHIP
                {
                    MaximumGroupCount = (ushort)Marshal.ReadInt16(buffer, offset),
                    ActiveGroupCount = (ushort)Marshal.ReadInt16(buffer, offset + 2)
                };
                // The entries start after the two counts and 20 reserved bytes.
                relationship.GroupInfo = new PROCESSOR_GROUP_INFO[relationship.ActiveGroupCount];
                for (var i = 0; i < relationship.ActiveGroupCount; i++)
                    relationship.GroupInfo[i] = Marshal.PtrToStructure<PROCESSOR_GROUP_INFO>(
                        buffer + offset + 24 + i * Marshal.SizeOf<PROCESSOR_GROUP_INFO>());
                return relationship;
            }
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool CreateProcess(string lpApplicationName, string lpCommandLine,
            ref SecurityAttributes lpProcessAttributes, ref SecurityAttributes lpThreadAttributes, bool bInheritHandles,
            uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref StartupInfo lpStartupInfo,
            out ProcessInformation lpProcessInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetProcessAffinityMask(IntPtr hProcess, UIntPtr dwProcessAffinityMask);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint SetThreadIdealProcessor(IntPtr hThread, uint dwIdealProcessor);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint ResumeThread(IntPtr hThread);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenThread(uint dwDesiredAccess, bool bInheritHandle, int dwThreadId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetThreadIdealProcessorEx(IntPtr hThread, out PROCESSOR_NUMBER lpIdealProcessor);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetThreadTimes(IntPtr hThread, out FILETIME lpCreationTime, out FILETIME lpExitTime,
            out FILETIME lpKernelTime, out FILETIME lpUserTime);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetLogicalProcessorInformationEx(LOGICAL_PROCESSOR_RELATIONSHIP relationshipType,
            IntPtr buffer, out uint returnedLength);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
