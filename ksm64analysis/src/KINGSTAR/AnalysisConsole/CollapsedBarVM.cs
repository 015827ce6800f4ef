/*
 * View model for the bar shown in place of a collapsed log pane. The log type given at
 * construction fixes its title, which side it sits on and which of the log view manager's
 * collapse/expand commands it exposes, so activating the bar toggles that pane.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Diagnostics.CodeAnalysis;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class CollapsedBarVM : PropertyChangedBase
    {
        public CollapsedBarVM(LogType type, ILogViewManager doubleViewVM)
        {
            // Only the Standard bar is left-sided; the trace bar, and any other type, sits on the
            // right.
            this.IsLeftSided = type == LogType.Standard;
            this.Type = type;
            this.LogViewManager = doubleViewVM;
            this.Title = type == LogType.Standard ? LAN.STANDARD_MESSAGES : LAN.TRACE_MESSAGES;
            // Reuses the manager's command for this log type rather than creating one, so the bar
            // and any other binding toggle the same expanded flag; every type except Standard gets
            // the trace command.
            this.ExpandCommand = type == LogType.Standard ? doubleViewVM.CollapseExpandStandard : doubleViewVM.CollapseExpandTrace;
        }

        private LogType Type { get; }

        public ILogViewManager LogViewManager { get; }

        public string Title { get; }

        public GalaSoft.MvvmLight.Command.RelayCommand ExpandCommand { get; }

        public bool IsStandard => this.Type == LogType.Standard;

        public bool IsTrace => this.Type == LogType.Trace;

        public bool IsLeftSided { get; }
    }
}
