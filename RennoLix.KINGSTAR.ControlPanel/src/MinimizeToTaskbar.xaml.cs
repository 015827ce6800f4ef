/*
 * Dialog that, as it closes, stores the inverse of its checkbox into the minimize-to-taskbar
 * setting and saves the user settings.
 */
using RennoLix.KINGSTAR.AppCore;
using System.ComponentModel;
using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class MinimizeToTaskbar : Window
    {
        public MinimizeToTaskbar()
        {
            InitializeComponent();
            Closing += MinimizeToTaskbar_Closing;
        }

        private void MinimizeToTaskbar_Closing(object sender, CancelEventArgs e)
        {
            // A checked box stores false, so the notice is not shown again, and an unchecked box
            // stores true; an indeterminate box keeps the current value.
            Locator.SettingsManager.Settings.ShowMinimizeToTaskbarMessage = cbxMinimizeMessage.IsChecked.HasValue ?
                !cbxMinimizeMessage.IsChecked.Value : Locator.SettingsManager.Settings.ShowMinimizeToTaskbarMessage;

            Locator.SettingsManager.SaveUserSettings();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
