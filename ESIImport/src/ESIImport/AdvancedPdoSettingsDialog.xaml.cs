using System.Windows;

namespace ESIImport
{
    /// <summary>
    /// The PDO alignment, maximum size and per-PDO entry limits of one direction
    /// (AdvancedPdoSettingsVM).
    /// </summary>
    public partial class AdvancedPdoSettingsDialog : Window
    {
        public AdvancedPdoSettingsDialog()
        {
            InitializeComponent();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            MainSkin.RevertTextInput(sender);
        }
    }
}
