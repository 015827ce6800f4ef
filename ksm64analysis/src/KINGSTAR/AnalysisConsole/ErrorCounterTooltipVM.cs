/*
 * Turns the shared error counter into tooltip figures for four groups: KsErrors, user fatal, user
 * normal and all user errors. For each group it shows a total and how many of those errors come
 * before the first entry in the UI entry list, which it labels as removed. Update, called from the
 * tooltip's Loaded handler, does all the counting under the counter's lock and pushes the results
 * through change-notifying setters. The private removed counts are not exposed; each one's setter
 * also refreshes a public flag and a formatted message computed from it.
 */
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class ErrorCounterTooltipVM: PropertyChangedBase
    {
        private readonly StdErrorCounter _errorCounter;
        private readonly StandardUiEntries _uiEntries;
        /// <summary>
        /// Composite format with a single slot; a removed count of 3 gives "(3 are removed from
        /// UI)".
        /// </summary>
        private const string RemovedMessage = "({0} are removed from UI)";

        public ErrorCounterTooltipVM(StdErrorCounter standardErrorCounter, StandardUiEntries standardUiEntries)
        {
            _errorCounter = standardErrorCounter;
            _uiEntries = standardUiEntries;
        }

        private int ksErrorCount;
        /// <summary>
        /// Each group follows the same pattern: a public total with a private setter that notifies
        /// only on change, and a private removed count whose setter also notifies the flag and
        /// message computed from it.
        /// </summary>
        public int KsErrorCount
        {
            get => ksErrorCount;
            private set
            {
                if (ksErrorCount == value) return;
                ksErrorCount = value;
                RaisePropertyChanged(nameof(KsErrorCount));
            }
        }

        private int ksErrorRemovedCount;
        /// <summary>
        /// The setter raises the dependent flag and message names as well as its own, because those
        /// computed properties have no setters to raise their own notifications.
        /// </summary>
        private int KsErrorRemovedCount
        {
            get => ksErrorRemovedCount;
            set
            {
                if (ksErrorRemovedCount == value) return;
                ksErrorRemovedCount = value;
                RaisePropertyChanged(nameof(IsKsErrorRemovedCountLargerThan0));
                RaisePropertyChanged(nameof(KsErrorRemovedMessage));
                RaisePropertyChanged(nameof(KsErrorRemovedCount));
            }
        }

        /// <summary>
        /// Computed on each read, so bindings learn of a change only through the notification
        /// raised in the removed count's setter.
        /// </summary>
        public bool IsKsErrorRemovedCountLargerThan0 => KsErrorRemovedCount > 0;
        public string KsErrorRemovedMessage => string.Format(RemovedMessage, KsErrorRemovedCount);

        private int userAllErrorCount;
        public int UserAllErrorCount
        {
            get => userAllErrorCount;
            private set
            {
                if (userAllErrorCount == value) return;
                userAllErrorCount = value;
                RaisePropertyChanged(nameof(UserAllErrorCount));
            }
        }

        private int userAllErrorRemovedCount;
        private int UserAllErrorRemovedCount
        {
            get => userAllErrorRemovedCount;
            set
            {
                if (userAllErrorRemovedCount == value) return;
                userAllErrorRemovedCount = value;
                RaisePropertyChanged(nameof(IsUserAllErrorCountLargerThan0));
                RaisePropertyChanged(nameof(UserAllErrorRemovedMessage));
                RaisePropertyChanged(nameof(UserAllErrorRemovedCount));
            }
        }

        /// <summary>
        /// Tests UserAllErrorRemovedCount, not UserAllErrorCount, in the same way that the other
        /// three flags test their removed counts.
        /// </summary>
        public bool IsUserAllErrorCountLargerThan0 => UserAllErrorRemovedCount > 0;
        public string UserAllErrorRemovedMessage => string.Format(RemovedMessage, UserAllErrorRemovedCount);

        private int userFatalErrorCount;
        public int UserFatalErrorCount
        {
            get => userFatalErrorCount;
            private set
            {
                if (userFatalErrorCount == value) return;
                userFatalErrorCount = value;
                RaisePropertyChanged(nameof(UserFatalErrorCount));
            }
        }

        private int userFatalErrorRemovedCount;
        private int UserFatalErrorRemovedCount
        {
            get => userFatalErrorRemovedCount;
            set
            {
                if (userFatalErrorRemovedCount == value) return;
                userFatalErrorRemovedCount = value;
                RaisePropertyChanged(nameof(IsUserFatalErrorCountLargerThan0));
                RaisePropertyChanged(nameof(UserFatalErrorRemovedMessage));
                RaisePropertyChanged(nameof(UserFatalErrorRemovedCount));
            }
        }

        public bool IsUserFatalErrorCountLargerThan0 => UserFatalErrorRemovedCount > 0;
        public string UserFatalErrorRemovedMessage => string.Format(RemovedMessage, UserFatalErrorRemovedCount);

        private int userNormalErrorCount;
        public int UserNormalErrorCount
        {
            get => userNormalErrorCount;
            private set
            {
                if (userNormalErrorCount == value) return;
                userNormalErrorCount = value;
                RaisePropertyChanged(nameof(UserNormalErrorCount));
            }
        }

        private int userNormalErrorRemovedCount;
        private int UserNormalErrorRemovedCount
        {
            get => userNormalErrorRemovedCount;
            set
            {
                if (userNormalErrorRemovedCount == value) return;
                userNormalErrorRemovedCount = value;
                RaisePropertyChanged(nameof(IsUserNormalErrorCountLargerThan0));
                RaisePropertyChanged(nameof(UserNormalErrorRemovedMessage));
                RaisePropertyChanged(nameof(UserNormalErrorRemovedCount));
            }
        }

        public bool IsUserNormalErrorCountLargerThan0 => UserNormalErrorRemovedCount > 0;
        public string UserNormalErrorRemovedMessage => string.Format(RemovedMessage, UserNormalErrorRemovedCount);

        /// <summary>
        /// Recomputes all eight figures in one pass; because the setters skip equal values,
        /// repeated calls raise notifications only for figures that moved.
        /// </summary>
        public void Update()
        {
            // Every read of the counter below happens inside this one lock block, so the totals
            // and the timestamp scans are taken together.
            lock (_errorCounter.AccessLock)
            {
                // With no UI entries there is no first entry time to compare against, and
                // Entries[0] below needs at least one entry, so every figure is reset to zero
                // instead.
                if (_uiEntries.Entries.Count == 0)
                {
                    KsErrorCount = 0;
                    KsErrorRemovedCount = 0;
                    UserFatalErrorCount = 0;
                    UserFatalErrorRemovedCount = 0;
                    UserNormalErrorCount = 0;
                    UserNormalErrorRemovedCount = 0;
                    UserAllErrorCount = 0;
                    UserAllErrorRemovedCount = 0;
                    return;
                }

                // The first entry's UtcTime is the cutoff: any recorded error earlier than it
                // counts as removed from the UI.
                var firstEntryTime = _uiEntries.Entries[0].UtcTime;

                KsErrorCount = _errorCounter.KsErrors.Count;
                // Scans every recorded item; for example, KsErrors at times 2, 5 and 9 with a
                // cutoff of 6 give a total of 3 and a removed count of 2.
                KsErrorRemovedCount = _errorCounter.KsErrors.Count(d => d < firstEntryTime);
                UserFatalErrorCount = _errorCounter.UserFatalErrors.Count;
                UserFatalErrorRemovedCount = _errorCounter.UserFatalErrors.Count(d => d < firstEntryTime);
                UserNormalErrorCount = _errorCounter.UserNormalErrors.Count;
                UserNormalErrorRemovedCount = _errorCounter.UserNormalErrors.Count(d => d < firstEntryTime);
                // The all-user total comes from the counter's own count rather than being summed
                // here, while the removed count is fatal plus normal; for example, 1 fatal and 2
                // normal removed give 3.
                UserAllErrorCount = _errorCounter.UserAllErrorsCount;
                UserAllErrorRemovedCount = UserFatalErrorRemovedCount + UserNormalErrorRemovedCount;
            }
        }
    }
}
