/*
 * Drives the trace filter dialog using only the common and text filter view models over one filter
 * manager, with no user-category filter. UpdateUiByModel loads the inputs and the OK and Apply
 * commands write them back. FilterConditionChanged fires only when the filter manager differs from
 * a snapshot taken before writing. FilterCallback decides for each log entry whether it is shown.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TraceFilterWindowVM : PropertyChangedBase, IFilterDialogueVM
    {
        private readonly ILogFilterManager _logFilterManager;

        public CommonFilterVM CommonFilterVM { get; }
        public TextFilterVM TextFilterVM { get; }

        public TraceFilterWindowVM(IEnumerable<DbgMsgType> msgTypes, ILogSelectionInfo logSelectionInfo, ILogFilterManager logFilterManager)
        {
            _logFilterManager = logFilterManager;

            CommonFilterVM = new CommonFilterVM(msgTypes, logSelectionInfo, logFilterManager);
            TextFilterVM = new TextFilterVM(logFilterManager);
        }

        public void UpdateUiByModel()
        {
            CommonFilterVM.UpdateByModel();
            TextFilterVM.UpdateByModel();
        }

        private RelayCommand _okCommand;
        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(() =>
        {
            ApplyAndNotifyChange();
        }));

        private RelayCommand _applyCommand;
        public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(() =>
        {
            ApplyAndNotifyChange();
        }));

        private void ApplyAndNotifyChange()
        {
            // The LogFilter copy holds the state before applying; comparing against it after
            // ApplyChange avoids notifying listeners when nothing changed.
            var oldLogFilterClone = new LogFilter();
            oldLogFilterClone.CopyDataFrom(_logFilterManager); 
            
            ApplyChange();

            if (!_logFilterManager.IsEqualTo(oldLogFilterClone))
            {
                RaiseFilterConditionChanged();
            }
        }

        private void ApplyChange()
        {
            CommonFilterVM.ApplyChange();
            TextFilterVM.ApplyChange();
        }

        public event EventHandler<EventArgs> FilterConditionChanged;
        private void RaiseFilterConditionChanged() => FilterConditionChanged?.Invoke(this, new EventArgs());

        /// <summary>
        /// Buffer-full markers bypass the type, source and index checks but must still pass the
        /// text filter. User messages go through the same type, source and index check as any other
        /// message.
        /// </summary>
        public bool FilterCallback(object item)
        {
            LogEntry entry = (LogEntry)item;
            bool showEntry =
                (entry.MessageType == DbgMsgType.dbgBufferFull)
                    ? true // buffer full indicator
                    : FilterHelper.TypeSourceIndexFilter(entry, _logFilterManager);

            return showEntry && FilterHelper.TextFilter(entry, _logFilterManager);
        }
    }
}
