using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

using GalaSoft.MvvmLight;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// This class will be accessed on UI thread only
    /// </summary>
    public class UiEntries : AppCore.PropertyChangedBase, IUiEntries
    {
        public UiEntries()
        {
            Entries = new ObservableCollection<LogEntry>();
            // The default view is shared by every binding to Entries, so any filter or sort set on
            // it affects all of them.
            EntriesView = CollectionViewSource.GetDefaultView(Entries);
        }

        public ObservableCollection<LogEntry> Entries { get; }

        /// <summary>
        /// Reflects the view's current filter and sort, not the raw collection.
        /// </summary>
        public IEnumerable<LogEntry> VisibleEntries => EntriesView.OfType<LogEntry>();

        public ICollectionView EntriesView { get; }

        private bool _isRefreshRequested;
        /// <summary>
        /// When this value is being changed, ScrollView in ListBox needs to be updated
        /// </summary>
        public bool IsRefreshRequested
        {
            get => _isRefreshRequested;
            set
            {
                if (_isRefreshRequested == value)
                    return;

                _isRefreshRequested = value;
                RaisePropertyChanged(nameof(IsRefreshRequested));
            }
        }
    }
}
