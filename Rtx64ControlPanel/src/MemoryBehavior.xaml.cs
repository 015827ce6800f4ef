using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The Memory Behavior page: the MSpace pools, local memory and the non-paged pool, refreshed
    /// from the configuration after each command.
    /// </summary>
    public partial class MemoryBehavior : Page
    {
        /// <summary>Physical memory of this machine in kilobytes, the upper bound of a pool size.</summary>
        public static ulong UsableRam => new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory / 1024;

        /// <summary>Smallest non-paged pool left available, in kilobytes (1 GB).</summary>
        public const ulong MinimumAvailableNonPagedPoolSize = 1024 * 1024;

        public MemoryBehavior()
        {
            InitializeComponent();
        }

        public void UpdateProcessMSpacePoolMinimumSize() => ProcessMSpacePoolMinimumSizeText.Text = RoutedCommands.ConfigSubsystem.ProcessExtMSpacePoolMinimumSize.ToString();
        public void UpdateProcessMSpacePoolExpandSize() => ProcessMSpacePoolExpandSizeText.Text = RoutedCommands.ConfigSubsystem.ProcessMSpacesPoolExpandSize.ToString();
        public void UpdateProcessIntMSpacePoolMinimumSize() => ProcessIntMSpacePoolMinimumSizeText.Text = RoutedCommands.ConfigSubsystem.ProcessIntMSpacePoolMinimumSize.ToString();
        public void UpdateSystemExtMSpacePoolMinimumSize() => SystemExtMSpacePoolMinimumSizeText.Text = RoutedCommands.ConfigSubsystem.SystemExtMSpacePoolMinimumSize.ToString();
        public void UpdateSystemMSpacePoolExpandSize() => SystemMSpacePoolExpandSizeText.Text = RoutedCommands.ConfigSubsystem.SystemMSpacesPoolExpandSize.ToString();
        public void UpdateSystemIntMSpacePoolMinimumSize() => SystemIntMSpacePoolMinimumSizeText.Text = RoutedCommands.ConfigSubsystem.SystemIntMSpacePoolMinimumSize.ToString();
        public void UpdateNALExtMSpacePoolMinimumSize() => NALExtMSpacePoolMinimumSizeText.Text = RoutedCommands.ConfigSubsystem.NALExtMSpacePoolMinimumSize.ToString();
        public void UpdateNALMSpacePoolExpandSize() => NALMSpacePoolExpandSizeText.Text = RoutedCommands.ConfigSubsystem.NALMSpacesPoolExpandSize.ToString();
        public void UpdateTCPIPExtMSpacePoolMinimumSize() => TCPIPExtMSpacePoolMinimumSizeText.Text = RoutedCommands.ConfigSubsystem.TCPIPExtMSpacePoolMinimumSize.ToString();
        public void UpdateTCPIPMSpacesPoolExpandSize() => TCPIPMSpacesPoolExpandSizeText.Text = RoutedCommands.ConfigSubsystem.TCPIPMSpacesPoolExpandSize.ToString();
        public void UpdateNetworkTCPIPMemorySize() => NetworkTCPIPMemorySizeText.Text = RoutedCommands.ConfigRtxNetworkTcpip.Memory.ToString();
        public void UpdateMonitorMTBSize() => MonitorMTBSizeText.Text = RoutedCommands.MonitorSubsystem.MTBSize.ToString();

        public void EnableDisableControls()
        {
            MemoryStackPanel.IsEnabled = Security.CanCommandExecute;
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_memory_allocation).ToString());
            UseLocalMemoryRadio.IsChecked = RoutedCommands.ConfigSubsystem.EnableLocalMemory;
            UseWindowsMemoryRadio.IsChecked = !UseLocalMemoryRadio.IsChecked;
            AutoExpandProcMSpaceCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.ProcessMSpacesPoolExpandable;
            AutoShrinkProcMSpaceCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.ProcessMSpacesPoolShrinkable;
            SystemExtMSpacePoolCommitCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.SystemExtMSpacePoolCommit;
            SystemMSpacePoolExpandableCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.SystemMSpacesPoolExpandable;
            SystemMSpacePoolShrinkableCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.SystemMSpacesPoolShrinkable;
            NALMSpacesPoolExpandableCheckbox.IsChecked = RoutedCommands.ConfigSubsystem.NALMSpacesPoolExpandable;
            TCPIPMSpacesPoolExpandableCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.TCPIPMSpacesPoolExpandable;
            ZeroMemoryOnAllocationCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.ZeroMemoryAtAllocation;
            UpdateProcessMSpacePoolMinimumSize();
            UpdateProcessMSpacePoolExpandSize();
            UpdateProcessIntMSpacePoolMinimumSize();
            UpdateSystemExtMSpacePoolMinimumSize();
            UpdateSystemMSpacePoolExpandSize();
            UpdateSystemIntMSpacePoolMinimumSize();
            UpdateNALExtMSpacePoolMinimumSize();
            UpdateNALMSpacePoolExpandSize();
            UpdateTCPIPExtMSpacePoolMinimumSize();
            UpdateTCPIPMSpacesPoolExpandSize();
            UpdateNetworkTCPIPMemorySize();
            UpdateMonitorMTBSize();
            EnableDisableControls();
        }
    }
}
