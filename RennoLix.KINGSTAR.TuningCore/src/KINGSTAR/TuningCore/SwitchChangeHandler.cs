/*
 * Keeps switch settings in axis configurations in step with the modules they refer to. Once
 * started, it follows change events from the slave configuration detector. When a module's Index
 * changes, matching switches are moved to the new index, and when an axis or IO module is removed,
 * matching switches lose their sensor and are disabled.
 */
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SwitchChangeHandler : ISwitchChangeHandler
    {
        private readonly ISlavesConfigChangeDetector _slavesConfigChangeDetector;
        private readonly IModuleConfigs _modulesConfigs;
        private bool _isStarted;

        public SwitchChangeHandler(ISlavesConfigChangeDetector slavesConfigChangeDetector, IModuleConfigs moduleConfigs)
        {
            _slavesConfigChangeDetector = slavesConfigChangeDetector;
            _modulesConfigs = moduleConfigs;
        }

        public void StartListening()
        {
            // The flag makes repeated calls harmless, so handlers are attached only once; nothing
            // here detaches them.
            if (_isStarted)
                return;

            _isStarted = true;
            _slavesConfigChangeDetector.StartDetecting();
            _slavesConfigChangeDetector.AxisModified += ModuleModified;
            _slavesConfigChangeDetector.IoModified += ModuleModified;
            _slavesConfigChangeDetector.AxisRemoved += (s, e) => ModuleRemoved(e.OldAxis, Base.ModuleType.Axis);
            _slavesConfigChangeDetector.IoRemoved += (s, e) => ModuleRemoved(e.OldIo, Base.ModuleType.IO);
        }

        private void ModuleModified(object sender, ModuleConfigChangedEventArgs e)
        {
            // Only Index changes matter; OriginalValue must be a boxed int or the cast throws.
            if (e.SettingName == "Index")
            {
                var oldIndex = (int)e.OriginalValue;
                var switches = GetSwitches(oldIndex, e.ModuleConfig.ModuleType);
                foreach (var s in switches)
                {
                    s.Index.ConfigValue = e.ModuleConfig.Index.ConfigValue;
                }
            }
        }

        private void ModuleRemoved(IModuleCamp removedModule, ModuleType type)
        {
            var switches = GetSwitches(removedModule.Index, type);
            foreach (var s in switches)
            {
                //When a module is removed the switch must be removed too
                s.RemoveSensorAndDisable();
            }
        }

        IEnumerable<SwitchConfig> GetSwitches(int switchIndex, ModuleType type)
        {
            // Switches are searched across every axis configuration by module type and index; the
            // query is lazy and runs when the caller enumerates it.
            return _modulesConfigs.GetAxisConfigs().SelectMany(a => a.Switches).Where(s => s.Match(type, switchIndex));
        }
    }
}
