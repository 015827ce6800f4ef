using System.Windows;
using System.Windows.Controls;
using RennoLix.RTX64.Config;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The System Behavior page: startup type, HAL timer, time quantum, priority inversion, stack
    /// freeing and Resource Director Technology, refreshed after each command.
    /// </summary>
    public partial class Systembehavior : Page
    {
        public Systembehavior()
        {
            InitializeComponent();
        }

        public void RefreshHalTimerGui()
        {
            HalTimerPeriodTextBox.Text = RoutedCommands.ConfigSubsystem.HALTimerPeriod.ToString();
        }

        /// <summary>
        /// Runs the startup type command only when the selection differs from the stored start
        /// mode, so the page's own refreshes do not run it again.
        /// </summary>
        void StartupTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var automatic = StartupTypeComboBox.SelectedIndex == 1;
            if (StartupTypeComboBox.SelectedIndex >= 0 &&
                automatic != (RoutedCommands.ConfigSubsystem.StartMode == SubsystemStartMode.BOOT_START))
            {
                RoutedCommands.SubsystemStartupTypeCmd.Execute(automatic ? "automatic" : "manual", RoutedCommands.BoundWindow);
            }
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_system_behavior).ToString());
            var subsystem = RoutedCommands.ConfigSubsystem;
            StartupTypeComboBox.SelectedIndex = subsystem.StartMode == SubsystemStartMode.BOOT_START ? 1 : 0;
            RefreshHalTimerGui();
            TimequantumTextBlock.Text = subsystem.DefaultTimeQuantum.ToString();
            UsePriorityInversionCheckBox.IsChecked = subsystem.PriorityInversionEnabled;
            FreeStackOnTerminateThreadCheckBox.IsChecked = subsystem.FreeStackOnTerminateThread;
            UseRtdCheckBox.IsChecked = subsystem.RDT == RDTState.RDT_ENABLED;
            RtdGrid.IsEnabled = UseRtdCheckBox.IsChecked == true;
            RdtCatFlatPerformance.IsChecked = subsystem.CATMode != RDTFeatureMode.RDT_FEATURE_MODE_PRIORITY;
            RdtCatClosPerformance.IsChecked = subsystem.CATMode == RDTFeatureMode.RDT_FEATURE_MODE_PRIORITY;
            RdtMbaFlatPerformance.IsChecked = subsystem.MBAMode != RDTFeatureMode.RDT_FEATURE_MODE_PRIORITY;
            RdtMbaClosPerformance.IsChecked = subsystem.MBAMode == RDTFeatureMode.RDT_FEATURE_MODE_PRIORITY;
        }
    }
}
