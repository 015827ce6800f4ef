/*
 * Extends the category editor with a read-only copy of the current log selection, pulled through
 * two callbacks so each category row can show whether the log selection includes it. The factory
 * passed to the base builds a FilterSelect<short> per category. Each row starts selected when its
 * index is in the given list and holds a callback that checks the live log selection indexes.
 * UpdateLogSelection refreshes the flag and list, then makes every row re-run its callback.
 */
using System;
using System.Collections.Generic;
using KsLanguage;
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class CategoryFilterEditorVM : CategoryEditorVM
    {
        readonly Func<bool> _getLogSelectionAllIndexes;
        readonly Func<List<short>> _getlogSelectionIndexes;

        bool _isLogSelectionAllIndexes;
        
        List<short> _logSelectionIndexes;

        public CategoryFilterEditorVM(bool isAllIndexes, List<short> indexes, Func<bool> getLogSelectionAllIndexes, Func<List<short>> getlogSelectionIndexes, ICategoryMemory categoryMemory) :
            base(isAllIndexes, indexes, categoryMemory, (category, indexesInput) => new FilterSelect<short>(category.Index, category.FullName, 
                indexesInput.Contains(category.Index), () => getlogSelectionIndexes().Contains(category.Index)))
        {
            _getLogSelectionAllIndexes = getLogSelectionAllIndexes;
            _getlogSelectionIndexes = getlogSelectionIndexes;
            
            // Runs once here so the flag and list are filled before any binding reads the tooltip,
            // whose getter needs a non-null list.
            UpdateLogSelection();
        }
        
        public void UpdateLogSelection()
        {
            IsLogSelectionAllIndexes = _getLogSelectionAllIndexes();
            LogSelectionIndexes = _getlogSelectionIndexes();
            // Rows are cast from Selections to FilterSelect<short>, the type the base factory
            // creates.
            foreach (var cat in
                from e in Selections
                select e as FilterSelect<short>)
                cat.UpdateSelectionSelected();
        }

        public bool IsLogSelectionAllIndexes
        {
            get { return _isLogSelectionAllIndexes; }
            private set
            {
                if (_isLogSelectionAllIndexes == value)
                    return;
                _isLogSelectionAllIndexes = value;
                // IsLogSelectionSpecificIndexes is computed from this flag, so it is notified as
                // well.
                RaisePropertyChanged("IsLogSelectionSpecificIndexes");
                RaisePropertyChanged("IsLogSelectionAllIndexes");
            }
        }

        public bool IsLogSelectionSpecificIndexes
        {
            get { return !IsLogSelectionAllIndexes; }
        }


        List<short> LogSelectionIndexes
        {
            get
            {
                return _logSelectionIndexes;
            }

            set
            {
                // Object.Equals compares lists by reference, so only a different list instance
                // counts as a change.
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
                // For example, indexes 1, 3 and 5 are joined as "1,3,5" and placed into the
                // localized format string.
                if (LogSelectionIndexes.Count > 0)
                    return string.Format(LAN.INDEXES_IN_LOG_SELECTION, string.Join(",", LogSelectionIndexes));

                return LAN.NO_INDEX_IN_LOG_SELECTION;
            }
        }

    }
}
