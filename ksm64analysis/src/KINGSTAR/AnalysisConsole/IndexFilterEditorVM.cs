/*
 * Adds to the index editor a read-only copy of the log selection, fetched through two callbacks:
 * whether all indexes are logged, and which specific ones are. UpdateLogSelection pulls both
 * values. The change-checking setters raise notifications for the dependent
 * IsLogSelectionSpecificIndexes and tooltip properties. Unlike the category variant, it refreshes
 * no per-row state.
 */
using KsLanguage;
using System.Collections.Generic;
using System;
using KsLanguage;
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
	public class IndexFilterEditorVM : IndexEditorVM
	{
		readonly Func<bool> _getLogSelectionAllIndexes;
        readonly Func<List<short>> _getlogSelectionIndexes;

        bool _isLogSelectionAllIndexes;

        List<short> _logSelectionIndexes;

        public IndexFilterEditorVM(bool isAllIndexes, List<short> indexes, Func<bool> getLogSelectionAllIndexes, Func<List<short>> getlogSelectionIndexes) : base(isAllIndexes, indexes)
        {
            _getLogSelectionAllIndexes = getLogSelectionAllIndexes;
            _getlogSelectionIndexes = getlogSelectionIndexes;

            // Filling the list here keeps the tooltip getter from reading a null list.
            UpdateLogSelection();
        }

        public void UpdateLogSelection()
        {
            IsLogSelectionAllIndexes = _getLogSelectionAllIndexes();
            LogSelectionIndexes = _getlogSelectionIndexes();
        }

        public bool IsLogSelectionAllIndexes
        {
            get { return _isLogSelectionAllIndexes; }
            private set
            {
                if (_isLogSelectionAllIndexes == value)
                    return;
                _isLogSelectionAllIndexes = value;
                RaisePropertyChanged("IsLogSelectionSpecificIndexes");
                RaisePropertyChanged("IsLogSelectionAllIndexes");
            }
        }

        public bool IsLogSelectionSpecificIndexes
        {
            get { return !IsLogSelectionAllIndexes; }
        }

        public List<short> LogSelectionIndexes
        {
            get
            {
                return _logSelectionIndexes;
            }

            private set
            {
                // This is a reference comparison, so a new list instance raises both notifications
                // even when its contents are equal.
                if (Equals(_logSelectionIndexes, value))
                    return;
                _logSelectionIndexes = value;
                RaisePropertyChanged("LogSelectionSpecificIndexesTooltip");
                RaisePropertyChanged("LogSelectionIndexes");
            }
        }

        public string LogSelectionSpecificIndexesTooltip
        {
            get
            {
                // An empty list falls back to the no-index message; otherwise the indexes are
                // comma-joined, for example "2,7".
                if (LogSelectionIndexes.Count > 0)
                    return string.Format(LAN.INDEXES_IN_LOG_SELECTION, string.Join(",", LogSelectionIndexes));

                return LAN.NO_INDEX_IN_LOG_SELECTION;
            }
        }
    }
}
