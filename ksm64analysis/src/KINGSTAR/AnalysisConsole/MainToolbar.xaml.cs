/*
 * Code-behind for the main toolbar, bound to the shared MainToolbarVM from the locator except in
 * the designer. It colours the toolbar's overflow parts, opens the log selection, settings and
 * about windows, and launches the diagnostic tool and help page. Clicks on the start-logging
 * buttons are checked in the preview phase. If logging is off and the log selection is empty, a
 * message is shown and the event is marked handled, so logging does not start. Starting a trace
 * log while only the standard view is shown switches to both views, but only once per toolbar.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    using RennoLix.KINGSTAR.AppCore;
    using KsLanguage;
    using log4net;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class MainToolbar : UserControl
    {
        /// <summary>
        /// Result of the pre-start checks: True cancels the start, False lets the click through.
        /// </summary>
        enum CancelAction
        {
            True,
            False
        }

        private LogSelectWindow _logSelectionDialogue;
        /// <summary>
        /// Set after the first automatic switch to both views, so later trace starts leave the
        /// user's layout choice alone.
        /// </summary>
        private bool _hasBeenForcedSwitched = false;
        private Process _diagnosticToolProcess;

        public MainToolbar()
        {
            InitializeComponent();
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.MainToolbarVM;
            }
        }

        private MainToolbarVM VM
        {
            get { return DataContext as MainToolbarVM; }
        }

        private void list_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            cbxView.IsChecked = false;
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;

            // Each overflow part is looked up by its template name. A part the template lacks
            // fails the pattern match and keeps its own background.
            if (toolBar.Template.FindName("OverflowGrid", toolBar) is Grid overflowGrid)
            {
                overflowGrid.Background = (SolidColorBrush)FindResource("ToolbarPopupBackground");
            }

            if (toolBar.Template.FindName("OverflowButton", toolBar) is ToggleButton overflowButton)
            {
                overflowButton.Background = (SolidColorBrush)FindResource("ToolbarPopupBackground");
            }

            if (toolBar.Template.FindName("PART_ToolBarOverflowPanel", toolBar) is ToolBarOverflowPanel overflowPanel)
            {
                overflowPanel.Background = (SolidColorBrush)FindResource("ToolbarPopupBackground");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            VM.ChangeFormat();
        }

        private void btnLogSelection_Click(object sender, RoutedEventArgs e)
        {
            // The log selection window is created on the first click and then reused; later clicks
            // only show it again.
            if (_logSelectionDialogue == null)
            {
                _logSelectionDialogue = new LogSelectWindow()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = Locator.LogSelectWindowVM
                };
            }

            //RECREATE
            Locator.LogSelectWindowVM.RecreateInnerVMs();
            // Show is modeless, so the main window stays usable while log selection is open.
            _logSelectionDialogue.Show();
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // A new settings window is built on every click, and the shared view model is
            // initialized before each one is shown.
            Locator.SettingsDialogueVM.Initialize();
            new SettingsDialogue()
            {
                Owner = Application.Current.MainWindow,
                DataContext = Locator.SettingsDialogueVM
            }.Show();
        }

        private void StartStandardLog_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The checks run only when logging is off. A click while logging is running goes
            // through unchanged.
            if (!VM.StandardLog.IsLoggingMsg)
            {
                if (OnStartingStandardLog() != CancelAction.False)
                {
                    // Handling the preview event keeps the click from reaching the button, so
                    // logging is not started.
                    e.Handled = true;
                }
            }
        }

        private void StartTraceLog_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!VM.TraceLog.IsLoggingMsg)
            {
                if (OnStartingTraceLog() != CancelAction.False)
                {
                    e.Handled = true;
                }
            }
        }

        private CancelAction OnStartingStandardLog()
        {
            // The start is cancelled only when both the status message-type map and the user
            // severity map are 0. For example, status map 0 with severity map 4 still starts.
            if (Locator.LogSelectionContainer.StatusLogSelection.MessageTypeMap == 0u &&
                Locator.LogSelectionContainer.UserLogSelection.SeverityMap == 0u)
            {
                KMessageBox.Show(Application.Current.MainWindow, LAN.NO_MESSAGE_FOR_STD_SELECTED);
                return CancelAction.True;
            }

            return CancelAction.False;
        }

        private CancelAction OnStartingTraceLog()
        {
            // Trace logging needs both message types and sources. Message types are checked first,
            // and each missing one has its own message.
            if (Locator.LogSelectionContainer.TraceLogSelection.MessageTypeMap == 0u)
            {
                KMessageBox.Show(Application.Current.MainWindow, LAN.NO_MESSAGE_TYPES_FOR_TRACE_LOG_ARE_SELECTED_PLEASE_SELECT_THEM_IN_THE_LOG_SELECTION);
                return CancelAction.True;
            }

            if (Locator.LogSelectionContainer.TraceLogSelection.SourceMap == 0u)
            {
                KMessageBox.Show(Application.Current.MainWindow, LAN.NO_MESSAGE_SOURCE_FOR_TRACE_SELECTED);
                return CancelAction.True;
            }

            // This is reached only after both checks pass, so the layout is switched only when the
            // trace start goes ahead.
            if (!_hasBeenForcedSwitched && VM.LogViewManager.SelectedViewLayoutModeValue == ViewLayoutMode.StandardOnly)
            {
                VM.LogViewManager.SwitchToBothView();
                _hasBeenForcedSwitched = true;
            }

            return CancelAction.False;
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            new About()
            {
                DataContext = new AboutVM(),
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void DiagnosticButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled while the process is started and re-enabled afterwards,
            // whether Start succeeds or throws.
            this.DiagnosticButton.IsEnabled = false;
            try
            {
                var bin = Path.Combine(EnvironmentVariablesGetter.GetKINGSTARDir(), "bin");
                // The tool is expected under the KINGSTAR directory at
                // bin\DiagnosticTool\KSDiagnosticTool.exe. It receives the current instance, e.g.
                // "-instance 2".
                string file = Path.Combine(bin, "DiagnosticTool", "KSDiagnosticTool.exe");
                _diagnosticToolProcess = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = file,
                        Arguments = string.Format("{0} {1}", "-instance", AppConfig.KingStarInstance)
                    }
                };
                _diagnosticToolProcess.Start();
            }
            catch (Exception ex)
            {
                // A failed launch shows the full exception text, including the stack trace, to the
                // user.
                MessageBox.Show(ex.ToString());
                this.DiagnosticButton.IsEnabled = true;
            }

            this.DiagnosticButton.IsEnabled = true;
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HtmlViewer.OpenHtmlPage(DocumentLinks.Tools_AnalysisConsole, DocumentLinks.OFFLINE_HELP_ROOT_HTML, Locator.KMessageBoxService);
            }
            catch (Exception ex)
            {
                // Help page failures are only logged; the user sees no message.
                _logger.Error(ex.ToString());
            }

        }
    }
}
