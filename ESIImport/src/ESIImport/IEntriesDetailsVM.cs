using RennoLix.KINGSTAR.AppCore;
using GalaSoft.MvvmLight.Command;

namespace ESIImport
{
    /// <summary>
    /// Contract for the details page view model that edits the list of mapped entries and keeps
    /// that list and its edit view models in the same order.
    /// </summary>
    public interface IEntriesDetailsVM
    {
        /// <summary>
        /// View model for edit info
        /// </summary>
        IEditableInfo EditableInfo { get; set; }
        /// <summary>
        /// Collection of edit vm
        /// </summary>
        SmartCollection<EntryEditVM> EntryEditVMs { get; }
        /// <summary>
        /// Command object to move the focus to the selected entry from the list of mapped entries in the details page
        /// </summary>
        RelayCommand<object> EditCommand { get; }
        /// <summary>
        /// Command object to remove the selected entry from the list of mapped entries in the details page
        /// </summary>
        RelayCommand<object> RemoveCommand { get; }
        /// <summary>
        /// Retrieves the selected entry and add it to the list of the mapped entries in the details page.
        /// Also sets the focus to the entry just added.
        /// </summary>
        /// <returns></returns>
        CancelAction AddEntry();
        /// <summary>
        /// Applies the new order from the list of entries to the list of mapped entries in the details page,
        /// keeps the focus current
        /// </summary>
        void SortAppliedEntriesByEditVMs();
        /// <summary>
        /// Edit status of the entries shown in the details page.
        /// </summary>
        EntriesEditStatusVM EntriesEditStatusVM { get; }
    }
}
