/*
 * Shows one log pane and keeps three behaviours in the code-behind: auto-scrolling to the newest
 * entry, hiding title-bar parts as the bar narrows, and sizing the search panel. For auto-scroll,
 * collection adds set a flag, and a background loop polls that flag and scrolls on the dispatcher
 * while auto-scroll is on. User scrolls switch auto-scroll on or off, and the view model's filter
 * messages save and restore that state. The search panel row opens and closes on messenger
 * messages that carry the log type, so each view only reacts to its own pane.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using static RennoLix.KINGSTAR.AppCore.TextblockExtensions;
using System.Windows.Media;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public partial class LogView : UserControl
    {
        /// <summary>
        /// The handlers below use the view model, so in the designer the control stops right after
        /// loading its XAML and wires none of them.
        /// </summary>
        public LogView()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            Loaded += (s, e) =>
            {
                // The title width is measured once, on load, for EnoughSizeForTitle; until then
                // _titleSize is 0.
                TextBlock tb = IsStandardView ? tbStdTitle : tbTraceTitle;
                _titleSize = tb.GetExpectedSizeForText(tb.Text).Width;
            };

            // This subscribes on each DataContext change, so the list scrolls to whatever entry
            // the view model asks for, e.g. after a selection sync or a search hit.
            DataContextChanged += (s, e) => VM.ScrollIntoViewRequested += (_, entry) => listMessage.ScrollIntoView(entry);

            // Only the trace view updates the flag, and since it is static, every LogView reads
            // the same value.
            GotFocus += (s, e) => { if (LogTypeOfTheView == LogType.Trace) IsTraceLogViewFocused = true; };
            LostFocus += (s, e) => { if (LogTypeOfTheView == LogType.Trace) IsTraceLogViewFocused = false; };

            RegisterEventsForAutoScrolling();

            RegisterSearchPanelShowHideMessages();
        }
        private LogViewVM VM => DataContext as LogViewVM;

        public LogType LogTypeOfTheView { get; set; }
        public static bool IsTraceLogViewFocused { get; private set; }


        #region Auto Scrolling

        /// <summary>
        /// _isScrollNeeded is set by collection adds and cleared after a scroll; _justScrolled
        /// picks the loop delay; _continueAutoScrollloop ends the loop when the application closes.
        /// </summary>
        bool _isAutoScrollEnabled = true; // default enabled
        ScrollViewer _scrollViewer;
        bool _isScrollNeeded;
        bool _justScrolled;

        /// <summary>
        /// Holds the auto-scroll state from before a filter is applied, so it can be restored
        /// afterwards.
        /// </summary>
        bool _autoScrollEnableStatusBackup;
        bool _continueAutoScrollloop = true;

        /// <summary>
        /// Scroll changes within one second after a collection reset do not turn auto-scroll off.
        /// </summary>
        DateTime _collectionResetTime;
        static readonly TimeSpan PREVENT_DISABLE_AUTO_SCROLL_PERIOD_AFTER_RESET
                                = TimeSpan.FromSeconds(1);

        public static readonly DependencyProperty BufferFullErrorCounterProperty =
            DependencyProperty.Register("BufferFullErrorCounter", typeof(BufferFullErrorCounter),
                                        typeof(LogView), new PropertyMetadata(null));

        public BufferFullErrorCounter BufferFullErrorCounter
        {
            get => (BufferFullErrorCounter)GetValue(BufferFullErrorCounterProperty);
            set => SetValue(BufferFullErrorCounterProperty, value);
        }

        public static readonly DependencyProperty IsStandardViewProperty =
            DependencyProperty.Register("IsStandardView", typeof(bool), typeof(LogView), 
                                        new PropertyMetadata(false));

        public bool IsStandardView
        {
            get => (bool)GetValue(IsStandardViewProperty);
            set => SetValue(IsStandardViewProperty, value);
        }

        public static readonly DependencyProperty KsErrorCountProperty =
            DependencyProperty.Register("KsErrorCount", typeof(int), typeof(LogView), new PropertyMetadata(0));

        public int KsErrorCount
        {
            get => (int)GetValue(KsErrorCountProperty);
            set => SetValue(KsErrorCountProperty, value);
        }
        public static readonly DependencyProperty UserErrorCountProperty =
            DependencyProperty.Register("UserErrorCount", typeof(int), typeof(LogView), new PropertyMetadata(0));

        public int UserErrorCount
        {
            get => (int)GetValue(UserErrorCountProperty);
            set => SetValue(UserErrorCountProperty, value);
        }

        public static readonly DependencyProperty ErrorCounterTooltipVMProperty =
            DependencyProperty.Register("ErrorCounterTooltipVM", typeof(ErrorCounterTooltipVM), typeof(LogView), 
                                        new PropertyMetadata(null));
        public ErrorCounterTooltipVM ErrorCounterTooltipVM
        {
            get => (ErrorCounterTooltipVM)GetValue(ErrorCounterTooltipVMProperty);
            set => SetValue(ErrorCounterTooltipVMProperty, value);
        }

        public static readonly DependencyProperty MiddleMessageProperty =
           DependencyProperty.Register("MiddleMessage", typeof(string), typeof(LogView), new PropertyMetadata(null));

        public string MiddleMessage
        {
            get => (string)GetValue(MiddleMessageProperty);
            set => SetValue(MiddleMessageProperty, value);
        }

        private void RegisterEventsForAutoScrolling()
        {
            // DataContextChanged can come before Loaded; until Loaded finds the scroll viewer, the
            // collection handler returns early.
            Loaded += (s, e) => StartMonitoringScrollChanges();

            DataContextChanged += (s, e) => SetupAndRunAutoScroll();
        }

        private void StartMonitoringScrollChanges()
        {
            // The scroll viewer is only taken for a visible pane that supports auto-scroll;
            // otherwise it is null, and every scroll step below does nothing.
            if (IsVisible && VM.IsAutoScrollToBottomSupported)
            {
                // The ListBox template is expected to have a Border root with a ScrollViewer as
                // its first child; the casts throw for any other shape.
                var d = (Border)VisualTreeHelper.GetChild(listMessage, 0);
                _scrollViewer = (ScrollViewer)VisualTreeHelper.GetChild(d, 0);

                // Remove first to prevent being added twice
                _scrollViewer.ScrollChanged -= UpdateIsAutoScrollEnabled;
                _scrollViewer.ScrollChanged += UpdateIsAutoScrollEnabled;
            }
            else
            {
                _scrollViewer = null;
            }
        }

        private void SetupAndRunAutoScroll()
        {
            if (VM.IsAutoScrollToBottomSupported == false)
            {
                return;
            }

            // Filtering is bracketed by these messages so the auto-scroll state survives the
            // scroll jumps that a filter causes.
            Messenger.Default.Register<BeforeFilterMessage>(this, _ => BackupAutoScrollStatus());
            Messenger.Default.Register<AfterFilterMessage>(this, _ => RestoreAutoScrollStatusAsync());
            Messenger.Default.Register<ApplicationClosingMessage>(this,
                                                                  msg => _continueAutoScrollloop = false);
            VM.EntriesForUI.Entries.CollectionChanged += (s, e) =>
            {
                if (_scrollViewer == null)
                {
                    return;
                }

                // Only adds request a scroll; removals and moves leave the view where it is.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    _isScrollNeeded = true;
                }

                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    _collectionResetTime = DateTime.Now;
                }
            };

            // Fire-and-forget polling loop: it checks every 180 ms, or every 360 ms right after a
            // scroll, and runs until ApplicationClosingMessage clears the flag.
            _ = Task.Run(async () =>
            {
                while (_continueAutoScrollloop)
                {
                    await ScrollToBottomIfNeeded();
                    await Task.Delay(_justScrolled ? 360 : 180);
                }
            });
        }

        /// <summary>
        /// A scroll that moved the view without new content is the user's: at the bottom it turns
        /// auto-scroll on, elsewhere off, except just after a reset, whose scroll changes are not
        /// the user's.
        /// </summary>
        private void UpdateIsAutoScrollEnabled(object sender, ScrollChangedEventArgs e)
        {
            // A change in extent height means content was added or removed, not that the user
            // scrolled, so the enable state is left alone.
            if (e.ExtentHeightChange != 0)
            {
                return;
            }

            // One pixel of tolerance: with ScrollableHeight 500, an offset of 499.5 still counts
            // as the bottom.
            if (_scrollViewer.VerticalOffset >= _scrollViewer.ScrollableHeight - 1)
            {
                _isAutoScrollEnabled = true;
            }
            else if (DateTime.Now - _collectionResetTime > PREVENT_DISABLE_AUTO_SCROLL_PERIOD_AFTER_RESET)
            {
                _isAutoScrollEnabled = false;
            }
        }

        private void BackupAutoScrollStatus()
        {
            if (VM.IsAutoScrollToBottomSupported == false)
            {
                return;
            }

            // Called before the filter changes the view, so this captures the state before any
            // filter-caused scroll can turn it off.
            _autoScrollEnableStatusBackup = _isAutoScrollEnabled;
        }

        private void RestoreAutoScrollStatusAsync()
        {
            if (VM.IsAutoScrollToBottomSupported == false)
            {
                return;
            }

            // This only switches auto-scroll back on; if it was off before filtering, the state
            // left by the filter stays.
            _ = Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                // GUI may not update to the latest state at this moment, have to delay
                await Task.Delay(50);

                if (_autoScrollEnableStatusBackup)
                {
                    _scrollViewer?.ScrollToBottom();
                    _isAutoScrollEnabled = true;
                }
            });
        }

        /// <summary>
        /// Runs on the thread pool; the flags are read there, but the scroll itself is marshalled
        /// to the UI thread.
        /// </summary>
        private async Task ScrollToBottomIfNeeded()
        {
            if (_isScrollNeeded && _isAutoScrollEnabled)
            {
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        _scrollViewer?.ScrollToBottom();
                        // If ScrollToBottom throws, _isScrollNeeded stays true, so the next loop
                        // pass tries again.
                        _isScrollNeeded = false;
                    }
                    catch (Exception)
                    {
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    }
                });
                // Set even when the scroll failed, which makes the next wait 360 ms.
                _justScrolled = true;
            }
            else
            {
                _justScrolled = false;
            }
        }

        #endregion


        #region Change title on size changed
        /// <summary>
        /// Compares column width with the counters' desired width, using one pixel of tolerance.
        /// Example with the counters at 250: a column of 200 hides the counters (standard view) and
        /// collapses the title; 250.5 only hides the counters; 260 shows them again, but only if
        /// the title is visible. A difference of exactly 1 matches none of the branches, so nothing
        /// changes. Hidden keeps the counters' layout space, while Collapsed gives the title's
        /// space back.
        /// </summary>
        private void TitleBarGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (NoRoomForMiddle())
            {
                if (IsStandardView)
                {
                    middlePanel.Visibility = Visibility.Hidden;
                }
                titlePanel.Visibility = Visibility.Collapsed;
            }
            else if (NotEnoughSizeForMiddle())
            {
                if (IsStandardView)
                {
                    middlePanel.Visibility = Visibility.Hidden;
                }
            }
            else if (EnoughSizeForMiddle() && IsStandardView && titlePanel.Visibility == Visibility.Visible)
            {
                middlePanel.Visibility = Visibility.Visible;
            }

            // Checked after the counters' visibility was updated, so the title is measured against
            // the space that is really left.
            if (EnoughSizeForTitle())
            {
                titlePanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The column is narrower than the counters by more than 1 pixel.
        /// </summary>
        private bool NoRoomForMiddle()
        {
            // Example: desired 250, column 200 gives 50 > 1, so true.
            return middlePanel.DesiredSize.Width - columnError.ActualWidth > 1;
        }

        /// <summary>
        /// True when the column and the counters are within one pixel of each other.
        /// </summary>
        private bool NotEnoughSizeForMiddle()
        {
            if (Math.Abs(columnError.ActualWidth - middlePanel.DesiredSize.Width) < 1)
            {
                return true;
            }
            return false;
        }

        private bool EnoughSizeForMiddle()
        {
            return columnError.ActualWidth - middlePanel.DesiredSize.Width > 1;
        }

        /// <summary>
        /// With the counters visible, the title must fit in what remains, e.g. column 300, counters
        /// 150, title 120 gives 150 &gt; 120, so true.
        /// </summary>
        bool EnoughSizeForTitle()
        {
            if (middlePanel.Visibility == Visibility.Visible)
            {
                return columnError.ActualWidth - middlePanel.DesiredSize.Width > _titleSize;
            }
            return columnError.ActualWidth > _titleSize;
        }

        double _titleSize;
        #endregion


        #region Search Panel
        private void RegisterSearchPanelShowHideMessages()
        {
            // Messages are broadcast to every LogView, and each one ignores the other log type.
            Messenger.Default.Register<OpenSearchPanelMessage>(this, d =>
            {
                if (d.LogType != LogTypeOfTheView)
                {
                    return;
                }
                tbSearchText.Focus();
                // Reopens at the height it had when closed, but never below 55; closed at 30, it
                // reopens at 55. On the first open it uses 300.
                SearchResultRow.Height = new GridLength(Math.Max(SEARCH_PANEL_MIN_HEIGHT, _searchPanelHeightBeforeClose));
            });

            Messenger.Default.Register<CloseSearchPanelMessage>(this, d =>
            {
                if (d.LogType != LogTypeOfTheView)
                {
                    return;
                }
                // The height is saved before the row collapses to 0, so the next open can restore
                // it.
                _searchPanelHeightBeforeClose = SearchResultRow.Height.Value;
                SearchResultRow.Height = new GridLength(0);
            });
        }

        private const double SEARCH_PANEL_DEFAULT_HEIGHT = 300;
        private const double SEARCH_PANEL_MIN_HEIGHT = 55;
        double _searchPanelHeightBeforeClose = SEARCH_PANEL_DEFAULT_HEIGHT;

        private void SearchBarPanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                VM.SearchVM.ExecuteSearch();
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            VM.SearchVM.ExecuteSearch();
        }

        /// <summary>
        /// The result's UtcTime goes back to the view model, which selects the matching visible
        /// entry and asks this view to scroll to it.
        /// </summary>
        private void HighlightingTextBlock_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SearchResult result = (SearchResult)((FrameworkElement)sender).DataContext;
            VM.SearchVM.RaiseShowLogRequested(result.UtcTime);
        }
        #endregion
    }
}
