using System.Windows;
using KsLanguage;

namespace KsTuning
{
    /// <summary>
    /// The console's options, kept in the user settings: the language and the alias support. Both
    /// take effect at the next start.
    /// </summary>
    public partial class OptionsView : Window
    {
        public OptionsView()
        {
            InitializeComponent();
            var settings = App.SettingsManager.Settings;
            // An unknown or empty language shows as English.
            switch (settings.Language)
            {
                case nameof(LanManager.SupportedLanguages.zh_tw):
                    rdo_zh_tw.IsChecked = true;
                    break;
                case nameof(LanManager.SupportedLanguages.zh_cn):
                    rdo_zh_cn.IsChecked = true;
                    break;
                default:
                    rdo_en_us.IsChecked = true;
                    break;
            }
            cbxAliasSupport.IsChecked = settings.IsAliasSupportEnabled;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var settings = App.SettingsManager.Settings;
            settings.Language = (rdo_zh_tw.IsChecked == true ? LanManager.SupportedLanguages.zh_tw
                : rdo_zh_cn.IsChecked == true ? LanManager.SupportedLanguages.zh_cn
                : LanManager.SupportedLanguages.en_us).ToString();
            settings.IsAliasSupportEnabled = cbxAliasSupport.IsChecked == true;
            App.SettingsManager.SaveUserSettings();
            DialogResult = true;
        }
    }
}
