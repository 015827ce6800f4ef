using System.Linq;

namespace KsTuning
{
    /// <summary>
    /// Class to represent the axis module configs node on the UI.
    /// </summary>
    public class ModuleConfigs
    {
        // needed to make subscription from outside possible
        public event ModuleConfigChangedEventHandler ModuleConfigChanged;

        // needed to make subscription from outside possible
        protected void RaiseConfigChanged(ModuleConfigChangedEventArgs arg)
        {
            // The null-conditional call makes raising safe when no one has subscribed.
            ModuleConfigChanged?.Invoke(this, arg);
        }
    }

    /// <summary>
    /// Relays the ModuleConfigChanged events of every axis config as its own, so listeners
    /// subscribe once for all axes.
    /// </summary>
    public class AxisConfigs : ModuleConfigs
    {
        // List of all axes
        private readonly ISlaves _slaves;

        public AxisConfigs(ISlaves slaves)
        {
            _slaves = slaves;
            // The current axes are hooked before the list handler is attached, so axes present at
            // construction are covered too.
            watchAxes();

            // watch for changes in axis list to watch the new axes, too
            _slaves.Axes.CollectionChanged +=
                (s, e) =>
                {
                    watchAxes();
                };
        }

        private void watchAxes()
        {
            var configs = _slaves.Axes.Select(d => d.AxisConfig);

            foreach (var config in configs)
            {
                // Removing before adding means a config already watched is not subscribed twice
                // when the list changes and all axes are walked again.
                config.ModuleConfigChanged -= Config_ModuleConfigChanged;
                config.ModuleConfigChanged += Config_ModuleConfigChanged;
            }
        }

        private void Config_ModuleConfigChanged(object sender, ModuleConfigChangedEventArgs e)
        {
            RaiseConfigChanged(e);
        }
    }
}
