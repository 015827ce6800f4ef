/*
 * View model for one log pane, either standard or trace, fixed at construction. It wraps the
 * injected entries, log state and view manager as bindable properties and lazily built commands.
 * It talks to the other pane and its view through the messenger: selection sync by nearest
 * timestamp, before and after messages around each filter change, and search panel messages tagged
 * with the log type. The refresh button and the hint to click it follow IsRefreshRequested on the
 * entries and IsLoggingMsg on the log state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogViewVM : PropertyChangedBase
    {
        private readonly LogType _type;
        private readonly ILogState _logState;
        private readonly IUiEntries _uiEntries;
        private readonly ILogViewManager _logViewManager;
        private readonly Exporter _exporter;

        /// <summary>
        /// The type picks the collapse command, shows the refresh button only for trace, and places
        /// the standard pane on the left.
        /// </summary>
        public LogViewVM(LogType type,
                         ILogViewManager logViewManager,
                         IUiEntries uiEntries,
                         ILogState logState,
                         IFilterDialogueVM filterDialogueVM,
                         BufferErrorCounters bufferErrorCounters,
                         ISettingsManager<KingStarAnalysisConsoleSettings> settingsManager)
        {
            _uiEntries = uiEntries;
            _logViewManager = logViewManager;
            FilterDialogueVM = filterDialogueVM;
            IsLeftSided = type == LogType.Standard;

            _type = type;
            CollapsedCommand = type == LogType.Standard ? logViewManager.CollapseExpandStandard
                                                        : logViewManager.CollapseExpandTrace;
            IsRefreshButtonVisible = type == LogType.Trace;
            BufferErrorCounters = bufferErrorCounters;

            Messenger.Default.Register<SyncSelectionMessage>(this, msg =>
            {
                // Each view model both sends and receives this message; the sender skips its own.
                if (msg.Sender == (object)this)
                {
                    return;
                }

                if (_uiEntries.VisibleEntries.Any() == false)
                {
                    return;
                }

                long targetTicks = msg.UtcTime.Ticks;

                // Picks the visible entry with the smallest absolute tick difference; with entries
                // at ticks 100, 250 and 400 and a target of 260, it picks 250.
                SelectedLogEntry = _uiEntries.VisibleEntries.MinBy(d => Math.Abs(d.UtcTime.Ticks - targetTicks));

                ScrollIntoViewRequested?.Invoke(this, SelectedLogEntry);
            });

            SearchVM = new SearchVM(uiEntries, type.GetMessageTypes(true));
            SearchVM.ShowLogRequested += (s, e) =>
            {
                // Needs an exact time match among the visible entries; an entry that was filtered
                // out or cleared triggers a message box instead.
                LogEntry target = EntriesForUI.VisibleEntries.FirstOrDefault(d => d.UtcTime == e);
                if (target == null)
                {
                    KMessageBox.Show(Application.Current.MainWindow, LAN.SELECTED_ITEM_HAS_BEEN_REMOVED_FROM_THE_VIEW);
                    return;
                }
                SelectedLogEntry = target;
                ScrollIntoViewRequested?.Invoke(this, SelectedLogEntry);
            };

            _exporter = new Exporter(type, uiEntries, settingsManager);

            EntriesForUI = uiEntries;
            EntriesForUI.PropertyChanged += (s, e) =>
            {
                // When a refresh request is set or cleared, the button state is re-evaluated and
                // the hint is hidden.
                if (e.PropertyName == nameof(EntriesForUI.IsRefreshRequested))
                {
                    RaisePropertyChanged(nameof(IsRefreshMessagesButtonEnabled));

                    ShowClickRepeatButtonMessage = false;
                }
            };

            _logState = logState;
            _logState.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ILogState.IsLoggingMsg))
                {
                    RaisePropertyChanged(nameof(IsRefreshMessagesButtonEnabled));

                    // The hint shows when logging starts with no entries and hides when logging
                    // stops. Logging that starts with entries already present leaves it as it was.
                    if (_logState.IsLoggingMsg && uiEntries.Entries.Count == 0)
                    {
                        ShowClickRepeatButtonMessage = true;
                    }
                    else if (_logState.IsLoggingMsg == false)
                    {
                        ShowClickRepeatButtonMessage = false;
                    }
                }
            };

            logViewManager.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(ILogViewManager.IsStandardMessagesExpanded):
                    case nameof(ILogViewManager.IsTraceMessagesExpanded):
                        RaisePropertyChanged(nameof(IsCollapsedButtonEnabled));
                        break;

                    case nameof(ILogViewManager.IsBothView):
                        RaisePropertyChanged(nameof(IsCollapsedButtonVisible));
                        break;
                }
            };

            // The order matters: the view saves its auto-scroll state on BeforeFilterMessage,
            // before the filter reshapes the list, and restores it after AfterFilterMessage.
            FilterDialogueVM.FilterConditionChanged += (s, e) =>
            {
                Messenger.Default.Send(new BeforeFilterMessage());

                EntriesForUI.EntriesView.Filter = FilterDialogueVM.FilterCallback;

                Messenger.Default.Send(new AfterFilterMessage());
            };
        }
        public event EventHandler<LogEntry> ScrollIntoViewRequested;

        public IFilterDialogueVM FilterDialogueVM { get; }
        public RelayCommand CollapsedCommand { get; }
        public bool IsRefreshButtonVisible { get; }
        public IUiEntries EntriesForUI { get; }

        public LogEntry SelectedLogEntry
        {
            get => _selectedLogEntry;
            set
            {
                // An unchanged value raises no notifications.
                if (object.Equals(_selectedLogEntry, value))
                {
                    return;
                }

                _selectedLogEntry = value;
                // A change is raised for SyncSelectionCommand, but command CanExecute is not
                // re-queried here. Sync does nothing when no entry is selected.
                RaisePropertyChanged(nameof(SyncSelectionCommand));
                RaisePropertyChanged(nameof(SelectedLogEntry));
            }
        }
        LogEntry _selectedLogEntry;

        public BufferErrorCounters BufferErrorCounters { get; }
        /// <summary>
        /// The standard pane's button follows the trace pane's expanded state, and the trace pane's
        /// button follows the standard pane's.
        /// </summary>
        public bool IsCollapsedButtonEnabled => _type == LogType.Standard
                                                ? _logViewManager.IsTraceMessagesExpanded
                                                : _logViewManager.IsStandardMessagesExpanded;
        public bool IsCollapsedButtonVisible => _logViewManager.IsBothView;
        public bool IsLeftSided { get; }

        public RelayCommand ClearMessagesCommand
        {
            get
            {
                return _clearMessagesCommand ??
                      (_clearMessagesCommand = new RelayCommand(() =>
                      {
                          // Clears only after the user confirms with Yes.
                          if (KMessageBox.Show(Application.Current.MainWindow, LAN.CLEAR_ALL_MSGS, MessageBoxButton.YesNo, true, null) ==
                                                            MessageBoxResult.Yes)
                          {
                              ClearMessages();
                          }
                      }));
            }
        }
        RelayCommand _clearMessagesCommand;

        protected virtual void ClearMessages()
        {
            // Trace entries are marked unused, with the sentinel time and NeedToBeSaved false,
            // before the collection is cleared; then the error counters are reset.
            if (_type == LogType.Trace)
            {
                SetEntriesToUnused(EntriesForUI.Entries);
            }
            EntriesForUI.Entries.Clear();
            BufferErrorCounters.Clear();
        }
        void SetEntriesToUnused(IEnumerable<LogEntry> entries)
        {
            foreach (LogEntry d in entries)
            {
                d.UtcTime = LogEntry.EMPTY_TIME_INDICATE_THE_ENTRY_IS_NOT_USED;
                d.NeedToBeSaved = false;
            }
        }

        /// <summary>
        /// Enabled only while logging is on and no refresh is pending.
        /// </summary>
        public bool IsRefreshMessagesButtonEnabled => (EntriesForUI.IsRefreshRequested == false) && _logState.IsLoggingMsg;

        public RelayCommand RefreshMessagesCommand
        {
            get
            {
                return _refreshMessagesCommand ??
                       (_refreshMessagesCommand = new RelayCommand(() =>
                       {
                           // Setting this raises PropertyChanged on the entries, which the
                           // constructor handler turns into an update of the button state.
                           EntriesForUI.IsRefreshRequested = true;
                       }));
            }
        }
        RelayCommand _refreshMessagesCommand;

        public RelayCommand FilterCommand
        {
            get
            {
                return _filterCommand ??
                       (_filterCommand = new RelayCommand(() =>
                       {
                           // The dialogue is loaded from the model each time, but the window is
                           // created once and reused; Show opens it without blocking.
                           FilterDialogueVM.UpdateUiByModel();
                           if (_filterDialogue == null)
                           {
                               _filterDialogue = _type == LogType.Standard ? (Window)new StdFilterWindow()
                                                                            : new TraceFilterWindow();
                               _filterDialogue.Owner = Application.Current.MainWindow;
                               _filterDialogue.DataContext = FilterDialogueVM;
                           }
                           _filterDialogue.Show();
                       }));
            }
        }
        RelayCommand _filterCommand;
        Window _filterDialogue;

        public RelayCommand ExportCommand
        {
            get
            {
                return _exportCommand ??
                      (_exportCommand = new RelayCommand(() => _exporter.Export()));
            }
        }
        RelayCommand _exportCommand;

        public RelayCommand<IList> CopyCommand
        {
            get
            {
                return _copyCommand ??
                      (_copyCommand = new RelayCommand<IList>((arg) =>
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            // Each selected item must be a LogEntry; the entries are copied one
                            // per line as UI text.
                            foreach (LogEntry item in arg)
                            {
                                sb.AppendLine(item.UiMessage);
                            }

                            Clipboard.SetText(sb.ToString());
                        }));
            }
        }
        RelayCommand<IList> _copyCommand;

        public RelayCommand SyncSelectionCommand
        {
            get
            {
                return _syncSelectionCommand ??
                       (_syncSelectionCommand = new RelayCommand(() =>
                       {
                           // With nothing selected, no sync message is sent.
                           if (SelectedLogEntry == null)
                           {
                               return;
                           }
                           Messenger.Default.Send(new SyncSelectionMessage(this, SelectedLogEntry.UtcTime));
                       }));
            }
        }
        RelayCommand _syncSelectionCommand;

        /// <summary>
        /// Only the standard pane auto-scrolls; the view's scroll code checks this.
        /// </summary>
        public bool IsAutoScrollToBottomSupported => _type == LogType.Standard;

        public bool ShowClickRepeatButtonMessage
        {
            get => _showClickRepeatButtonMessage;
            private set
            {
                if (_showClickRepeatButtonMessage == value)
                {
                    return;
                }
                _showClickRepeatButtonMessage = value;
                RaisePropertyChanged();
            }
        }
        bool _showClickRepeatButtonMessage;

        #region Search Panel
        public SearchVM SearchVM { get; }

        public bool IsSearchPanelOpened
        {
            get => _isSearchPanelOpend;
            private set
            {
                if (_isSearchPanelOpend == value)
                {
                    return;
                }
                _isSearchPanelOpend = value;
                RaisePropertyChanged();
            }
        }
        private bool _isSearchPanelOpend;

        public RelayCommand OpenSearchCommand
        {
            get
            {
                return _openSearchCommand ??
                       (_openSearchCommand = new RelayCommand(() =>
                       {
                           // The message carries this pane's type, so only the matching LogView
                           // resizes its search row.
                           SearchVM.AddSearchResultHighlight();
                           IsSearchPanelOpened = true;
                           Messenger.Default.Send(new OpenSearchPanelMessage(_type));
                       }));
            }
        }
        RelayCommand _openSearchCommand;

        public RelayCommand CloseSearchCommand
        {
            get
            {
                return _closeSearchCommand ??
                       (_closeSearchCommand = new RelayCommand(() =>
                       {
                           // The highlight is cleared before the view collapses the row and saves
                           // its height.
                           SearchVM.ClearSearchResultHighlight();
                           IsSearchPanelOpened = false;
                           Messenger.Default.Send(new CloseSearchPanelMessage(_type));
                       }));
            }
        }
        private RelayCommand _closeSearchCommand;
        #endregion
    }

    /// <summary>
    /// Carries the sender so the pane that sent the message can ignore it, along with the time the
    /// other pane matches by nearest ticks.
    /// </summary>
    public class SyncSelectionMessage
    {
        public SyncSelectionMessage(object sender, DateTime utcTime)
        {
            Sender = sender;
            UtcTime = utcTime;
        }
        public object Sender { get; }
        public DateTime UtcTime { get; }
    }

    /// <summary>
    /// Empty marker messages sent around each filter change, so the view can save and restore its
    /// auto-scroll state.
    /// </summary>
    public class BeforeFilterMessage { }
    public class AfterFilterMessage { }

    public class OpenSearchPanelMessage
    {
        public OpenSearchPanelMessage(LogType logType)
        {
            LogType = logType;
        }
        public LogType LogType { get; }
    }
    public class CloseSearchPanelMessage
    {
        public CloseSearchPanelMessage(LogType logType)
        {
            LogType = logType;
        }
        public LogType LogType { get; }
    }
}
