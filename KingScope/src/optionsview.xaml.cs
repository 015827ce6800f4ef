/*
 * Options dialog for choosing the interface language. It checks the radio button that matches the
 * saved language code. Confirming stores the chosen code and saves the user settings before
 * closing, while cancel closes without saving.
 */
using System.Windows;
using KsLanguage;

namespace RennoLix.KINGSTAR.Scope {
    /// <summary>
    /// Interaction logic for OptionsView.xaml
    /// </summary>
    public partial class OptionsView : Window {
        public OptionsView() {
            InitializeComponent();
            switch (App.SettingsManager.Settings.Language) {
                case "en_us":
                    rdo_en_us.IsChecked = true;
                    break;
                case "zh_tw":
                    rdo_zh_tw.IsChecked = true;
                    break;
                case "zh_cn":
                    rdo_zh_cn.IsChecked = true;
                    break;
                // Any unknown or unset code falls back to en_us being selected.
                default:
                    rdo_en_us.IsChecked = true;
                    break;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // The stored values are enum member names such as en_us, which match the codes the
            // constructor compares; when neither en_us nor zh_tw is checked, zh_cn is stored.
            if (rdo_en_us.IsChecked.HasValue && rdo_en_us.IsChecked.Value)
                App.SettingsManager.Settings.Language = LanManager.SupportedLanguages.en_us.ToString();
            else if (rdo_zh_tw.IsChecked.HasValue && rdo_zh_tw.IsChecked.Value)
                App.SettingsManager.Settings.Language = LanManager.SupportedLanguages.zh_tw.ToString();
            else
                App.SettingsManager.Settings.Language = LanManager.SupportedLanguages.zh_cn.ToString();
            App.SettingsManager.SaveUserSettings();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
