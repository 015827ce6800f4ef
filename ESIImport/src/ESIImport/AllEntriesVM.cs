/*
 * Keeps a list of EntryEditVM wrappers in step with the AppliedEntry collection of whichever PDO
 * is selected, and edits that collection through a dialog and through remove and edit commands.
 * When the selection changes, the old collection's handlers are detached and the wrappers cleared,
 * then wrappers are built and handlers attached for the new collection. Adds and removals on the
 * collection are mirrored into EntryEditVMs by its ItemAddedRemoved handler. Every removal,
 * reorder, dialog edit or BitLen change recomputes the bit offsets so the entries stay packed back
 * to back in EntryEditVMs order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class AllEntriesVM : PropertyChangedBase, IEntriesDetailsVM
    {
        /// <summary>
        /// The collection of the selected PDO, replaced on each selection change and the target of
        /// every add, remove and reorder in this class.
        /// </summary>
        private SmartCollection<AppliedEntry> _entries;

        private readonly PdoDir _dir;
        private readonly Func<EntryEditVM, PdoEntryDialogVM> _pdoEntryDialogVmCreator;

        public IIsDriveInfo IsDriveInfo { get; }

        /// <summary>
        /// Set only while SortAppliedEntriesByEditVMs rebuilds _entries, so the ItemAddedRemoved
        /// handler ignores the clear and the re-adds instead of dropping and duplicating wrappers.
        /// </summary>
        private bool _isSorting;

        public SmartCollection<EntryEditVM> EntryEditVMs { get; } = new SmartCollection<EntryEditVM>();

        public AllEntriesVM(IIsDriveInfo isDriveInfo, 
            PdoDir dir,
            IPdoSelection pdoSelection,
            Func<EntryEditVM,
            PdoEntryDialogVM> pdoEntryDialogVmCreator,
            Func<KSPdo, SmartCollection<AppliedEntry>> getEntries
            )
        {
            IsDriveInfo = isDriveInfo;
            _dir = dir;
            _pdoEntryDialogVmCreator = pdoEntryDialogVmCreator;

            SyncToEntryEditVMs(getEntries(pdoSelection.SelectedPdo));

            // Handlers are removed from the old collection before they are attached to the new
            // one, so edits to a previously selected PDO's entries no longer reach this view
            // model.
            pdoSelection.SelectedPdoChanged += e =>
            {
                if (e.OldPdo != null)
                {
                    StopSyncingAndReset(getEntries(e.OldPdo));
                }
                if (e.NewPdo != null)
                {
                    SyncToEntryEditVMs(getEntries(e.NewPdo));
                }
            };

            EntriesEditStatusVM = new EntriesEditStatusVM(EntryEditVMs, pdoSelection);
        }

        /// <summary>
        /// Rewrites _entries in the current order of EntryEditVMs, keeping the same model objects,
        /// then reassigns offsets for that order.
        /// </summary>
        public void SortAppliedEntriesByEditVMs()
        {
            _isSorting = true;
            _entries.Clear();
            foreach (var editVM in EntryEditVMs)
            {
                _entries.Add(editVM.Model);
            }
            _isSorting = false;
            UpdateOffset();
        }

        /// <summary>
        /// Opens the dialog with no existing entry, so a confirmed dialog appends a new
        /// AppliedEntry; the result tells the caller whether the dialog was cancelled.
        /// </summary>
        public CancelAction AddEntry()
        {
            return ShowEntryDialog(null);
        }

        public RelayCommand<object> RemoveCommand
            => _removeCommand ?? (_removeCommand = new RelayCommand<object>(
                   arg =>
                   {
                       var commandVM = arg as EntryEditVM;
                       // Removing from _entries is enough, because the ItemAddedRemoved handler
                       // drops the matching EntryEditVM; the offsets then close the gap.
                       _entries.Remove(commandVM.Model);
                       UpdateOffset();
                   }));

        public RelayCommand<object> EditCommand
            => _editCommand ?? (_editCommand = new RelayCommand<object>(
                arg =>
                {
                    ShowEntryDialog((EntryEditVM)arg);
                }));

        private CancelAction ShowEntryDialog(EntryEditVM existingEntryEditVM)
        {
            var vm = _pdoEntryDialogVmCreator(existingEntryEditVM);
            var dialog = new PdoEntryDialog
            {
                DataContext = vm,
                Owner = Application.Current.MainWindow
            };
            
            var result = dialog.ShowDialog();
            // Anything but an explicit OK, whether false or null, counts as a cancel and leaves
            // the entries unchanged.
            if (result != true)
            {
                return CancelAction.True;
            }

            if (existingEntryEditVM == null)
            {
                // A new entry goes right after the current last one: if the last has Offset 16 and
                // BitLen 8, the new Offset is 24; with no entries it is 0.
                var lastEntry = _entries.LastOrDefault();
                _entries.Add(new AppliedEntry
                {
                    Name = vm.EntryEditVM.NameInput,
                    DataType = vm.EntryEditVM.DataTypeInput,
                    Index = vm.EntryEditVM.ObjectIndex.ConfigValue,
                    SubIndex = vm.EntryEditVM.SubIndex.ConfigValue,
                    BitLen = vm.EntryEditVM.BitLen.ConfigValue,
                    Entry = vm.EntryEditVM.SelectedVariableMapping.Value,
                    Offset = (lastEntry?.Offset ?? 0) + (lastEntry?.BitLen ?? 0)
                });
            }
            else
            {
                // Copying the dialog's values onto the existing wrapper may change BitLen, so the
                // offsets of all later entries are recomputed.
                existingEntryEditVM.CopySettings(vm.EntryEditVM);
                UpdateOffset();
            }

            return CancelAction.False;
        }

        /// <summary>
        /// Lays the entries out contiguously in EntryEditVMs order: bit lengths 8, 16 and 32 give
        /// offsets 0, 8 and 24.
        /// </summary>
        private void UpdateOffset()
        {
            var offset = 0;
            foreach (var editVM in EntryEditVMs)
            {
                editVM.Model.Offset = offset;
                offset += editVM.Model.BitLen;
            }
        }

        private IEditableInfo _editableInfo;

        public IEditableInfo EditableInfo
        {
            get => _editableInfo;
            set
            {
                if (Equals(_editableInfo, value))
                {
                    return;
                }
                _editableInfo = value;
                RaisePropertyChanged();
            }
        }

        public EntriesEditStatusVM EntriesEditStatusVM { get; }

        private void SyncToEntryEditVMs(SmartCollection<AppliedEntry> entries)
        {
            _entries = entries;

            // Builds one wrapper per entry in collection order, and each wrapper also receives the
            // EntryEditVMs list itself.
            _entries.Select(entry => new EntryEditVM(_dir, entry, EntryEditVMs)).ForEach(editVM => EntryEditVMs.Add(editVM));

            _entries.ItemAddedRemoved += AppliedEntries_ItemAddedRemoved;
            _entries.ForEach(entry => entry.PropertyChanged += AppliedEntry_PropertyChanged);
        }

        /// <summary>
        /// A bit length edited in the grid's cell is written to the entry by its EntryEditVM alone,
        /// so the later entries are moved here, as after the dialog's edit.
        /// </summary>
        private void AppliedEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppliedEntry.BitLen))
            {
                UpdateOffset();
            }
        }

        /// <summary>
        /// Each added entry gets a wrapper at the end and a BitLen listener, and wrappers whose
        /// model was removed are dropped along with their listener.
        /// </summary>
        private void AppliedEntries_ItemAddedRemoved(object sender, ItemAddedRemovedEventArgs<AppliedEntry> e)
        {
            if (_isSorting)
            {
                return;
            }
            foreach (var newEntry in e.NewItems)
            {
                EntryEditVMs.Add(new EntryEditVM(_dir, newEntry, EntryEditVMs));
                newEntry.PropertyChanged += AppliedEntry_PropertyChanged;
            }
            e.OldItems.ForEach(oldEntry => oldEntry.PropertyChanged -= AppliedEntry_PropertyChanged);
            var everyEntryEditVMToRemove = EntryEditVMs.Where(cmd => e.OldItems.Contains(cmd.Model)).ToList();
            EntryEditVMs.RemoveRange(everyEntryEditVMToRemove);
        }

        /// <summary>
        /// Detaches only from the given collection; _entries is reassigned afterwards by
        /// SyncToEntryEditVMs.
        /// </summary>
        private void StopSyncingAndReset(SmartCollection<AppliedEntry> appliedEntries)
        {
            appliedEntries.ItemAddedRemoved -= AppliedEntries_ItemAddedRemoved;
            appliedEntries.ForEach(entry => entry.PropertyChanged -= AppliedEntry_PropertyChanged);
            EntryEditVMs.Clear();
        }

        private RelayCommand<object> _removeCommand;
        private RelayCommand<object> _editCommand;
    }
}
