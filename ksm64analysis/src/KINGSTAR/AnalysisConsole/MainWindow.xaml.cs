using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using KsLanguage;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// The console's window: the toolbar over the standard and trace panes of MainWindowVM.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            DataContext = Locator.MainWindowVM;
            InitializeComponent();
            Title = GetTitle();

            // Ctrl+F opens the search panel of the pane that has the focus.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    VM.OpenSearchPanel(LogView.IsTraceLogViewFocused ? LogType.Trace : LogType.Standard);
                    e.Handled = true;
                }
            };

            // Logging is stopped in the runtime before the window goes, and the background loops
            // are told to end.
            Closing += (s, e) =>
            {
                VM.StopLog();
                Messenger.Default.Send(new ApplicationClosingMessage());
            };
        }

        private MainWindowVM VM => (MainWindowVM)DataContext;

        /// <summary>
        /// Instance 0 keeps the plain title; instance 2 gives "2 &lt;title&gt; (&lt;master instance&gt; 2)".
        /// </summary>
        public static string GetTitle()
        {
            var title = LAN.ANALYSIS_CONSOLE;
            if (AppConfig.KingStarInstance != 0)
            {
                title = $"{AppConfig.KingStarInstance} {title} ({LAN.MASTER_INSTANCE} {AppConfig.KingStarInstance})";
            }
            return title;
        }
    }
}
