/*
 * Edit model for the standard log tab, covering status message types, user log severities and user
 * log categories. The constructor seeds one checkable item per choice from the current status and
 * user selection managers, and builds a CategoryEditorVM from the user selection's category state.
 * ApplyChanges writes the checked values back into both managers and, while logging is on,
 * serializes each manager into its own memory stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class StdLogSelectTabVM : ValidatableViewModelBase
    {
        private readonly ILogSelectionManager _statusLogSelection;
        private readonly IUserLogSelectionManager _userLogSelection;
        private readonly Stream _statuslogMemory;
        private readonly Stream _userlogMemory;
        private readonly ILogState _logState;
        
        public StdLogSelectTabVM(ILogSelectionManager statusLogSelection, IUserLogSelectionManager userLogSelection, Stream statusLogMemory, Stream userLogMemory, ILogState logState, IEnumerable<DbgMsgType> msgTypes, ICategoryMemory categoryMemory)
        {
            _statusLogSelection = statusLogSelection;
            _userLogSelection = userLogSelection;
            _statuslogMemory = statusLogMemory;
            _userlogMemory = userLogMemory;
            _logState = logState;

            // ToList copies the category indexes, so the editor works on its own list; the lambda
            // makes an item that starts checked when the category's index is in the input indexes.
            CategoryEditorVM = new CategoryEditorVM(
                userLogSelection.IsAllCategoriesSelected,
                userLogSelection.CategoryIndexes.ToList(),
                categoryMemory,
                (category, indexesInput) => new Selectable<short>(category.Index, category.FullName,
                    indexesInput.Contains(category.Index)));
            
            MessageTypes = msgTypes.Select(d => new Selectable<DbgMsgType>(d, d.ToTranslation(), _statusLogSelection.IsInTypeMap(d))).ToList();
            // Every KsLogSeverity value is offered, each pre-checked when the user selection's
            // severity map already holds it.
            Severites = Enum.GetValues(typeof(KsLogSeverity)).OfType<KsLogSeverity>().Select(d => new Selectable<KsLogSeverity>(d, d.ToTranslation(), _userLogSelection.IsInSeverityMap(d))).ToList();
        }
        public List<Selectable<DbgMsgType>> MessageTypes { get; }
        public List<Selectable<KsLogSeverity>> Severites { get; }
        public CategoryEditorVM CategoryEditorVM { get; }
        public void ApplyChanges()
        {
            _statusLogSelection.SetTypeMap(MessageTypes.SelectedValues());
            _userLogSelection.Severities = Severites.SelectedValues();
            // When all categories are chosen, the full index set from CategoryMemory is stored
            // instead of the editor's input.
            if (CategoryEditorVM.IsAllCategoriesSelected)
            {
                _userLogSelection.CategoryIndexes = CategoryMemory.AllPossibleCategoryIndexes;
            }
            else
            {
                _userLogSelection.CategoryIndexes = CategoryEditorVM.CategoriesInputVal;
            }

            // The managers are updated first, so the written selections reflect the new choices;
            // when logging is off, only the managers change.
            if (_logState.IsLoggingMsg)
            {
                LogSelectionWriter.WriteLogSelection(_statusLogSelection, _statuslogMemory);
                LogSelectionWriter.WriteLogSelection(_userLogSelection, _userlogMemory);
            }
        }
        
    }
}
