/*
 * Stores one user-scoped flag in the per-user configuration, reached through a single synchronized
 * instance.
 */
using System.Configuration;

namespace KsTuning.Properties
{
    /// <summary>
    /// The user settings kept in the per-user configuration file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Reads False while the file has no value; the indexer key must equal the property name,
        /// which nameof keeps aligned.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool executePreviousActionAfterValueChanged
        {
            get => (bool)this[nameof(executePreviousActionAfterValueChanged)];
            set => this[nameof(executePreviousActionAfterValueChanged)] = value;
        }
    }
}
