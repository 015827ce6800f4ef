using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Navigation;
using RTX64MonitorUtility.ListView;
using RTX64MonitorUtility.Pages;

namespace RTX64MonitorUtility
{
    /// <summary>
    /// Hosts the events and triggers page, and holds the subsystems it talks to.
    /// </summary>
    public partial class MainWindow : Window
    {
        internal static MainWindow currentWindow;

        static RennoLix.RTX64.Control.Subsystem _controlSubSystem;
        static RennoLix.RTX64.Monitor.Subsystem _monitorSubsystem;

        public static RennoLix.RTX64.Control.Subsystem ControlSubsystem
        {
            get { return _controlSubSystem ?? (_controlSubSystem = new RennoLix.RTX64.Control.Subsystem()); }
        }

        public static RennoLix.RTX64.Monitor.Subsystem MonitorSubsystem
        {
            get { return _monitorSubsystem ?? (_monitorSubsystem = new RennoLix.RTX64.Monitor.Subsystem()); }
        }

        /// <summary>
        /// The page in the frame; it sets itself when built.
        /// </summary>
        public static EventsAndTriggers CurrentPage { get; set; }

        /// <summary>
        /// The trigger lists of the page the frame leaves (e.g. on Refresh, F5), carried into the next one.
        /// </summary>
        public static ObservableCollection<TriggerItem> StartTriggers { get; set; }
        public static ObservableCollection<TriggerItem> StopTriggers { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            currentWindow = this;
        }

        private void PageFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (CurrentPage != null)
            {
                StartTriggers = CurrentPage.StartMonitorEventTriggers;
                StopTriggers = CurrentPage.StopMonitorEventTriggers;
            }
        }
    }
}
