/*
 * Root view model of the main window, built by the container with its services injected. It
 * creates one view model for the standard log and one for the trace log, each wired to its own log
 * controller and filter, plus a collapsed-bar model for each pane, and all of them share one log
 * view manager. It also offers stopping both logs, opening a search panel by log type and a
 * command that opens a debug dialog.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using RennoLix.KINGSTAR.AppCore;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class MainWindowVM : PropertyChangedBase
    {
        public MainWindowVM(
            ILogViewManager logViewManager,
            StandardUiEntries stdUiMessages,
            TraceUiEntries traceUiMessages,
            ILogControllerContainer logControllerContainer,
            IFilterContainer filterContainer,
            StdErrorCounter standardErrorCounter,
            BufferErrorCounters bufferErrorCounters,
            ISettingsManager<KingStarAnalysisConsoleSettings> settingsManager)
        {
            this.LogViewManager = logViewManager;

            this._filterContainer = filterContainer;
            // LogStoppingInfo is taken from the trace log controller only.
            this.LogStoppingInfo = logControllerContainer.TraceLogController;

            // Both log views share the same buffer error counters and settings manager; only the
            // standard view also gets the standard error counter.
            this.StdViewVM = new StdViewVM(standardErrorCounter, stdUiMessages, LogType.Standard, this.LogViewManager, stdUiMessages, logControllerContainer.StandardLogController, this._filterContainer.StandardFilterVM, bufferErrorCounters, settingsManager);
            this.TraceViewVM = new TraceViewVM(LogType.Trace, this.LogViewManager, traceUiMessages, logControllerContainer.TraceLogController, this._filterContainer.TraceFilterVM, bufferErrorCounters, settingsManager);

            // The bars and the views use the same log view manager, so collapsing a pane through a
            // bar changes what both of them show.
            this.StandardCollapsedVM = new CollapsedBarVM(LogType.Standard, this.LogViewManager);
            this.TraceCollapsedVM = new CollapsedBarVM(LogType.Trace, this.LogViewManager);

            this._logControllerContainer = logControllerContainer;
        }

        public ILogViewManager LogViewManager { get; }

        public StdViewVM StdViewVM { get; }

        public TraceViewVM TraceViewVM { get; }

        public CollapsedBarVM StandardCollapsedVM { get; }

        public CollapsedBarVM TraceCollapsedVM { get; }

        public ILogStoppingInfo LogStoppingInfo { get; }

        private readonly ILogControllerContainer _logControllerContainer;
        private readonly IFilterContainer _filterContainer;

        /// <summary>
        /// Stops the standard log first, then the trace log.
        /// </summary>
        public void StopLog()
        {
            this.StopLog(this._logControllerContainer.StandardLogController);
            this.StopLog(this._logControllerContainer.TraceLogController);
        }

        private void StopLog(ILogController logController)
        {
            // Saving is switched off before logging for each controller.
            logController.IsSavingMsg = false;
            logController.IsLoggingMsg = false;
        }

        /// <summary>
        /// Any log type other than Trace opens the standard view's search panel.
        /// </summary>
        public void OpenSearchPanel(LogType logType)
        {
            if (logType == LogType.Trace)
            {
                this.TraceViewVM.OpenSearchCommand.Execute(null);
            }
            else
            {
                this.StdViewVM.OpenSearchCommand.Execute(null);
            }
        }

        private RelayCommand _debugCommand;

        /// <summary>
        /// Created on first use and cached; each execution opens a new, separate debug dialog
        /// through Show.
        /// </summary>
        public RelayCommand DebugCommand => this._debugCommand ?? (this._debugCommand = new RelayCommand(() =>
            {
                DebugParsingErrorDialog d = new DebugParsingErrorDialog();
                d.Show();
            }));
    }
}
