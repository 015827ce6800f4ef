/*
 * Event data for a setting's config change: the setting's name and its value before the change,
 * boxed as object.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SettingConfigChangedEventArgs : System.EventArgs
    {
        public SettingConfigChangedEventArgs(string settingName, object originalValue)
        {
            this.SettingName = settingName;
            this.OriginalValue = originalValue;
        }

        public string SettingName { get; }

        public object OriginalValue { get; }
    }
}
