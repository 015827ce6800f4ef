/*
 * Immutable payload for ModuleConfigChanged: the changed config, the setting name and its prior
 * value. Non-setting changes arrive with an empty name and null value.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore {
    public class ModuleConfigChangedEventArgs : EventArgs {
        
    
        public ModuleConfigChangedEventArgs(IModuleConfig moduleConfig, string settingName, Object originalValue) {
            this.ModuleConfig = moduleConfig;
            SettingName = settingName;
            OriginalValue = originalValue;
        }


        public IModuleConfig ModuleConfig { get; }

        public string SettingName { get; }

        public Object OriginalValue { get; }


    }
}
