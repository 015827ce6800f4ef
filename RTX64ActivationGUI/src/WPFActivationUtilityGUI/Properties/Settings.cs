using System.Configuration;

namespace WPFActivationUtilityGUI.Properties
{
    /// <summary>
    /// The program's settings: the activation tool's exe name and the default licence server
    /// (application), the window's place and the "disable last licence" warning (user, saved on
    /// close).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [DefaultSettingValue("RTX64ActivationCmd.exe")]
        public string ActivationCommandLineUtilityName => (string)this["ActivationCommandLineUtilityName"];

        /// <summary>
        /// Used when the registry names no LicenseServer.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost/")]
        public string LicenseServer => (string)this["LicenseServer"];

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowDisableLastLicenseWarning
        {
            get => (bool)this["ShowDisableLastLicenseWarning"];
            set => this["ShowDisableLastLicenseWarning"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("640")]
        public double Width
        {
            get => (double)this["Width"];
            set => this["Width"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("720")]
        public double Height
        {
            get => (double)this["Height"];
            set => this["Height"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double Top
        {
            get => (double)this["Top"];
            set => this["Top"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double Left
        {
            get => (double)this["Left"];
            set => this["Left"] = value;
        }
    }
}
