// Stands in for the real-time subsystem's task-manager agent, the RTSS process RTX64TMAgent.rtss that the Task Manager
// (016) starts with the name of the communication memory it has made (RTX64TMAGENT_COMMSM). The real-time subsystem's
// stand-in runs this program for that image (launch.txt: RTX64TMAgent.rtss=<path>/RTX64TMAgent.exe). It makes the
// process/thread memory and the CPU memory that the communication memory names, then sets the general READY flag.
// While the Task Manager enables a channel and has taken its last data (the channel's READY clear), it fills it and
// sets READY:
//   process/thread memory, while the PAT enable event is set: the header, a record for each running process of the
//   subsystem's process table and one for its thread (the stand-in's processes have one), growing the memory (RESIZE)
//   when they no longer fit;
//   CPU memory, every sampling period: each core's busy time in the period (from the machine's /proc/stat).
// It ends when the Task Manager sets TERMINATE in the general flags.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using TMInternal;

namespace RTX64TMAgent
{
    internal static class Program
    {
        private static readonly int GeneralFlags = (int)Marshal.OffsetOf<COMSM_DATA>(nameof(COMSM_DATA.GeneralFlags));
        private static readonly int ProcessesFlags = (int)Marshal.OffsetOf<COMSM_DATA>(nameof(COMSM_DATA.ProcessesAndThreadControlFlags));
        private static readonly int CpuFlags = (int)Marshal.OffsetOf<COMSM_DATA>(nameof(COMSM_DATA.CPUDataControlFlags));
        private static readonly int HeaderSize = Marshal.SizeOf<PROCESSES_THREADS_DATA_HEADER>();
        private static readonly int ProcessSize = Marshal.SizeOf<RT_PROCOBJ>();
        private static readonly int ThreadSize = Marshal.SizeOf<RT_THREADOBJ>();

        private static RTSharedMemory _communication;

        /// <summary>Arguments as the Task Manager starts the agent: the communication memory's name last.</summary>
        private static int Main(string[] args)
        {
            _communication = RTSharedMemory.OpenExisting(args.Length > 0 ? args[args.Length - 1] : "RTX64TMAGENT_COMMSM");
            var names = Marshal.PtrToStructure<COMSM_DATA>(_communication.Address);
            int capacity = 64;
            var processes = new RTSharedMemory(HeaderSize + capacity * (ProcessSize + ThreadSize), names.ProcessesAndThreadsDataSharedMemoryName);
            var cpu = new RTSharedMemory(Marshal.SizeOf<CPU_UTILIZATION_DATA>(), names.CpuUtilizationSharedMemoryName);
            var processesEnabled = new RTEventWaitHandle(false, EventResetMode.ManualReset, names.PatDataEnableEventName);
            ulong lastTimeStamp = 0;
            ulong[] lastBusy = CoreTimes(out ulong[] lastTotal);
            DateTime lastSample = DateTime.UtcNow;
            Update(GeneralFlags, flags => flags.Set(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY));

            while (!Flags(GeneralFlags).IsSet(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_TERMINATE))
            {
                SYS_INFO_AGENT_CONTROL_FLAGS flags = Flags(ProcessesFlags);
                if (Ready(flags) && processesEnabled.WaitOne(0))
                {
                    List<RT_PROCOBJ> table = ProcessTable();
                    var resized = SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY;
                    if (table.Count > capacity)
                    {
                        capacity = table.Count * 2;
                        processes.Close();
                        processes = new RTSharedMemory(HeaderSize + capacity * (ProcessSize + ThreadSize), names.ProcessesAndThreadsDataSharedMemoryName);
                        resized |= SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_RESIZE;
                    }
                    ulong now = (ulong)DateTime.UtcNow.ToFileTimeUtc();
                    Write(processes, table, lastTimeStamp, now);
                    lastTimeStamp = now;
                    Update(ProcessesFlags, f => f.Set(resized));
                }

                int period = Math.Max(100, Marshal.ReadInt32(_communication.Address, (int)Marshal.OffsetOf<COMSM_DATA>(nameof(COMSM_DATA.SamplingPeriod))));
                TimeSpan elapsed = DateTime.UtcNow - lastSample;
                if (elapsed.TotalMilliseconds >= period)
                {
                    ulong[] busy = CoreTimes(out ulong[] total);
                    var data = new CPU_UTILIZATION_DATA { CpuLoadUs = new ulong[64] };
                    for (int core = 0; core < 64; core++)
                    {
                        double ticks = total[core] - lastTotal[core];
                        // The core's share of the interval, as microseconds of one sampling period.
                        data.CpuLoadUs[core] = ticks > 0 ? (ulong)((busy[core] - lastBusy[core]) / ticks * period * 1000) : 0;
                    }
                    lastBusy = busy;
                    lastTotal = total;
                    lastSample = DateTime.UtcNow;
                    if (Ready(Flags(CpuFlags)))
                    {
                        Marshal.StructureToPtr(data, cpu.Address, false);
                        Update(CpuFlags, f => f.Set(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY));
                    }
                }
                Thread.Sleep(50);
            }

            Update(GeneralFlags, flags => 0);
            return 0;
        }

        private static SYS_INFO_AGENT_CONTROL_FLAGS Flags(int offset) => (SYS_INFO_AGENT_CONTROL_FLAGS)Marshal.ReadInt32(_communication.Address, offset);

        /// <summary>Changes one flag word of the communication memory, leaving the rest as the Task Manager wrote it.</summary>
        private static void Update(int offset, Func<SYS_INFO_AGENT_CONTROL_FLAGS, SYS_INFO_AGENT_CONTROL_FLAGS> change) =>
            Marshal.WriteInt32(_communication.Address, offset, (int)change(Flags(offset)));

        /// <summary>A channel waits for data: enabled, and its last data taken.</summary>
        private static bool Ready(SYS_INFO_AGENT_CONTROL_FLAGS flags) =>
            flags.IsSet(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_ENABLED) && !flags.IsSet(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY);

        /// <summary>The running RTSS processes, as records; empty while the table cannot be read.</summary>
        private static List<RT_PROCOBJ> ProcessTable()
        {
            var records = new List<RT_PROCOBJ>();
            List<RTProcess> processes;
            try
            {
                processes = RTProcess.EnumerateProcesses();
            }
            catch (Exception)
            {
                return records; // a process ended while the table was read: the next pass reads it again
            }
            foreach (RTProcess process in processes)
            {
                using (process)
                {
                    try
                    {
                        records.Add(new RT_PROCOBJ
                        {
                            ProcessId = (uint)process.Id,
                            ProcessState = RTProcess.RtIsDebuggerPresent((uint)process.Id) ? ERTSTATE.RT_STATE_DEBUGGED : ERTSTATE.RT_STATE_READY,
                            AffinedProcessorNum = process.IdealProcessor,
                            ProcessorAffinityMask = process.ProcessAffinityMask,
                            ProcessPath = Ansi(process.ProcessName),
                            ProcessArguments = new byte[260]
                        });
                    }
                    catch (Exception)
                    {
                        // it ended meanwhile
                    }
                }
            }
            return records;
        }

        private static byte[] Ansi(string text)
        {
            var bytes = new byte[260];
            byte[] encoded = Encoding.Default.GetBytes(text ?? "");
            Array.Copy(encoded, bytes, Math.Min(encoded.Length, bytes.Length - 1));
            return bytes;
        }

        /// <summary>The header, the process records, then one thread record for each process.</summary>
        private static void Write(RTSharedMemory memory, List<RT_PROCOBJ> table, ulong lastTimeStamp, ulong timeStamp)
        {
            Marshal.StructureToPtr(new PROCESSES_THREADS_DATA_HEADER
            {
                ActualProcessCount = (ulong)table.Count,
                ActualThreadsCount = (ulong)table.Count,
                ProcessesDataSize = (uint)(table.Count * ProcessSize),
                LastDataTimeStamp = lastTimeStamp,
                CurrentDataTimeStamp = timeStamp
            }, memory.Address, false);
            for (int i = 0; i < table.Count; i++)
            {
                Marshal.StructureToPtr(table[i], memory.Address + HeaderSize + i * ProcessSize, false);
                Marshal.StructureToPtr(new RT_THREADOBJ
                {
                    ProcessId = table[i].ProcessId,
                    ThreadId = table[i].ProcessId,
                    ThreadState = table[i].ProcessState,
                    AffinedProcessorNum = table[i].AffinedProcessorNum,
                    ProcessorAffinityMask = table[i].ProcessorAffinityMask
                }, memory.Address + HeaderSize + table.Count * ProcessSize + i * ThreadSize, false);
            }
        }

        /// <summary>Each of the 64 cores' busy and total time so far, in the machine's clock ticks; 0 where the machine does not tell.</summary>
        private static ulong[] CoreTimes(out ulong[] total)
        {
            var busy = new ulong[64];
            total = new ulong[64];
            if (!File.Exists("/proc/stat"))
                return busy;
            // cpuN user nice system idle iowait irq softirq steal ...
            foreach (string[] fields in File.ReadAllLines("/proc/stat").Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
            {
                if (fields.Length < 6 || !fields[0].StartsWith("cpu") || !int.TryParse(fields[0].Substring(3), out int core) || core >= 64)
                    continue;
                ulong[] times = fields.Skip(1).Take(8).Select(ulong.Parse).ToArray();
                total[core] = times.Aggregate(0UL, (sum, t) => sum + t);
                busy[core] = total[core] - times[3] - times[4];
            }
            return busy;
        }
    }
}
