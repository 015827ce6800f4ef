/*
 * Two user-scoped values, a slider position and a warning flag, stored through
 * ApplicationSettingsBase under their property names.
 */
using System.Configuration;

namespace Rtx64ControlPanel.Properties
{
    /// <summary>The user's Control Panel settings, kept between runs.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// A single shared instance, wrapped by Synchronized so reads and writes from several
        /// threads are serialized.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int WindowsEnergyPerformanceBiasSliderValue
        {
            // When no value has been saved, the default text "0" is converted to the int 0.
            get { return (int)this[nameof(WindowsEnergyPerformanceBiasSliderValue)]; }
            set { this[nameof(WindowsEnergyPerformanceBiasSliderValue)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowCustomizedEventCollectionWarning
        {
            get { return (bool)this[nameof(ShowCustomizedEventCollectionWarning)]; }
            set { this[nameof(ShowCustomizedEventCollectionWarning)] = value; }
        }
    }
}
