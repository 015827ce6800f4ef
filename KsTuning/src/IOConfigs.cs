using RennoLix.KINGSTAR.TuningCore;
using System.Linq;

namespace KsTuning
{
    /// <summary>
    /// Class to represent the IO module configs node on the UI.
    /// </summary>

    public class IoConfigs : ModuleConfigs
    {
        // List of all galvodor
        private readonly ISlaves _slaves;

        public IoConfigs(ISlaves slaves)
        {
            _slaves = slaves;
            watchGalvoDor();

            // watch for changes in IO list to watch the new GalvoDor, too
            _slaves.GalvoDor.CollectionChanged +=
                (s, e) =>
                {
                    watchGalvoDor();
                };
        }

        /// <summary>
        /// Called on every change to the IO list; walks all IO configs, not only new ones.
        /// </summary>
        private void watchGalvoDor()
        {
            var configs = _slaves.GalvoDor.Select(d => d.IoConfig);

            foreach (var config in configs)
            {
                // Unsubscribing first keeps each config at exactly one handler even though this
                // runs again after every list change.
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
