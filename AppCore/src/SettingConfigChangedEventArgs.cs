/*
 * Carries a setting name and an original value, untyped, as event data for configuration changes.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore
{
    public class SettingConfigChangedEventArgs : EventArgs
    {
        public SettingConfigChangedEventArgs(string settingName, object originalValue)
        {
            SettingName = settingName;
            OriginalValue = originalValue;
        }
        public string SettingName { get; }
        public object OriginalValue { get; }
    }
}
