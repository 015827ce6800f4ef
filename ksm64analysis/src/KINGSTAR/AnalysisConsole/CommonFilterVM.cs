/*
 * Builds the editable state of a log filter dialog from a filter manager and writes it back.
 * UpdateByModel loads the message type and source choices from the filter manager, along with five
 * index editors (axis, module, slave, cam and group). Each choice and editor also holds a callback
 * into the log selection info. ApplyChange pushes the edited values back into the filter manager.
 * After loading, changes in the log selection info are routed to the matching entries or editors,
 * and an editor's HasErrors change is re-raised as HasInputErrors. UpdateByModel must run before
 * HasInputErrors or ApplyChange is used, because the lists and editors stay null until then.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class CommonFilterVM : PropertyChangedBase
    {
        /// <summary>
        /// Message types offered as choices; the sequence is enumerated again on every
        /// UpdateByModel call.
        /// </summary>
        private readonly IEnumerable<DbgMsgType> _msgTypes;
        /// <summary>
        /// Source of the live selection state: each FilterSelect and index editor reads it through
        /// a callback, and its PropertyChanged event drives the refreshes in the handler below.
        /// </summary>
        private readonly ILogSelectionInfo _logSelectionInfo;
        /// <summary>
        /// Holds the applied filter; it is read when the dialog is loaded and written by
        /// ApplyChange.
        /// </summary>
        private readonly ILogFilterManager _logFilterManager;

        public CommonFilterVM(IEnumerable<DbgMsgType> msgTypes, ILogSelectionInfo logSelectionInfo, ILogFilterManager logFilterManager)
        {
            _msgTypes = msgTypes;
            _logSelectionInfo = logSelectionInfo;
            _logFilterManager = logFilterManager;
        }

        public void UpdateByModel()
        {
            // Each choice starts checked when the filter manager already includes that type, and
            // the lambda lets the entry query the log selection later instead of copying its
            // current state.
            MessageTypes = _msgTypes.Select(_ => new FilterSelect<DbgMsgType>(_, _.ToTranslation(), _logFilterManager.IsInTypeMap(_),
                            () => _logSelectionInfo.IsInTypeMap(_))).ToList();

            // The sources come from GetSourceTypesExceptUser, so no user source appears among
            // these choices.
            Sources = EnumExtensions.GetSourceTypesExceptUser().Select(_ =>
                            new FilterSelect<KsLogSource>(_, _.ToTranslation(), _logFilterManager.IsInSourceMap(_),
                                                                () => _logSelectionInfo.IsInSourceMap(_))).ToList();


            // Each editor is recreated on every call, seeded with the filter manager's (all flag,
            // index list) pair and a callback to the matching log selection pair.
            AxisIndexesEditor = CreateIndexParamEditor(_logFilterManager.GetAxisIndexes(), () => _logSelectionInfo.GetAxisIndexes());
            ModuleIndexesEditor = CreateIndexParamEditor(_logFilterManager.GetModuleIndexes(), () => _logSelectionInfo.GetModuleIndexes());
            SlaveIndexesEditor = CreateIndexParamEditor(_logFilterManager.GetSlaveIndexes(), () => _logSelectionInfo.GetSlaveIndexes());
            CamIndexesEditor = CreateIndexParamEditor(_logFilterManager.GetCamIndexes(), () => _logSelectionInfo.GetCamIndexes());
            GroupIndexesEditor = CreateIndexParamEditor(_logFilterManager.GetGroupIndexes(), () => _logSelectionInfo.GetGroupIndexes());


            // Subscribing to every editor lets HasInputErrors be re-raised whenever any editor's
            // error state changes.
            AxisIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            ModuleIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            SlaveIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            CamIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            GroupIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            

            // Removing before adding keeps one subscription on the long-lived selection object
            // however often UpdateByModel runs; otherwise each reload would add another handler
            // and repeat every refresh.
            _logSelectionInfo.PropertyChanged -= _logSelectionInfo_PropertyChanged;
            _logSelectionInfo.PropertyChanged += _logSelectionInfo_PropertyChanged;
        }

        /// <summary>
        /// Routes a selection change only to the entries or editor that depend on that property;
        /// property names not listed are ignored.
        /// </summary>
        private void _logSelectionInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A type map change asks every type entry to refresh its selection state; a source
                // map change does the same for the sources.
                case nameof(_logSelectionInfo.MessageTypeMap):
                    foreach(var msgType in MessageTypes)
                    {
                        msgType.UpdateSelectionSelected();
                    }
                    break;
                case nameof(_logSelectionInfo.SourceMap):
                    foreach(var source in Sources)
                    {
                        source.UpdateSelectionSelected();
                    }
                    break;
                case nameof(_logSelectionInfo.AxisIndexes):
                    AxisIndexesEditor.UpdateLogSelection();
                    break;
                case nameof(_logSelectionInfo.ModuleIndexes):
                    ModuleIndexesEditor.UpdateLogSelection();
                    break;
                case nameof(_logSelectionInfo.SlaveIndexes):
                    SlaveIndexesEditor.UpdateLogSelection();
                    break;
                case nameof(_logSelectionInfo.CamIndexes):
                    CamIndexesEditor.UpdateLogSelection();
                    break;
                case nameof(_logSelectionInfo.GroupIndexes):
                    GroupIndexesEditor.UpdateLogSelection();
                    break;
            }
        }

        /// <summary>
        /// Other editor property changes are not forwarded; only the error flag feeds
        /// HasInputErrors.
        /// </summary>
        private void IndexesEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IndexFilterEditorVM.HasErrors))
            {
                RaisePropertyChanged(nameof(HasInputErrors));
            }
        }

        // message types 
        private List<FilterSelect<DbgMsgType>> _messageTypes;
        public List<FilterSelect<DbgMsgType>> MessageTypes
        {
            get => _messageTypes;
            // The setter is private so only UpdateByModel replaces the list. It builds a new List
            // every time, which never equals the old one by reference, so the change is always
            // raised.
            private set
            {
                if (Equals(_messageTypes, value))
                    return;
                _messageTypes = value;
                RaisePropertyChanged(nameof(MessageTypes));
            }
        }

        // log sources
        private List<FilterSelect<KsLogSource>> _sources;
        public List<FilterSelect<KsLogSource>> Sources
        {
            get => _sources;
            private set
            {
                if (Equals(_sources, value))
                    return;
                _sources = value;
                RaisePropertyChanged(nameof(Sources));
            }
        }

        // FILTER EDITORS
        private IndexFilterEditorVM _axisIndexesEditor;
        public IndexFilterEditorVM AxisIndexesEditor
        {
            get => _axisIndexesEditor;
            // Raising HasInputErrors on replacement lets listeners re-check the combined error
            // state against the new editor.
            private set
            {
                if (Equals(_axisIndexesEditor, value))
                    return;
                _axisIndexesEditor = value;
                RaisePropertyChanged(nameof(HasInputErrors));
                RaisePropertyChanged(nameof(AxisIndexesEditor));
            }
        }

        private IndexFilterEditorVM _moduleIndexesEditor;
        public IndexFilterEditorVM ModuleIndexesEditor
        {
            get => _moduleIndexesEditor;
            private set
            {
                if (Equals(_moduleIndexesEditor, value))
                    return;
                _moduleIndexesEditor = value;
                RaisePropertyChanged(nameof(HasInputErrors));
                RaisePropertyChanged(nameof(ModuleIndexesEditor));
            }
        }

        private IndexFilterEditorVM _slaveIndexesEditor;
        public IndexFilterEditorVM SlaveIndexesEditor
        {
            get => _slaveIndexesEditor;
            private set
            {
                if (Equals(_slaveIndexesEditor, value))
                    return;
                _slaveIndexesEditor = value;
                RaisePropertyChanged(nameof(HasInputErrors));
                RaisePropertyChanged(nameof(SlaveIndexesEditor));
            }
        }

        private IndexFilterEditorVM _camIndexesEditor;
        public IndexFilterEditorVM CamIndexesEditor
        {
            get => _camIndexesEditor;
            private set
            {
                if (Equals(_camIndexesEditor, value))
                    return;
                _camIndexesEditor = value;
                RaisePropertyChanged(nameof(HasInputErrors));
                RaisePropertyChanged(nameof(CamIndexesEditor));
            }
        }

        private IndexFilterEditorVM _groupIndexesEditor;
        public IndexFilterEditorVM GroupIndexesEditor
        {
            get => _groupIndexesEditor;
            private set
            {
                if (Equals(_groupIndexesEditor, value))
                    return;
                _groupIndexesEditor = value;
                RaisePropertyChanged(nameof(HasInputErrors));
                RaisePropertyChanged(nameof(GroupIndexesEditor));
            }
        }

        /// <summary>
        /// True when any of the five editors reports an error. It dereferences all five, so it
        /// needs a completed UpdateByModel.
        /// </summary>
        public bool HasInputErrors => AxisIndexesEditor.HasErrors || ModuleIndexesEditor.HasErrors || SlaveIndexesEditor.HasErrors || CamIndexesEditor.HasErrors || GroupIndexesEditor.HasErrors;


        /// <summary>
        /// Writes the checked types and sources, and each index editor's all-indexes flag and index
        /// list, into the filter manager. It does not check HasInputErrors itself.
        /// </summary>
        public void ApplyChange()
        {
            _logFilterManager.SetTypeMap(MessageTypes.SelectedValues());
            _logFilterManager.SetSourceMap(Sources.SelectedValues());
            _logFilterManager.SetAxisIndexes(AxisIndexesEditor.IsAllIndexes, AxisIndexesEditor.Indexes);
            _logFilterManager.SetGroupIndexes(GroupIndexesEditor.IsAllIndexes, GroupIndexesEditor.Indexes);
            _logFilterManager.SetModuleIndexes(ModuleIndexesEditor.IsAllIndexes, ModuleIndexesEditor.Indexes);
            _logFilterManager.SetSlaveIndexes(SlaveIndexesEditor.IsAllIndexes, SlaveIndexesEditor.Indexes);
            _logFilterManager.SetCamIndexes(CamIndexesEditor.IsAllIndexes, CamIndexesEditor.Indexes);
        }

        /// <summary>
        /// Splits the tuple into the editor's initial all flag and index list. The selection
        /// callback runs again on each accessor call, so the editor sees the current selection
        /// rather than a snapshot. Example: filter (false, [0, 2]) starts the editor with the
        /// specific indexes 0 and 2.
        /// </summary>
        internal static IndexFilterEditorVM CreateIndexParamEditor((bool, List<short>) filterParams, Func<(bool, List<short>)> getLogSelectionParams)
        {
            return new IndexFilterEditorVM(filterParams.Item1, filterParams.Item2, () => getLogSelectionParams().Item1, () => getLogSelectionParams().Item2);
        }
    }
}
