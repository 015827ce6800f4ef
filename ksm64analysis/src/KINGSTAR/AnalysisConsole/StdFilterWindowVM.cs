/*
 * Drives the standard filter dialog by combining the common, text and user-category filter view
 * models. UpdateUiByModel loads their inputs, and the OK and Apply commands write them back. The
 * commands raise FilterConditionChanged only when the status filter or the user filter actually
 * changed. FilterCallback decides for each log entry whether it is shown, and
 * IsApplyCommandEnabled tracks validation errors from the common and category editors.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class StdFilterWindowVM : PropertyChangedBase, IFilterDialogueVM
    {
        private readonly ILogFilterManager _statusFilter;
        private readonly UserLogFilter _userFilter;
        private RelayCommand _okCommand;
        private RelayCommand _applyCommand;

        public StdFilterWindowVM(IEnumerable<DbgMsgType> msgTypes, ILogSelectionInfo statusLogSelection, ILogFilterManager statusFilter, ICategoryMemory categoryMemory, IUserLogSelectionInfo userLogSelection, UserLogFilter userFilter)
        {
            _statusFilter = statusFilter;
            _userFilter = userFilter;

            CommonFilterVM = new CommonFilterVM(msgTypes, statusLogSelection, statusFilter);
            TextFilterVM = new TextFilterVM(statusFilter);
            UserFilterVM = new UserFilterVM(categoryMemory, userFilter, userLogSelection);

            // Re-raises the enabled state whenever the combined error flag of the common editors
            // changes, so bound controls re-query IsApplyCommandEnabled.
            CommonFilterVM.PropertyChanged += (s,e) =>
            {
                if (e.PropertyName == nameof(CommonFilterVM.HasInputErrors))
                {
                    RaisePropertyChanged(nameof(IsApplyCommandEnabled));
                }
            };

            UserFilterVM.CategoryFilterEditorVM.PropertyChanged += (s, e) =>
            {
                // Matched by string, so this must stay equal to the category editor's error
                // property name.
                if (e.PropertyName == "HasErrors")
                {
                    RaisePropertyChanged(nameof(IsApplyCommandEnabled));
                }
            };
        }

        public CommonFilterVM CommonFilterVM { get; }
        public TextFilterVM TextFilterVM { get; }
        public UserFilterVM UserFilterVM { get; }

        public void UpdateUiByModel()
        {
            CommonFilterVM.UpdateByModel();
            TextFilterVM.UpdateByModel();
            UserFilterVM.UpdateByModel();
        }

        /// <summary>
        /// Created lazily once and cached; OK and Apply run the same apply logic.
        /// </summary>
        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(() =>
        {
            ApplyAndNotifyChange();
        }));

        public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(() =>
        {
            ApplyAndNotifyChange();
        }));

        private void ApplyAndNotifyChange()
        {
            // Snapshots both filters before writing so the comparison afterwards can tell whether
            // anything changed; without it, listeners would be notified on every click.
            var oldLogFilterClone = new LogFilter();
            oldLogFilterClone.CopyDataFrom(_statusFilter);

            var oldUserFilterClone = new UserLogFilter();
            oldUserFilterClone.CopyDataFrom(_userFilter);

            ApplyChange();

            if (!_statusFilter.IsEqualTo(oldLogFilterClone) || !_userFilter.IsEqualTo(oldUserFilterClone))
            {
                RaiseFilterConditionChanged();
            }
        }

        private void ApplyChange()
        {
            CommonFilterVM.ApplyChange();
            TextFilterVM.ApplyChange();
            UserFilterVM.ApplyChange();
        }

        public bool IsApplyCommandEnabled => !CommonFilterVM.HasInputErrors && !UserFilterVM.CategoryFilterEditorVM.HasErrors;

        public event EventHandler<EventArgs> FilterConditionChanged;
        private void RaiseFilterConditionChanged() => FilterConditionChanged?.Invoke(this, new EventArgs());

        /// <summary>
        /// Buffer-full markers skip the type, source and user checks but still go through the text
        /// filter. User messages are judged by the user filter and all other messages by type,
        /// source and index. The cast assumes every item is a LogEntry.
        /// </summary>
        public bool FilterCallback(object item)
        {
            LogEntry entry = (LogEntry)item;
            bool showEntry =
                (entry.MessageType == DbgMsgType.dbgBufferFull)
                    ? true // buffer full indicator
                    : ((entry.MessageType != DbgMsgType.dbgUser) ? FilterHelper.TypeSourceIndexFilter(entry, _statusFilter)
                                                                 : FilterHelper.UserFilter(entry, _userFilter));

            return showEntry && FilterHelper.TextFilter(entry, _statusFilter);
        }
    }
}
