/*
 * Asks the user to confirm sending configuration to several devices. The constructor flag picks
 * the text shown, and the OK and Cancel handlers set DialogResult so that ShowDialog returns true
 * or false.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Windows;

namespace KsTuning {
    /// <summary>
    /// AskToDownloadMultipleAxesDialogue.xaml 的交互逻辑
    /// </summary>
    public partial class AskToDownloadMultipleDevicesDialogue : Window {
        public AskToDownloadMultipleDevicesDialogue(bool isAxis) {
            InitializeComponent();
            // With isAxis true the axis text and power-off warning show and the IO text collapses;
            // with false it is the reverse.
            tbSendConfigToAxis.Visibility = isAxis ? Visibility.Visible : Visibility.Collapsed;
            tbPowerOffWarning.Visibility = isAxis ? Visibility.Visible : Visibility.Collapsed;
            tbSendConfigToIO.Visibility = isAxis ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
            Close();

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }
    }
}
