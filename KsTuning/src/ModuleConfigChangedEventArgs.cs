/*
 * Event data naming the module configuration and the setting whose config value changed; both are
 * fixed at construction.
 */
using System;

namespace KsTuning
{   
    public class ModuleConfigChangedEventArgs : EventArgs
    {
        public ModuleConfigChangedEventArgs(IModuleConfig moduleConfig, string settingName)
        {
            ModuleConfig = moduleConfig;
            SettingName = settingName;
        }

        public IModuleConfig ModuleConfig { get; private set; }

        public string SettingName { get; private set; }
    }
}
