using ESIParser43;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ESIBase43
{
    /// <summary>
    /// Returns a task, so callers await the import rather than blocking the UI thread while the
    /// dialog is shown.
    /// </summary>
    public interface IImportWorker
    {
        /// <summary>
        /// Отображает список устройств с помощью <see cref="ESICL43.Adding"/>.
        /// Импортирует устройства, выбранные пользователем.
        /// </summary>
        Task<ImportInfo> ImportWithDialog(IList<EtherCATInfo> importList, Progress progressDialog, bool showImportItemsSelectionDialog = true);
    }
}
