/*
 * Imports EtherCATInfo items with a progress dialog, showing an item-selection dialog unless told
 * not to, and returns ImportInfo.
 */
using ESIParser;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ESIBase {
	public interface IImportWorker {
		Task<ImportInfo> ImportWithDialog(IList<EtherCATInfo> importList, Progress progressDialog, bool showImportItemsSelectionDialog = true);
	}
}
