/*
 * Keeps the enabled state of the shared entry view models in step with the default entries of the
 * selected PDO. Each recount disables every view model and then enables those whose entry is a
 * supported default entry of the selected PDO. Listening happens at two levels: to additions and
 * removals in the default entry list, and to each applied entry's PropertyChanged, so repointing
 * an entry also triggers a recount. On a selection change, both subscriptions are moved from the
 * old PDO to the new one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class DefaultVariablesVM : PropertyChangedBase, IDefaultVariablesVM
    {
        #region Initializer

        /// <summary>
        /// An initial selection is wired up immediately; later selections are handled by the lambda
        /// below, which first detaches every handler attached for the old PDO's entries.
        /// </summary>
        public DefaultVariablesVM(IPdoSelection pdoSelection, EntryDisplayInfoProviderRepository<EntryHeaderVM> entryVmRepository)
        {
            _pdoSelection = pdoSelection;
            EntryVmRepository = entryVmRepository;

            if (_pdoSelection.SelectedPdo != null)
            {
                UpdateEntriesBySelectedPdo();
                StartMonitoringEntryEdit(SelectedPdoEntries);
                _pdoSelection.SelectedPdo.DefaultEntries.ItemAddedRemoved += PdoDefaultEntries_ItemAddedRemoved;
            }

            _pdoSelection.SelectedPdoChanged += e =>
            {
                if (e.OldPdo != null)
                {
                    StopMonitoringEntryEdit(e.OldPdo.DefaultEntries);
                    e.OldPdo.DefaultEntries.ItemAddedRemoved -= PdoDefaultEntries_ItemAddedRemoved;
                }
                if (e.NewPdo != null)
                {
                    UpdateEntriesBySelectedPdo();
                    StartMonitoringEntryEdit(SelectedPdoEntries);
                    e.NewPdo.DefaultEntries.ItemAddedRemoved += PdoDefaultEntries_ItemAddedRemoved;
                }
            };
        }
      
        private readonly IPdoSelection _pdoSelection;

        #endregion

        public EntryDisplayInfoProviderRepository<EntryHeaderVM> EntryVmRepository { get; }

        private void UpdateEntriesBySelectedPdo()
        {
            // Clearing every view model first makes entries that left the selection lose their
            // enabled state before the loop re-enables the current ones.
            EntryVmRepository.VMs.ForEach(vm => vm.IsEnabled = false);
            foreach (var entry in SelectedPdoEntries.Select(a => a.Entry).Where(e => e.IsSupported()))
                EntryVmRepository.EntryToVM[entry].IsEnabled = true;
        }

        #region Monitoring Entry Edit (Enabled state)

        private void StartMonitoringEntryEdit(IEnumerable<AppliedEntry> entries)
        {
            foreach (var entry in entries)
                entry.PropertyChanged += Entry_PropertyChanged;
        }

        private void StopMonitoringEntryEdit(IEnumerable<AppliedEntry> entries)
        {
            foreach (var entry in entries)
                entry.PropertyChanged -= Entry_PropertyChanged;
        }

        /// <summary>
        /// Only a change of Entry matters, since it swaps which entry, and so which view model,
        /// this applied entry stands for.
        /// </summary>
        private void Entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppliedEntry.Entry))
                UpdateEntriesBySelectedPdo();
        }
        #endregion

        public IEnumerable<AppliedEntry> SelectedPdoEntries => (_pdoSelection.SelectedPdo?.DefaultEntries).Get();

        /// <summary>
        /// Subscribing added items and unsubscribing removed ones before the recount means a
        /// removed entry no longer triggers updates.
        /// </summary>
        private void PdoDefaultEntries_ItemAddedRemoved(object sender, ItemAddedRemovedEventArgs<AppliedEntry> e)
        {
            StartMonitoringEntryEdit(e.NewItems);
            StopMonitoringEntryEdit(e.OldItems);

            UpdateEntriesBySelectedPdo();
        }
    }
}
