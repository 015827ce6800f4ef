using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The Control Network page: state and settings of the NAL and the RT-TCP/IP stack, refreshed
    /// from the configuration after each command.
    /// </summary>
    public partial class ConfigStackBehavior : Page, INotifyPropertyChanged
    {
        string _nalStatusSentence, _tcpipStatusSentence, _nalProcessor, _stackProcessor, _stackTimerProcessor,
            _stackTimerPriorityDisplay, _stackTimerExecutePriorityDisplay, _stackTimerIntervalDisplay,
            _stackIpReassmblyTimeoutDisplay, _stackMaxArpEntriesDisplay, _stackMaxSocketsDisplay, _stackMaxConcurrencyDisplay, _stackMemoryDisplay;
        bool _networkVerboseMode, _startNalWithSubsystem, _startStackwithNal;
        string _isStackLicensed;

        public ConfigStackBehavior()
        {
            InitializeComponent();
            // The page binds to its own properties.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on every set, even for an equal value, so each Update call
        /// refreshes its binding. CallerMemberName supplies the calling property's name.
        /// </summary>
        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string NalStatusSentence { get => _nalStatusSentence; set => Set(ref _nalStatusSentence, value); }
        public string TCPIPStatusSentence { get => _tcpipStatusSentence; set => Set(ref _tcpipStatusSentence, value); }
        public string IsStackLicensed { get => _isStackLicensed; set => Set(ref _isStackLicensed, value); }
        public bool NetworkVerboseMode { get => _networkVerboseMode; set => Set(ref _networkVerboseMode, value); }
        public bool StartNalWithSubsystem { get => _startNalWithSubsystem; set => Set(ref _startNalWithSubsystem, value); }
        public bool StartStackwithNal { get => _startStackwithNal; set => Set(ref _startStackwithNal, value); }
        public string NalProcessor { get => _nalProcessor; set => Set(ref _nalProcessor, value); }
        public string StackProcessor { get => _stackProcessor; set => Set(ref _stackProcessor, value); }
        public string StackTimerProcessor { get => _stackTimerProcessor; set => Set(ref _stackTimerProcessor, value); }
        public string StackTimerPriorityDisplay { get => _stackTimerPriorityDisplay; set => Set(ref _stackTimerPriorityDisplay, value); }
        public string StackTimerExecutePriorityDisplay { get => _stackTimerExecutePriorityDisplay; set => Set(ref _stackTimerExecutePriorityDisplay, value); }
        public string StackTimerIntervalDisplay { get => _stackTimerIntervalDisplay; set => Set(ref _stackTimerIntervalDisplay, value); }
        public string StackIpReassmblyTimeoutDisplay { get => _stackIpReassmblyTimeoutDisplay; set => Set(ref _stackIpReassmblyTimeoutDisplay, value); }
        public string StackMaxArpEntriesDisplay { get => _stackMaxArpEntriesDisplay; set => Set(ref _stackMaxArpEntriesDisplay, value); }
        public string StackMaxSocketsDisplay { get => _stackMaxSocketsDisplay; set => Set(ref _stackMaxSocketsDisplay, value); }
        public string StackMaxConcurrencyDisplay { get => _stackMaxConcurrencyDisplay; set => Set(ref _stackMaxConcurrencyDisplay, value); }
        public string StackMemoryDisplay { get => _stackMemoryDisplay; set => Set(ref _stackMemoryDisplay, value); }

        /// <summary>
        /// Each Update reads the current value from the configuration and stores its text. The
        /// display shows a configuration change only after the matching Update runs.
        /// </summary>
        public void UpdateNalProcessor() => NalProcessor = RoutedCommands.ConfigRtxNetworkNal.IdealProcessor.ToString();
        public void UpdateStackProcessor() => StackProcessor = RoutedCommands.ConfigRtxNetworkTcpip.IdealProcessor.ToString();
        public void UpdateStackTimerProcessor() => StackTimerProcessor = RoutedCommands.ConfigRtxNetworkTcpip.TimerIdealProcessor.ToString();
        public void UpdateStackMemory() => StackMemoryDisplay = RoutedCommands.ConfigRtxNetworkTcpip.Memory.ToString();
        public void UpdateStackTimerPriority() => StackTimerPriorityDisplay = RoutedCommands.ConfigRtxNetworkTcpip.TimerPriority.ToString();
        public void UpdateStackTimerExecutePriority() => StackTimerExecutePriorityDisplay = RoutedCommands.ConfigRtxNetworkTcpip.TimerExecutePriority.ToString();
        public void UpdateStackTimerInterval() => StackTimerIntervalDisplay = RoutedCommands.ConfigRtxNetworkTcpip.TickInterval.ToString();
        public void UpdateStackIpReassmblyTimeout() => StackIpReassmblyTimeoutDisplay = RoutedCommands.ConfigRtxNetworkTcpip.IPReassemblyTimeout.ToString();
        public void UpdateStackMaxArpEntries() => StackMaxArpEntriesDisplay = RoutedCommands.ConfigRtxNetworkTcpip.MaxArpEntries.ToString();
        public void UpdateStackMaxSockets() => StackMaxSocketsDisplay = RoutedCommands.ConfigRtxNetworkTcpip.MaxSockets.ToString();
        public void UpdateStackMaxConcurrency() => StackMaxConcurrencyDisplay = RoutedCommands.ConfigRtxNetworkTcpip.MaxConcurrency.ToString();
        public void UpdateNetworkVerboseMode() => NetworkVerboseMode = RoutedCommands.ConfigRtxNetwork.Verbose;
        public void UpdateStartNalWithSubsystem() => StartNalWithSubsystem = RoutedCommands.ConfigRtxNetworkNal.StartWithSubsystem;
        public void UpdateStartStackwithNal() => StartStackwithNal = RoutedCommands.ConfigRtxNetworkTcpip.StartWithNAL;

        /// <summary>
        /// Runs synchronously and returns a completed task. Both statuses are read from the
        /// configuration at call time.
        /// </summary>
        public Task UpdateNalStatus()
        {
            NalStatusSentence = RoutedCommands.ConfigRtxNetworkNal.Started ? "Started" : "Stopped";
            TCPIPStatusSentence = RoutedCommands.ConfigRtxNetworkTcpip.Started ? "Started" : "Stopped";
            return Task.CompletedTask;
        }

        /// <summary>
        /// async void because it is an event handler. An exception thrown here goes to the
        /// dispatcher, not to a caller.
        /// </summary>
        async void PageLoaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_control_network).ToString());
            // Stored as the text "true" or "false", not as a bool.
            IsStackLicensed = MainWindow.IsTcpipLicensed ? "true" : "false";
            // Every value is read again on each load, so returning to the page shows the
            // configuration as it is now.
            UpdateNalProcessor();
            UpdateStackProcessor();
            UpdateStackTimerProcessor();
            UpdateStackMemory();
            UpdateStackTimerPriority();
            UpdateStackTimerExecutePriority();
            UpdateStackTimerInterval();
            UpdateStackIpReassmblyTimeout();
            UpdateStackMaxArpEntries();
            UpdateStackMaxSockets();
            UpdateStackMaxConcurrency();
            UpdateNetworkVerboseMode();
            UpdateStartNalWithSubsystem();
            UpdateStartStackwithNal();
            // Completes at once, since UpdateNalStatus returns a completed task.
            await UpdateNalStatus();
        }
    }
}
