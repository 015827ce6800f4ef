/*
 * Tracks buffer-full events and error timestamps in observable collections for UI binding.
 * BufferErrorCounters pairs one counter for the status and user memories with one for the trace
 * memory. Each BufferFullErrorCounter recomputes its bar visibility and tooltip whenever its
 * collection changes, and StdErrorCounter keeps a combined user error count in step. Each object's
 * AccessLock guards its collections; Clear and the tooltip take it.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class BufferErrorCounters : PropertyChangedBase
    {
        /// <summary>
        /// Takes each counter's own lock in turn and never holds both at once.
        /// </summary>
        public void Clear()
        {
            lock (StandardBufferFullErrorCounter.AccessLock)
            {
                StandardBufferFullErrorCounter.BufferFullErrors.Clear();
            }

            lock (TraceBufferFullErrorCounter.AccessLock)
            {
                TraceBufferFullErrorCounter.BufferFullErrors.Clear();
            }
        }

        public BufferFullErrorCounter StandardBufferFullErrorCounter { get; }
            = new BufferFullErrorCounter(LogMemoryType.Status, LogMemoryType.User);

        public BufferFullErrorCounter TraceBufferFullErrorCounter { get; }
            = new BufferFullErrorCounter(LogMemoryType.Trace);
    }

    /// <summary>
    /// メッセージボックスで出すほどではないが、ユーザーに知らせたい部分("BUFFER FULL" の表示）の管理
    /// </summary>
    public class BufferFullErrorCounter : PropertyChangedBase
    {
        public object AccessLock { get; } = new object();
        public ObservableCollection<BufferFullInfo> BufferFullErrors { get; }
            = new ObservableCollection<BufferFullInfo>();

        /// <summary>
        /// The order of logMemoryTypes sets the order of the lines in the tooltip.
        /// </summary>
        public BufferFullErrorCounter(params LogMemoryType[] logMemoryTypes)
        {
            _logMemoryTypes = logMemoryTypes;

            // Any add, remove or clear recomputes visibility, so the bar reappears on the next
            // change even after it was closed.
            BufferFullErrors.CollectionChanged += (s, e) =>
            {
                IsErrorBarVisible = BufferFullErrors.Count > 0;
                RaisePropertyChanged(nameof(BufferFullErrorTooltip));
            };
        }
        private readonly LogMemoryType[] _logMemoryTypes;

        private bool _isErrorBarVisible = false;
        public bool IsErrorBarVisible
        {
            get => _isErrorBarVisible;
            private set
            {
                // Skips the notification when the value is unchanged.
                if (_isErrorBarVisible == value) return;

                _isErrorBarVisible = value;
                RaisePropertyChanged(nameof(IsErrorBarVisible));
            }
        }

        private RelayCommand _closeErrorBarCommand;
        /// <summary>
        /// Created lazily, once. Closing only hides the bar and leaves BufferFullErrors as they
        /// are.
        /// </summary>
        public RelayCommand CloseErrorBarCommand
            => _closeErrorBarCommand ?? (_closeErrorBarCommand = new RelayCommand(
                    () => IsErrorBarVisible = false));

        /// <summary>
        /// メッセージボックスで出すほどではないが、ユーザーに知らせたい部分("BUFFER FULL" の表示）のマウス オーバー時のテキスト
        /// </summary>
        public string BufferFullErrorTooltip
        {
            // For each type it shows only the most recent entry of that type, one per line. It
            // returns an empty string when no type matches.
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (var type in _logMemoryTypes)
                {
                    BufferFullInfo info;
                    // The lock covers only the search, so entries may change between one type and
                    // the next.
                    lock (AccessLock)
                    {
                        info = BufferFullErrors.LastOrDefault(d => d.LogMemory == type);
                    }

                    if (info != null)
                    {
                        if (sb.Length > 0)
                            sb.Append(Environment.NewLine);
                        sb.Append(info.ToString());
                    }
                }

                return sb.ToString();
            }
        }
    }

    public class BufferFullInfo
    {
        /// <summary>
        /// Six fractional digits, so times are shown to the microsecond.
        /// </summary>
        private const string TIME_FORMAT = @"yyyy-MM-dd HH:mm:ss.ffffff";

        public BufferFullInfo(DateTime localTime, LogMemoryType logMemory)
        {
            this.LocalTime = localTime;
            this.LogMemory = logMemory;
        }

        public DateTime LocalTime { get; }
        public LogMemoryType LogMemory { get; }

        /// <summary>
        /// Picks a localized template by memory type. Any type other than the three handled throws
        /// NotSupportedException.
        /// </summary>
        public override string ToString()
        {
            switch (this.LogMemory)
            {
                case LogMemoryType.Status:
                    return string.Format(KsLanguage.LAN.KINGSTAR_MESSAGE_BUFFER_FULL, LocalTime.ToString(TIME_FORMAT));

                case LogMemoryType.User:
                    return string.Format(KsLanguage.LAN.USER_MESSAGE_BUFFER_FULL, LocalTime.ToString(TIME_FORMAT));

                case LogMemoryType.Trace:
                    return string.Format(KsLanguage.LAN.TRACE_MESSAGE_BUFFER_FULL, LocalTime.ToString(TIME_FORMAT));

                default:
                    throw new NotSupportedException();
            }
        }
    }

    public class StdErrorCounter : PropertyChangedBase
    {
        public object AccessLock { get; } = new object();
        /// <summary>
        /// KsErrors raises no count notification; only the two user collections raise
        /// UserAllErrorsCount changes.
        /// </summary>
        public ObservableCollection<DateTime> KsErrors { get; } = new ObservableCollection<DateTime>();
        public ObservableCollection<DateTime> UserFatalErrors { get; } = new ObservableCollection<DateTime>();
        public ObservableCollection<DateTime> UserNormalErrors { get; } = new ObservableCollection<DateTime>();

        public StdErrorCounter()
        {
            this.UserFatalErrors.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(UserAllErrorsCount));
            this.UserNormalErrors.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(UserAllErrorsCount));
        }

        public int UserAllErrorsCount => UserFatalErrors.Count + UserNormalErrors.Count;

        public void Clear()
        {
            // Clearing under the lock fires the collection change handlers while the lock is held.
            lock (AccessLock)
            {
                KsErrors.Clear();
                UserFatalErrors.Clear();
                UserNormalErrors.Clear();
            }
        }
    }
}
