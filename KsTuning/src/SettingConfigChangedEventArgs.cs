/*
 * Carries the name of the setting whose config value changed; UiNode forwards the same instance up
 * through its parents.
 */
using System;

namespace KsTuning
{
    public class SettingConfigChangedEventArgs : EventArgs
    {
        public SettingConfigChangedEventArgs(string settingName)
        {
            SettingName = settingName;
        }

        public string SettingName { get; }
    }
}
