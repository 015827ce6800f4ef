// Stands in for the real-time subsystem's side: its configuration service (scheduled tasks, start mode,
// processor split, memory settings). Settings live in subsystem.txt and the scheduled tasks in scheduled.txt
// of the stand-in's state folder (see StandIn.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTFW;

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

        public uint WindowsProcessors => StandIn.State == SubsystemState.NOT_CONFIGURED
            ? throw new RTX64NotConfiguredException("The RTX64 Subsystem is not configured.")
            : StandIn.Get("WindowsProcessors", 1u);

        public uint RtssProcessorsRequested => StandIn.Get("RtssProcessorsRequested", 1u);

        /// <summary>The RTSS processors the subsystem took at its last start.</summary>
        public uint RtssProcessorsActual => StandIn.Get("RtssProcessorsActual", RtssProcessorsRequested);

        /// <summary>
        /// Stores a setting (null: back to its default); a change made while the subsystem runs takes effect at
        /// its next start.
        /// </summary>
        private void Change(string name, object value)
        {
            ThrowIfSubsystemStartingStopping();
            if (value == null)
                StandIn.Unset(name);
            else
                StandIn.Set(name, value);
            if (StandIn.State == SubsystemState.STARTED && StandIn.Get("RestartRequired", RTFW_RESTART_TYPE.RTRT_NONE) < RTFW_RESTART_TYPE.RTRT_SUBSYSTEM)
                StandIn.Set("RestartRequired", RTFW_RESTART_TYPE.RTRT_SUBSYSTEM);
            OnNotifyPropertyChanged(name);
        }

        /// <summary>The subsystem's or machine's restart that a setting change waits for.</summary>
        public RestartKind RestartNeeded
        {
            get
            {
                var pending = (RestartKind)StandIn.Get("RestartRequired", RTFW_RESTART_TYPE.RTRT_NONE);
                return pending == RestartKind.SUBSYSTEM || pending == RestartKind.COMPUTER ? pending : RestartKind.NONE;
            }
        }

        public bool EnableLocalMemory { get => StandIn.Get(nameof(EnableLocalMemory), false); set => Change(nameof(EnableLocalMemory), value); }
        public void ResetEnableLocalMemory() => Change(nameof(EnableLocalMemory), null);

        public bool ProcessMSpacesPoolExpandable { get => StandIn.Get(nameof(ProcessMSpacesPoolExpandable), true); set => Change(nameof(ProcessMSpacesPoolExpandable), value); }
        public void ResetProcessMSpacesPoolExpandable() => Change(nameof(ProcessMSpacesPoolExpandable), null);

        public uint ProcessMSpacesPoolExpandSize
        {
            get => StandIn.Get(nameof(ProcessMSpacesPoolExpandSize), (uint)Product.Default(Product.ConfigParameter.SS_PROCESSMSPACESPOOLEXPANDSIZE));
            set => Change(nameof(ProcessMSpacesPoolExpandSize), value);
        }
        public void ResetProcessMSpacesPoolExpandSize() => Change(nameof(ProcessMSpacesPoolExpandSize), null);

        public uint ProcessExtMSpacePoolMinimumSize
        {
            get => StandIn.Get(nameof(ProcessExtMSpacePoolMinimumSize), (uint)Product.Default(Product.ConfigParameter.SS_PROCESSEXTMSPACEPOOLMINIMUMSIZE));
            set => Change(nameof(ProcessExtMSpacePoolMinimumSize), value);
        }
        public void ResetProcessExtMSpacePoolMinimumSize() => Change(nameof(ProcessExtMSpacePoolMinimumSize), null);

        public uint ProcessIntMSpacePoolMinimumSize { get => StandIn.Get(nameof(ProcessIntMSpacePoolMinimumSize), 1024u); set => Change(nameof(ProcessIntMSpacePoolMinimumSize), value); }
        public void ResetProcessIntMSpacePoolMinimumSize() => Change(nameof(ProcessIntMSpacePoolMinimumSize), null);

        public bool ProcessMSpacesPoolShrinkable { get => StandIn.Get(nameof(ProcessMSpacesPoolShrinkable), false); set => Change(nameof(ProcessMSpacesPoolShrinkable), value); }
        public void ResetProcessMSpacesPoolShrinkable() => Change(nameof(ProcessMSpacesPoolShrinkable), null);

        public uint SystemExtMSpacePoolMinimumSize { get => StandIn.Get(nameof(SystemExtMSpacePoolMinimumSize), 4096u); set => Change(nameof(SystemExtMSpacePoolMinimumSize), value); }
        public void ResetSystemExtMSpacePoolMinimumSize() => Change(nameof(SystemExtMSpacePoolMinimumSize), null);

        public uint SystemIntMSpacePoolMinimumSize { get => StandIn.Get(nameof(SystemIntMSpacePoolMinimumSize), 1024u); set => Change(nameof(SystemIntMSpacePoolMinimumSize), value); }
        public void ResetSystemIntMSpacePoolMinimumSize() => Change(nameof(SystemIntMSpacePoolMinimumSize), null);

        public bool SystemExtMSpacePoolCommit { get => StandIn.Get(nameof(SystemExtMSpacePoolCommit), false); set => Change(nameof(SystemExtMSpacePoolCommit), value); }
        public void ResetSystemExtMSpacePoolCommit() => Change(nameof(SystemExtMSpacePoolCommit), null);

        public bool SystemMSpacesPoolExpandable { get => StandIn.Get(nameof(SystemMSpacesPoolExpandable), true); set => Change(nameof(SystemMSpacesPoolExpandable), value); }
        public void ResetSystemMSpacesPoolExpandable() => Change(nameof(SystemMSpacesPoolExpandable), null);

        public uint SystemMSpacesPoolExpandSize { get => StandIn.Get(nameof(SystemMSpacesPoolExpandSize), 1024u); set => Change(nameof(SystemMSpacesPoolExpandSize), value); }
        public void ResetSystemMSpacesPoolExpandSize() => Change(nameof(SystemMSpacesPoolExpandSize), null);

        public bool SystemMSpacesPoolShrinkable { get => StandIn.Get(nameof(SystemMSpacesPoolShrinkable), false); set => Change(nameof(SystemMSpacesPoolShrinkable), value); }
        public void ResetSystemMSpacesPoolShrinkable() => Change(nameof(SystemMSpacesPoolShrinkable), null);

        public bool ZeroMemoryAtAllocation { get => StandIn.Get(nameof(ZeroMemoryAtAllocation), false); set => Change(nameof(ZeroMemoryAtAllocation), value); }
        public void ResetZeroMemoryAtAllocation() => Change(nameof(ZeroMemoryAtAllocation), null);

        public uint NALExtMSpacePoolMinimumSize { get => StandIn.Get(nameof(NALExtMSpacePoolMinimumSize), 1024u); set => Change(nameof(NALExtMSpacePoolMinimumSize), value); }
        public void ResetNALExtMSpacePoolMinimumSize() => Change(nameof(NALExtMSpacePoolMinimumSize), null);

        public uint NALMSpacesPoolExpandSize { get => StandIn.Get(nameof(NALMSpacesPoolExpandSize), 1024u); set => Change(nameof(NALMSpacesPoolExpandSize), value); }
        public void ResetNALMSpacesPoolExpandSize() => Change(nameof(NALMSpacesPoolExpandSize), null);

        public bool NALMSpacesPoolExpandable { get => StandIn.Get(nameof(NALMSpacesPoolExpandable), true); set => Change(nameof(NALMSpacesPoolExpandable), value); }
        public void ResetNALMSpacesPoolExpandable() => Change(nameof(NALMSpacesPoolExpandable), null);

        public uint TCPIPExtMSpacePoolMinimumSize { get => StandIn.Get(nameof(TCPIPExtMSpacePoolMinimumSize), 1024u); set => Change(nameof(TCPIPExtMSpacePoolMinimumSize), value); }
        public void ResetTCPIPExtMSpacePoolMinimumSize() => Change(nameof(TCPIPExtMSpacePoolMinimumSize), null);

        public uint TCPIPMSpacesPoolExpandSize { get => StandIn.Get(nameof(TCPIPMSpacesPoolExpandSize), 1024u); set => Change(nameof(TCPIPMSpacesPoolExpandSize), value); }
        public void ResetTCPIPMSpacesPoolExpandSize() => Change(nameof(TCPIPMSpacesPoolExpandSize), null);

        public bool TCPIPMSpacesPoolExpandable { get => StandIn.Get(nameof(TCPIPMSpacesPoolExpandable), true); set => Change(nameof(TCPIPMSpacesPoolExpandable), value); }
        public void ResetTCPIPMSpacesPoolExpandable() => Change(nameof(TCPIPMSpacesPoolExpandable), null);

        /// <summary>Time quantum of threads, in milliseconds (0: a thread runs until it yields).</summary>
        public ulong DefaultTimeQuantum { get => StandIn.Get(nameof(DefaultTimeQuantum), 0UL); set => Change(nameof(DefaultTimeQuantum), value); }
        public void ResetDefaultTimeQuantum() => Change(nameof(DefaultTimeQuantum), null);

        /// <summary>The HAL timer period, in microseconds.</summary>
        public uint HALTimerPeriod { get => StandIn.Get(nameof(HALTimerPeriod), 1000u); set => Change(nameof(HALTimerPeriod), value); }
        public void ResetHALTimerPeriod() => Change(nameof(HALTimerPeriod), null);

        public bool FreeStackOnTerminateThread { get => StandIn.Get(nameof(FreeStackOnTerminateThread), false); set => Change(nameof(FreeStackOnTerminateThread), value); }
        public void ResetFreeStackOnTerminateThread() => Change(nameof(FreeStackOnTerminateThread), null);

        public bool FreezeFaultingProcessOnException { get => StandIn.Get(nameof(FreezeFaultingProcessOnException), false); set => Change(nameof(FreezeFaultingProcessOnException), value); }
        public void ResetFreezeFaultingProcessOnException() => Change(nameof(FreezeFaultingProcessOnException), null);

        public bool ExceptionBehavior { get => StandIn.Get(nameof(ExceptionBehavior), false); set => Change(nameof(ExceptionBehavior), value); }
        public void ResetExceptionBehavior() => Change(nameof(ExceptionBehavior), null);

        public bool UseStructuredExceptionHandling { get => StandIn.Get(nameof(UseStructuredExceptionHandling), true); set => Change(nameof(UseStructuredExceptionHandling), value); }
        public void ResetUseStructuredExceptionHandling() => Change(nameof(UseStructuredExceptionHandling), null);

        public bool PriorityInversionEnabled { get => StandIn.Get(nameof(PriorityInversionEnabled), true); set => Change(nameof(PriorityInversionEnabled), value); }
        public void ResetPriorityInversionEnabled() => Change(nameof(PriorityInversionEnabled), null);

        public bool DisableSpeedStep { get => StandIn.Get(nameof(DisableSpeedStep), false); set => Change(nameof(DisableSpeedStep), value); }
        public void ResetDisableSpeedStep() => Change(nameof(DisableSpeedStep), null);

        /// <summary>The energy-performance bias the Windows processors get (0: performance ... 15: power saving).</summary>
        public uint WindowsEnergyPerformanceBias { get => StandIn.Get(nameof(WindowsEnergyPerformanceBias), 6u); set => Change(nameof(WindowsEnergyPerformanceBias), value); }
        public void ResetWindowsEnergyPerformanceBias() => Change(nameof(WindowsEnergyPerformanceBias), null);

        public bool WatchdogEnabled { get => StandIn.Get(nameof(WatchdogEnabled), false); set => Change(nameof(WatchdogEnabled), value); }
        public void ResetWatchdogEnabled() => Change(nameof(WatchdogEnabled), null);

        /// <summary>The watchdog's timeout, in milliseconds.</summary>
        public uint WatchdogTimeout { get => StandIn.Get(nameof(WatchdogTimeout), 1000u); set => Change(nameof(WatchdogTimeout), value); }
        public void ResetWatchdogTimeout() => Change(nameof(WatchdogTimeout), null);

        public RDTState RDT { get => StandIn.Get(nameof(RDT), RDTState.RDT_DISABLED); set => Change(nameof(RDT), value); }
        public void ResetRDTDisableFlag() => Change(nameof(RDT), null);

        public RDTFeatureMode CATMode { get => StandIn.Get(nameof(CATMode), RDTFeatureMode.RDT_FEATURE_MODE_FLAT); set => Change(nameof(CATMode), value); }
        public void ResetCATMode() => Change(nameof(CATMode), null);

        public RDTFeatureMode MBAMode { get => StandIn.Get(nameof(MBAMode), RDTFeatureMode.RDT_FEATURE_MODE_FLAT); set => Change(nameof(MBAMode), value); }
        public void ResetMBAMode() => Change(nameof(MBAMode), null);

        /// <summary>The folders searched for RTSS images, in order.</summary>
        public string[] SearchPath
        {
            get => StandIn.Get(nameof(SearchPath), "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            set => Change(nameof(SearchPath), string.Join("|", value));
        }
        public void ResetSearchPath() => Change(nameof(SearchPath), null);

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

        /// <summary>Adds a task at the end from the start parameters 016's start-task dialog gathers.</summary>
        public void AddScheduledProcess(Dictionary<RTAPI.Diagnostics.RTProcess.StartParameters, object> p)
            => AddScheduledProcess((string)p[RTAPI.Diagnostics.RTProcess.StartParameters.FileName], (string)p[RTAPI.Diagnostics.RTProcess.StartParameters.Arguments],
                Convert.ToUInt32(p[RTAPI.Diagnostics.RTProcess.StartParameters.IdealProcessor]), Convert.ToUInt64(p[RTAPI.Diagnostics.RTProcess.StartParameters.ProcessAffinityMask]),
                Convert.ToUInt32(p[RTAPI.Diagnostics.RTProcess.StartParameters.ExternalMSpaceInitialSize]), Convert.ToUInt32(p[RTAPI.Diagnostics.RTProcess.StartParameters.ExternalMSpaceExpandSize]),
                Convert.ToBoolean(p[RTAPI.Diagnostics.RTProcess.StartParameters.AllocateExtMSpaceAtStartup]));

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
