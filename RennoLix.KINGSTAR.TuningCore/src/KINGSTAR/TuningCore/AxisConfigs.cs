/*
 * Forwards the ModuleConfigChanged events of every axis config through this collection's single
 * event. It re-hooks all current axis configs whenever the axis list changes.
 */
using System.Linq;
namespace RennoLix.KINGSTAR.TuningCore {
    public class AxisConfigs : ModuleConfigs {
        readonly IModules _modules;

        public AxisConfigs(IModules modules) : base() {
            _modules = modules;
            watchAxes();

            ((System.Collections.Specialized.INotifyCollectionChanged)_modules.Axes).CollectionChanged += (s, e) => {
                watchAxes();
            };
        }

        void watchAxes() {
            var configs = _modules.Axes.Select(a => a.AxisConfig);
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
