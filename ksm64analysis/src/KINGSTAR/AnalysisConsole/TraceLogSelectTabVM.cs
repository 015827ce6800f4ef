/*
 * Edit model for the trace log tab, covering message types, log sources other than user, and five
 * index filters for axes, modules, slaves, cams and groups. The constructor reads the current
 * state from one selection manager and watches each index editor, so an editor's HasErrors change
 * is relayed as this model's own HasErrors. ApplyChanges pushes every choice back into the same
 * manager and, while logging is on, writes that manager to its memory stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TraceLogSelectTabVM : PropertyChangedBase
    {
        private readonly ILogSelectionManager _logSelectionManager;
        private readonly Stream _logMemory;
        private readonly ILogState _logState;
        public TraceLogSelectTabVM(ILogSelectionManager logSelectionManager, Stream logMemory, ILogState logState, IEnumerable<DbgMsgType> msgTypes)
        {
            _logSelectionManager = logSelectionManager;
            _logMemory = logMemory;
            _logState = logState;
            MessageTypes = msgTypes.Select(d => new Selectable<DbgMsgType>(d, d.ToTranslation(), _logSelectionManager.IsInTypeMap(d))).ToList();
            // Sources come from GetSourceTypesExceptUser, and each one is pre-checked when the
            // manager's source map holds it.
            Sources = EnumExtensions.GetSourceTypesExceptUser().Select(d => new Selectable<KsLogSource>(d, d.ToTranslation(), _logSelectionManager.IsInSourceMap(d))).ToList();
            
            // Each getter returns an all-indexes flag plus an index list, which CreateIndexEditor
            // unpacks into a new editor.
            AxisIndexesEditor = CreateIndexEditor(_logSelectionManager.GetAxisIndexes());
            ModuleIndexesEditor = CreateIndexEditor(_logSelectionManager.GetModuleIndexes());
            SlaveIndexesEditor = CreateIndexEditor(_logSelectionManager.GetSlaveIndexes());
            CamIndexesEditor = CreateIndexEditor(_logSelectionManager.GetCamIndexes());
            GroupIndexesEditor = CreateIndexEditor(_logSelectionManager.GetGroupIndexes());

            // These subscriptions let the window's enable state follow the editors, because
            // HasErrors below is computed and has no setter to raise a notification.
            AxisIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            ModuleIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            SlaveIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            CamIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
            GroupIndexesEditor.PropertyChanged += IndexesEditor_PropertyChanged;
        }

        private void IndexesEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the literal name "HasErrors" is matched; any other editor property change is
            // not relayed.
            if (e.PropertyName == "HasErrors")
            {
                RaisePropertyChanged(nameof(HasErrors));
            }
        }


        public List<Selectable<DbgMsgType>> MessageTypes { get; }
        public List<Selectable<KsLogSource>> Sources { get; }

        public IndexEditorVM AxisIndexesEditor { get; }
        public IndexEditorVM ModuleIndexesEditor { get; }
        public IndexEditorVM SlaveIndexesEditor { get; }
        public IndexEditorVM CamIndexesEditor { get; }
        public IndexEditorVM GroupIndexesEditor { get; }

        /// <summary>
        /// True if any one of the five editors has errors; for example, an invalid cam editor alone
        /// makes the whole tab report errors.
        /// </summary>
        public bool HasErrors =>
            AxisIndexesEditor.HasErrors ||
            ModuleIndexesEditor.HasErrors ||
            SlaveIndexesEditor.HasErrors ||
            CamIndexesEditor.HasErrors ||
            GroupIndexesEditor.HasErrors;

        public void ApplyChanges()
        {
            _logSelectionManager.SetTypeMap(MessageTypes.SelectedValues());
            _logSelectionManager.SetSourceMap(Sources.SelectedValues());
            // Each editor's all-indexes flag is passed alongside its list, so the manager receives
            // both values even when all indexes are chosen.
            _logSelectionManager.SetAxisIndexes(AxisIndexesEditor.IsAllIndexes, AxisIndexesEditor.Indexes);
            _logSelectionManager.SetGroupIndexes(GroupIndexesEditor.IsAllIndexes, GroupIndexesEditor.Indexes);
            _logSelectionManager.SetModuleIndexes(ModuleIndexesEditor.IsAllIndexes, ModuleIndexesEditor.Indexes);
            _logSelectionManager.SetSlaveIndexes(SlaveIndexesEditor.IsAllIndexes, SlaveIndexesEditor.Indexes);
            _logSelectionManager.SetCamIndexes(CamIndexesEditor.IsAllIndexes, CamIndexesEditor.Indexes);

            // The selection is written only while logging is on; otherwise only the manager
            // changes.
            if (_logState.IsLoggingMsg)
            {
                LogSelectionWriter.WriteLogSelection(_logSelectionManager, _logMemory);
            }
        }

        internal static IndexEditorVM CreateIndexEditor((bool IsAllIndexes, List<short> Indexes) parameters)
        {
            return new IndexEditorVM(parameters.IsAllIndexes, parameters.Indexes);
        }
    }
}
