using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ESIImport
{
    /// <summary>
    /// Contract to provide device database loading operation
    /// </summary>
    public interface IDBLoader
    {

        /// <summary>
        /// the builtin db is opened, and the mainwindow returns to its initial state.
        /// </summary>
        Task OpenDBWithDialog(bool showImportItemsSelectionDialog);

        /// <summary>
        /// A new designated user database is opened. 
        /// </summary>
        Task<CancelAction> OpenUserDB(bool showImportItemsSelectionDialog);

        /// <summary>
        /// Results of adding devices from a database.
        /// First item: true if loading operation succeen; false if user cancelled loading operation
        /// Second item: result of loading db
        /// </summary>
        Task<Tuple<bool, ImportInfo>> AddDevicesFromDB(string fileName, bool loadAuxData, bool showImportItemsSelectionDialog);
    }
}
