// Stand-in for the real-time subsystem's monitoring service (RennoLix.RTX64.Monitor.Subsystem), which the
// real product reaches through its native monitor API. Only the members that 018, 028 and 031 call are here.
// The monitor's state and settings are "Monitor.*" lines of the stand-in's subsystem.txt (see StandIn.cs), e.g.
// Monitor.State=Started, Monitor.Persistent.Events=2,9,12, Monitor.Triggers=0,1,2,...; defaults where absent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.RTX64.Monitor
{
    public class Subsystem : IDisposable
    {
        public enum MonitorState
        {
            Disabled = 0,
            Enabled = 1,
            Started = 2,
            Paused = 3
        }

        [Flags]
        public enum TriggerKinds : uint
        {
            RTX64_TRIGGER_START = 1,
            RTX64_TRIGGER_STOP = 2
        }

        [Flags]
        public enum MonitorComponent : uint
        {
            Network = 1,
            Ethernet = 2
        }

        /// <summary>
        /// Number of custom event ids that can carry a trigger.
        /// </summary>
        private const int CustomEventIdCount = 256;

        private static string Get(string key, string defaultValue)
        {
            return StandIn.Get("Monitor." + key, defaultValue);
        }

        private static void Set(string key, string value)
        {
            StandIn.Set("Monitor." + key, value);
        }

        private static string Scope(string key, bool isPersistent)
        {
            return (isPersistent ? "Persistent." : "Current.") + key;
        }

        private static uint[] GetList(string key, IEnumerable<uint> defaultValue)
        {
            string value = Get(key, null);
            if (value == null)
            {
                return defaultValue.ToArray();
            }
            return value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToArray();
        }

        private static void SetList(string key, IEnumerable<uint> list)
        {
            Set(key, string.Join(",", list));
        }

        public MonitorState State
        {
            get { return StandIn.Get("Monitor.State", MonitorState.Disabled); }
        }

        public ulong MTBMaximumSize
        {
            get { return ulong.Parse(Get("MTBMaximumSize", "1024")); }
        }

        public ulong MTBSize
        {
            get { return ulong.Parse(Get("MTBSize", "64")); }
            set { Set("MTBSize", value.ToString()); }
        }

        public void ResetMTBSize()
        {
            StandIn.Locked(() => StandIn.WriteLines("subsystem.txt", StandIn.ReadLines("subsystem.txt").Where(l => !l.StartsWith("Monitor.MTBSize="))));
        }

        public bool AutoStart
        {
            get { return bool.Parse(Get("AutoStart", "False")); }
            set { Set("AutoStart", value.ToString()); }
        }

        public bool AutoEnable
        {
            get { return bool.Parse(Get("AutoEnable", "False")); }
            set { Set("AutoEnable", value.ToString()); }
        }

        public bool AutoRotateLogFiles
        {
            get { return bool.Parse(Get("AutoRotateLogFiles", "False")); }
            set { Set("AutoRotateLogFiles", value.ToString()); }
        }

        public ulong LogSizeMax
        {
            get { return ulong.Parse(Get("LogSizeMax", "100")); }
            set { Set("LogSizeMax", value.ToString()); }
        }

        public uint MaximumFolderSize
        {
            get { return uint.Parse(Get("MaximumFolderSize", "1024")); }
            set { Set("MaximumFolderSize", value.ToString()); }
        }

        public string LogFolder
        {
            get { return Get("LogFolder", StandIn.PathOf("MonitorSessions")); }
            set { Set("LogFolder", value); }
        }

        public MF_EVENT_KIND[] GetMonitorEvents(bool persistant)
        {
            // By default every event kind is monitored.
            var all = Enumerable.Range(1, (int)MF_EVENT_KIND.MF_EVENT_KIND_MAX - 1).Select(k => (uint)k);
            return GetList(Scope("Events", persistant), all).Select(k => (MF_EVENT_KIND)k).ToArray();
        }

        private MF_EVENT_KIND[] ChangeMonitorEvents(IEnumerable<MF_EVENT_KIND> kinds, bool enable, bool isPersistent)
        {
            if (kinds.Any(k => k < 0 || k >= MF_EVENT_KIND.MF_EVENT_KIND_MAX))
                throw Control.Subsystem.Error(Config.RTX64ErrorCode.RT_ERROR_UNKNOWN_MONITORING_EVENT);
            return StandIn.Locked(() =>
            {
                var events = new SortedSet<MF_EVENT_KIND>(GetMonitorEvents(isPersistent));
                foreach (MF_EVENT_KIND kind in kinds)
                {
                    if (enable)
                    {
                        events.Add(kind);
                    }
                    else
                    {
                        events.Remove(kind);
                    }
                }
                SetList(Scope("Events", isPersistent), events.Select(k => (uint)k));
                return events.ToArray();
            });
        }

        private static IEnumerable<MF_EVENT_KIND> AllEventKinds
        {
            get { return Enumerable.Range(0, (int)MF_EVENT_KIND.MF_EVENT_KIND_MAX).Select(k => (MF_EVENT_KIND)k); }
        }

        public MF_EVENT_KIND[] EnableMonitorEvents(MF_EVENT_KIND[] monitorEventList, bool IsPersistent)
        {
            return ChangeMonitorEvents(monitorEventList, true, IsPersistent);
        }

        public MF_EVENT_KIND[] EnableMonitorEvents(MF_EVENT_KIND monitorEvent, bool IsPersistent)
        {
            return ChangeMonitorEvents(new[] { monitorEvent }, true, IsPersistent);
        }

        public MF_EVENT_KIND[] EnableMonitorEvents(bool IsPersistent)
        {
            return ChangeMonitorEvents(AllEventKinds.Skip(1), true, IsPersistent);
        }

        public MF_EVENT_KIND[] DisableMonitorEvents(MF_EVENT_KIND[] monitorEventList, bool IsPersistent)
        {
            return ChangeMonitorEvents(monitorEventList, false, IsPersistent);
        }

        public MF_EVENT_KIND[] DisableMonitorEvents(MF_EVENT_KIND monitorEvent, bool IsPersistent)
        {
            return ChangeMonitorEvents(new[] { monitorEvent }, false, IsPersistent);
        }

        public MF_EVENT_KIND[] DisableMonitorEvents(bool IsPersistent)
        {
            return ChangeMonitorEvents(AllEventKinds, false, IsPersistent);
        }

        public MonitorComponent GetEnabledComponents(bool isPersistent)
        {
            return (MonitorComponent)uint.Parse(Get(Scope("Components", isPersistent), "0"));
        }

        public void EnableComponents(MonitorComponent componentsToToggle, bool enable, bool IsPersistent)
        {
            StandIn.Locked(() =>
            {
                MonitorComponent components = GetEnabledComponents(IsPersistent);
                components = enable ? components | componentsToToggle : components & ~componentsToToggle;
                Set(Scope("Components", IsPersistent), ((uint)components).ToString());
            });
        }

        public UInt32 GetPreTriggerEventsToSave(bool isPersistent)
        {
            return uint.Parse(Get(Scope("PreTriggerEventsToSave", isPersistent), "0"));
        }

        public void SetPreTriggerEventsToSave(uint count, bool isPersistent)
        {
            Set(Scope("PreTriggerEventsToSave", isPersistent), count.ToString());
        }

        public UInt32 GetMaxEventsInSession(bool isPersistent)
        {
            // uint.MaxValue means no limit.
            return uint.Parse(Get(Scope("MaxEventsInSession", isPersistent), uint.MaxValue.ToString()));
        }

        public void SetMaxEventsInSession(UInt32 count, bool isPersistent)
        {
            Set(Scope("MaxEventsInSession", isPersistent), count.ToString());
        }

        /// <summary>
        /// Returns every monitor setting to its default; the monitor's state and triggers stay.
        /// </summary>
        public void ResetAllMonitorProperties()
        {
            StandIn.Locked(() => StandIn.WriteLines("subsystem.txt", StandIn.ReadLines("subsystem.txt").Where(l =>
                !l.StartsWith("Monitor.") || l.StartsWith("Monitor.State=") || l.StartsWith("Monitor.MTBMaximumSize=") || l.Contains("Triggers="))));
        }

        /// <summary>
        /// Returns the triggers of each event kind, indexed by MF_EVENT_KIND.
        /// </summary>
        public TriggerKinds[] GetTriggers()
        {
            return GetList("Triggers", new uint[(int)MF_EVENT_KIND.MF_EVENT_KIND_MAX]).Select(t => (TriggerKinds)t).ToArray();
        }

        /// <summary>
        /// Adds the given triggers to those of each event kind.
        /// </summary>
        public void SetTriggers(TriggerKinds[] triggers)
        {
            StandIn.Locked(() =>
            {
                TriggerKinds[] current = GetTriggers();
                SetList("Triggers", current.Select((t, i) => (uint)(i < triggers.Length ? t | triggers[i] : t)));
            });
        }

        public void ResetAllTriggers()
        {
            SetList("Triggers", new uint[(int)MF_EVENT_KIND.MF_EVENT_KIND_MAX]);
        }

        /// <summary>
        /// Returns the triggers of each custom event, indexed by custom event id.
        /// </summary>
        public TriggerKinds[] GetTriggersForCustomEvents()
        {
            return GetList("CustomTriggers", new uint[CustomEventIdCount]).Select(t => (TriggerKinds)t).ToArray();
        }

        public void SetTriggersForCustomEvents(TriggerKinds[] customEventIDTriggers)
        {
            StandIn.Locked(() =>
            {
                TriggerKinds[] current = GetTriggersForCustomEvents();
                SetList("CustomTriggers", current.Select((t, i) => (uint)(i < customEventIDTriggers.Length ? t | customEventIDTriggers[i] : t)));
            });
        }

        /// <summary>
        /// Removes the given triggers from those of each custom event.
        /// </summary>
        public void ResetTriggersForCustomEvents(TriggerKinds[] customEventIDTriggers)
        {
            StandIn.Locked(() =>
            {
                TriggerKinds[] current = GetTriggersForCustomEvents();
                SetList("CustomTriggers", current.Select((t, i) => (uint)(i < customEventIDTriggers.Length ? t & ~customEventIDTriggers[i] : t)));
            });
        }

        public void Dispose()
        {
        }
    }
}
