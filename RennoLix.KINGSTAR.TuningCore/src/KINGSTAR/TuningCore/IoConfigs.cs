/*
 * Forwards the ModuleConfigChanged events of every I/O module config through this collection's
 * single event. It re-hooks all current configs whenever the I/O module list changes.
 */
using System.Linq;
using RennoLix.KINGSTAR.Base;
namespace RennoLix.KINGSTAR.TuningCore {
    public class IoConfigs : ModuleConfigs {
        readonly IModules _modules;

        public IoConfigs(IModules modules) : base() {
            _modules = modules;
            watchIoModules();

            ((System.Collections.Specialized.INotifyCollectionChanged)_modules.IoModules).CollectionChanged += (s, e) => {
                watchIoModules();
            };
        }

        void watchIoModules() {

            var configs = _modules.IoModules.Select(a => a.IoConfig);
            foreach (var config in configs) {
                // Remove-then-add keeps one subscription per config when this reruns for configs
                // already hooked.
                config.ModuleConfigChanged -= Config_ModuleConfigChanged;
                config.ModuleConfigChanged += Config_ModuleConfigChanged;
            }
        }



        void Config_ModuleConfigChanged(object sender, ModuleConfigChangedEventArgs e) {
            RaiseConfigChanged(e);
        }
    }
}
