// Stands in for the real-time subsystem's side: its configuration service (scheduled tasks, start mode,
// processor split, memory settings). Settings live in subsystem.txt and the scheduled tasks in scheduled.txt
// of the stand-in's state folder (see StandIn.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoLix.RTX64.Control;

namespace RennoLix.RTX64.Config
{
    public class Subsystem : RTX64Object
    {
        public Subsystem() : base("Config.Subsystem")
        {
        }

        #region state (018's configuration classes ask the subsystem through this class)

        public static SubsystemState GetStateOfService() => Control.Subsystem.GetStateOfService();

        /// <summary>Refuses configuration changes while the subsystem is starting or stopping.</summary>
        public static void ThrowIfSubsystemStartingStopping()
        {
            if (StandIn.State == SubsystemState.TRANSITIONING)
                throw Control.Subsystem.Error(RTX64ErrorCode.RT_ERROR_SUBSYSTEM_START_STOP_IN_PROGRESS);
        }

        /// <summary>Refuses a processor that is not one of the RTSS processors.</summary>
        public static void ValidateSubsystemProcessor(uint processor)
        {
            if ((StandIn.RtssMask & (processor < 64 ? 1UL << (int)processor : 0)) == 0)
                throw Control.Subsystem.Error(RTX64ErrorCode.RT_ERROR_INVALID_IDEAL_PROCESSOR);
        }

        public ComponentStatus GetNALStatus(out uint status) => new Control.Subsystem().GetNALStatus(out status);

        public ComponentStatus GetTCPIPStatus(out uint status) => new Control.Subsystem().GetTCPIPStatus(out status);

        #endregion

        #region settings

        public SubsystemStartMode StartMode
        {
            get => StandIn.Get("StartMode", SubsystemStartMode.DEMAND_START);
            set
            {
                StandIn.Set("StartMode", value);
                OnNotifyPropertyChanged(nameof(StartMode));
            }
        }

        public void ResetStartMode() => StartMode = SubsystemStartMode.DEMAND_START;

        public uint WindowsProcessors => StandIn.Get("WindowsProcessors", 1u);

        public uint RtssProcessorsRequested => StandIn.Get("RtssProcessorsRequested", 1u);

        /// <summary>The RTSS processors the subsystem took at its last start.</summary>
        public uint RtssProcessorsActual => StandIn.Get("RtssProcessorsActual", RtssProcessorsRequested);

        public bool EnableLocalMemory => StandIn.Get("EnableLocalMemory", false);

        public bool ProcessMSpacesPoolExpandable => StandIn.Get("ProcessMSpacesPoolExpandable", true);

        public uint ProcessMSpacesPoolExpandSize =>
            StandIn.Get("ProcessMSpacesPoolExpandSize", (uint)Product.Default(Product.ConfigParameter.SS_PROCESSMSPACESPOOLEXPANDSIZE));

        public uint ProcessExtMSpacePoolMinimumSize =>
            StandIn.Get("ProcessExtMSpacePoolMinimumSize", (uint)Product.Default(Product.ConfigParameter.SS_PROCESSEXTMSPACEPOOLMINIMUMSIZE));

        #endregion

        #region scheduled tasks

        /// <summary>One line of scheduled.txt: file|parameters|ideal|affinity|initKB|expandKB|allocAtStart|pid.</summary>
        private class ScheduledProcess : IConfigScheduledProcess
        {
            internal string[] Fields;
            internal int Order;

            public string FileName { get => Fields[0]; set => Change(0, value); }
            public string Parameters { get => Fields[1]; set => Change(1, value); }
            public uint IdealProcessor { get => uint.Parse(Fields[2]); set => Change(2, value); }
            public ulong AffinityMask { get => ulong.Parse(Fields[3]); set => Change(3, value); }
            public uint MSpaceInitialSize { get => uint.Parse(Fields[4]); set => Change(4, value); }
            public uint MSpaceExpandSize { get => uint.Parse(Fields[5]); set => Change(5, value); }
            public uint ProcessID => uint.Parse(Fields[7]);

            private void Change(int field, object value) => StandIn.Locked(() =>
            {
                List<string> lines = Lines();
                Fields[field] = Convert.ToString(value);
                lines[Order] = string.Join("|", Fields);
                StandIn.WriteLines(ScheduledFile, lines);
            });

            public void Delete() => Remove(Order);

            public void SetNewOrder(int order) => StandIn.Locked(() =>
            {
                List<string> lines = Lines();
                CheckOrder(order, lines.Count);
                string line = lines[Order];
                lines.RemoveAt(Order);
                lines.Insert(order, line);
                StandIn.WriteLines(ScheduledFile, lines);
                Order = order;
            });
        }

        private const string ScheduledFile = "scheduled.txt";
        private static readonly string[] Defaults = { "", "", "0", "0", "0", "0", "False", "0" };

        private static List<string> Lines() =>
            StandIn.ReadLines(ScheduledFile).Select(l => string.Join("|", l.Split('|').Concat(Defaults.Skip(l.Split('|').Length)))).ToList();

        private static void CheckOrder(int order, int count)
        {
            if (order < 0 || order >= count)
                throw Control.Subsystem.Error(RTX64ErrorCode.RT_ERROR_SCHEDULED_PROCESS_NOT_FOUND);
        }

        public IConfigScheduledProcess[] GetArrayOfScheduledProcesses() =>
            Lines().Select((line, i) => new ScheduledProcess { Fields = line.Split('|'), Order = i }).ToArray<IConfigScheduledProcess>();

        public void AddScheduledProcess(string fileName, string parameters, uint idealProcessor, ulong affinityMask, uint mSpaceInitialSize, uint mSpaceExpandSize, int order = -1)
            => AddScheduledProcess(fileName, parameters, idealProcessor, affinityMask, mSpaceInitialSize, mSpaceExpandSize, false, order);

        /// <summary>Adds a task at the given position (-1: at the end); it starts with the subsystem.</summary>
        public void AddScheduledProcess(string fileName, string parameters, uint idealProcessor, ulong affinityMask, uint mSpaceInitialSize, uint mSpaceExpandSize, bool allocateAtStartup, int order = -1)
        {
            StandIn.Locked(() =>
            {
                List<string> lines = Lines();
                if (order != -1 && order != lines.Count)
                    CheckOrder(order, lines.Count);
                lines.Insert(order == -1 ? lines.Count : order, string.Join("|", fileName, parameters ?? "", idealProcessor, affinityMask, mSpaceInitialSize, mSpaceExpandSize, allocateAtStartup, 0));
                StandIn.WriteLines(ScheduledFile, lines);
            });
        }

        /// <summary>Removes the task at the given position (-1: the last one).</summary>
        public void RemoveScheduledProcess(int order = -1) => Remove(order);

        private static void Remove(int order) => StandIn.Locked(() =>
        {
            List<string> lines = Lines();
            if (order == -1)
                order = lines.Count - 1;
            CheckOrder(order, lines.Count);
            lines.RemoveAt(order);
            StandIn.WriteLines(ScheduledFile, lines);
        });

        /// <summary>Starts each scheduled task whose file exists, and records its process ID.</summary>
        internal static void StartScheduledProcesses() => StandIn.Locked(() =>
        {
            List<string> lines = Lines();
            for (int i = 0; i < lines.Count; i++)
            {
                string[] f = lines[i].Split('|');
                if (!File.Exists(f[0]))
                    continue;
                f[7] = StandIn.StartProcess(f[0], f[1], ulong.Parse(f[3]), uint.Parse(f[2])).Pid.ToString();
                lines[i] = string.Join("|", f);
            }
            StandIn.WriteLines(ScheduledFile, lines);
        });

        #endregion
    }
}
