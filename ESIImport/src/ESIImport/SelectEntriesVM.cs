using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
    /// <summary>
    /// Represent the Entries in the view of PDO assignment
    /// </summary>
    public class SelectEntriesVM : PropertyChangedBase
    {
        private readonly IPdoSelection _pdoSelection;
        private readonly SmartCollection<KSSupportedEntryInfo> _availableEntries;
        /// <summary>
        /// Set while checkboxes are being updated from the model, so the IsChecked handler does not
        /// write the same change back into the selection.
        /// </summary>
        private bool _isCheckedChangedByModel;

        public SelectEntriesVM(IPdoSelection pdoSelection, SmartCollection<KSSupportedEntryInfo> availableKSEntries,
            EntryVmOwner<EntryHeaderVM> entryVmOwner)
        {
            _pdoSelection = pdoSelection;
            EntryVmOwner = entryVmOwner;
            _availableEntries = availableKSEntries;
            // Order matters: enabled state is set first, then checkboxes follow the current
            // selection, and only after that are view-model handlers attached, so the initial sync
            // never feeds back into the model.
            SyncEnabledEntriesByAvailableEntries();
            SyncIsCheckedByModel();
            SyncModelByIsChecked();
        }

        public EntryVmOwner<EntryHeaderVM> EntryVmOwner { get; }

        /// <summary>
        /// Monitor the available entries and use it to update the entry status
        /// </summary>
        private void SyncEnabledEntriesByAvailableEntries()
        {
            HandleAvailableItemsChanged(_availableEntries, true);
            // The lambda handler is never detached, so it lives as long as the available
            // collection.
            _availableEntries.ItemAddedRemoved += (s, e) =>
            {
                HandleAvailableItemsChanged(e.NewItems, true);
                // Removal is applied after addition, so an entry in both lists ends up disabled.
                HandleAvailableItemsChanged(e.OldItems, false);
            };
        }

        /// <summary>
        /// Synchronize view (whether the checkbox of entry is checked) by model
        /// </summary>
        private void SyncIsCheckedByModel()
        {
            // Handle the already selected PDO when opening an ESI file.
            if (_pdoSelection.SelectedPdo != null)
            {
                HandleSelectedEntriesChange(_pdoSelection.SelectedPdo.EntriesSelection, true);
                _pdoSelection.SelectedPdo.EntriesSelection.ItemAddedRemoved += EntriesSelection_ItemAddedRemoved;
            }

            // Update the entries status when the PDO is changed
            _pdoSelection.SelectedPdoChanged += e =>
            {
                if (e.OldPdo != null)
                {
                    HandleSelectedEntriesChange(e.OldPdo.EntriesSelection, false);
                    e.OldPdo.EntriesSelection.ItemAddedRemoved -= EntriesSelection_ItemAddedRemoved;
                }

                if (e.NewPdo != null)
                {
                    HandleSelectedEntriesChange(e.NewPdo.EntriesSelection, true);
                    e.NewPdo.EntriesSelection.ItemAddedRemoved += EntriesSelection_ItemAddedRemoved;
                }
            };
        }

        /// <summary>
        /// When the Entry is checked in the PDO assignment UI, add or remove it to/from the entry assignment
        /// </summary>
        private void SyncModelByIsChecked()
        {
            // Handlers are attached only to view models present now; entries added to the map
            // later are not tracked.
            foreach (var vm in EntryVmOwner.EntryToVM.Values)
            {
                vm.PropertyChanged += (s, e) =>
                {
                    // Changes pushed from the model are ignored here, otherwise they would be
                    // added to or removed from the selection a second time.
                    if (_isCheckedChangedByModel) return;
                    if (e.PropertyName != "IsChecked") return;
                    var changedVm = (EntryHeaderVM)s;
                    HandleIsCheckedChanged(changedVm);
                    UpdateItemSelectionStatus();
                };
            }
        }

        /// <summary>
        /// Handler for the map and unmap the entry wtih the PDO
        /// </summary>
        /// <param name="vm">the entry I/O</param>
        private void HandleIsCheckedChanged(EntryHeaderVM vm)
        {
            // Assumes a PDO is selected; checking while none is selected would dereference null.
            if (vm.IsChecked)
                _pdoSelection.SelectedPdo.EntriesSelection.Add(new SelectedEntry {Entry = vm.Info.Entry});
            else
            {
                // Single throws if the entry is missing or selected more than once, so the
                // selection must hold each entry exactly once.
                var entryToRemove = _pdoSelection.SelectedPdo.EntriesSelection
                    .Single(selected => selected.Entry == vm.Info.Entry);
                _pdoSelection.SelectedPdo.EntriesSelection.Remove(entryToRemove);
            }
        }

        public string ItemSelectionDetailedStatus
        {
            get => _itemSelectionDetailedStatus;
            private set
            {
                if (string.Equals(_itemSelectionDetailedStatus, value)) return;
                _itemSelectionDetailedStatus = value;
                RaisePropertyChanged();
            }
        }

        public string ItemSelectionStatus
        {
            get => _itemSelectionStatus;
            private set
            {
                if (string.Equals(_itemSelectionStatus, value)) return;
                _itemSelectionStatus = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSelectionExceedMax
        {
            get => _isSelectionExceedMax;
            private set
            {
                if (_isSelectionExceedMax == value) return;
                _isSelectionExceedMax = value;
                RaisePropertyChanged();
            }
        }

        private string _itemSelectionDetailedStatus;
        private string _itemSelectionStatus;
        private bool _isSelectionExceedMax;

        /// <summary>
        /// Update the available entries status based on the availability
        /// </summary>
        /// <param name="entries">reference to the available entries</param>
        /// <param name="isEnabled">the flag to determine if the entry status should be revised to available and disable</param>
        private void HandleAvailableItemsChanged(IEnumerable<KSSupportedEntryInfo> entries, bool isEnabled)
        {
            // Unlike the selection sync, entries without a view model are silently skipped.
            foreach (var entry in entries.Select(d => d.Entry))
            {
                if (EntryVmOwner.EntryToVM.TryGetValue(entry, out var vm))
                    vm.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Monitor the selected entries chagned and update the corresponding entry check box
        /// </summary>
        private void EntriesSelection_ItemAddedRemoved(object sender, ItemAddedRemovedEventArgs<SelectedEntry> e)
        {
            HandleSelectedEntriesChange(e.NewItems, true);
            HandleSelectedEntriesChange(e.OldItems, false);
        }

        /// <summary>
        /// Update the entry check box based on the PDO
        /// </summary>
        /// <param name="entries">The entries from the PDO</param>
        /// <param name="isChecked">if the check box of the entry should be checked or unchecked</param>
        private void HandleSelectedEntriesChange(IEnumerable<SelectedEntry> entries, bool isChecked)
        {
            // The flag is reset without try/finally, so an exception in the loop (such as a
            // missing key) leaves model-driven suppression on.
            _isCheckedChangedByModel = true;
            foreach (var entry in from d in entries.Select(d => d.Entry) where d.IsSupported() select d)
            {
                // Setting IsChecked raises PropertyChanged, which the flag suppresses.
                EntryVmOwner.EntryToVM[entry].IsChecked = isChecked;
            }
            _isCheckedChangedByModel = false;
            // The count is refreshed once per batch, not once per entry.
            UpdateItemSelectionStatus();
        }

        /// <summary>
        /// Refresh the status for the label that show the entry count
        /// </summary>
        private void UpdateItemSelectionStatus()
        {
            if (_pdoSelection.SelectedPdo == null)
            {
                ItemSelectionDetailedStatus = string.Empty;
                ItemSelectionStatus = string.Empty;
                IsSelectionExceedMax = false;
                return;
            }

            // Counts checked boxes across all view models rather than the selection list, so both
            // must stay in sync.
            var count = EntryVmOwner.EntryToVM.Values.Count(d => d.IsChecked);
            var maxCount = _pdoSelection.SelectedPdo.MaxEntryCount;
            // A maximum of 0 means no limit: 3 checked with max 0 shows "3"; 3 with max 8 shows
            // "3/8".
            ItemSelectionStatus = maxCount == 0 ? $"{count}" : $"{count}/{maxCount}";
            // Reaching the maximum exactly is allowed: 8 of 8 is valid, 9 of 8 sets the exceed
            // flag.
            if (maxCount == 0 || maxCount >= count)
            {
                ItemSelectionDetailedStatus = maxCount == 0
                    ? string.Format(LAN.SELECTED_COUNT, count)
                    : string.Format(LAN.SELECTED_AND_MAX_COUNT, count, maxCount);
                IsSelectionExceedMax = false;
            }
            else
            {
                ItemSelectionDetailedStatus = string.Format(LAN.SELECTED_AND_MAX_ERROR, count, maxCount);
                IsSelectionExceedMax = true;
            }
        }
    }
}
