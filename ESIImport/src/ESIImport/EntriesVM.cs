using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// Represent the entries that in the PDO assignment tab
    /// </summary>
    public class EntriesVM : PropertyChangedBase
    {
        /// <summary>
        /// Provides the currently selected PDO, whose correction list decides which entry view
        /// models are enabled.
        /// </summary>
        private readonly IPdoSelection _pdoSelection;

        public EntriesVM(IPdoSelection pdoSelection, EntryVmOwner<EntryHeaderVM> entryVmOwner)
        {
            _pdoSelection = pdoSelection;
            EntryVmOwner = entryVmOwner;
            SyncIncludedEntriesByCorrectedEntries();
        }

        public EntryVmOwner<EntryHeaderVM> EntryVmOwner { get; }

        /// <summary>
        /// Monitor the included entries in the correction tab and use it to update the entries status in PDO assignment
        /// </summary>
        private void SyncIncludedEntriesByCorrectedEntries()
        {
            // Handle the already selected PDO when opening an ESI file.
            if (_pdoSelection.SelectedPdo != null)
            {
                // Entries already corrected on the initially selected PDO must be enabled before
                // listening, because only later additions and removals raise events.
                HandleCorrectedItemsChanged(_pdoSelection.SelectedPdo.EntriesCorrection, true);
                _pdoSelection.SelectedPdo.EntriesCorrection.ItemAddedRemoved += EntriesCorrection_ItemAddedRemoved;
            }

            // Update the entries status when the PDO is changed
            _pdoSelection.SelectedPdoChanged += e =>
            {
                if (e.OldPdo != null)
                {
                    // Entries corrected on the PDO being left are disabled and its handler
                    // detached, so that PDO's later changes no longer affect the view.
                    HandleCorrectedItemsChanged(e.OldPdo.EntriesCorrection, false);
                    e.OldPdo.EntriesCorrection.ItemAddedRemoved -= EntriesCorrection_ItemAddedRemoved;
                }

                if (e.NewPdo != null)
                {
                    HandleCorrectedItemsChanged(e.NewPdo.EntriesCorrection, true);
                    e.NewPdo.EntriesCorrection.ItemAddedRemoved += EntriesCorrection_ItemAddedRemoved;
                }
            };
        }

        /// <summary>
        /// Update the entries status when the corrected entries are changed
        /// </summary>
        private void EntriesCorrection_ItemAddedRemoved(object sender, ItemAddedRemovedEventArgs<CorrectedEntry> e)
        {
            // New items are applied before old ones, so an entry that is both added and removed in
            // one event ends up disabled.
            HandleCorrectedItemsChanged(e.NewItems, true);
            HandleCorrectedItemsChanged(e.OldItems, false);
        }

        /// <summary>
        /// Update the entries status based on the correction information
        /// </summary>
        /// <param name="entries">the correction information</param>
        /// <param name="isEnabled"> the flag to determine if the related entries should be set to enable or disable</param>
        private void HandleCorrectedItemsChanged(IEnumerable<CorrectedEntry> entries, bool isEnabled)
        {
            // Unsupported entries are skipped. Every supported entry must have a view model,
            // because the indexer throws on a missing key.
            foreach (var entry in from d in entries select d.Entry into e where e.IsSupported() select e)
            {
                EntryVmOwner.EntryToVM[entry].IsEnabled = isEnabled;
            }
        }
    }
}
