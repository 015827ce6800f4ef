using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The Watchdog page: whether runaway threads are watched for and the timeout, refreshed
    /// after each watchdog command.
    /// </summary>
    public partial class Watchdog : Page
    {
        public Watchdog()
        {
            InitializeComponent();
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_watchdog).ToString());
            MonitorforRunawayThreadsCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.WatchdogEnabled;
            WatchdogTimeoutTextBox.Text = RoutedCommands.ConfigSubsystem.WatchdogTimeout.ToString();
            WatchdogTimeoutTextBox.IsEnabled = RoutedCommands.ConfigSubsystem.WatchdogEnabled;
        }
    }
}
