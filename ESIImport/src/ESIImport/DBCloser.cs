/*
 * Resets all state tied to an open database: the current path, the import list, the selection, the
 * removed-device list, the builder's static dictionaries and master file list. It then applies an
 * empty search filter so the tree shows the cleared data. The UI reaches this through a lazily
 * created command.
 */
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace ESIImport
{
	public class DBCloser
	{
		ICurrentDBInfo _currentDBInfo;
		ImportListOwner _importListOwner;
		TreeBuilder _treeBuilder;
		Selection _selection;
		DeviceRemover _deviceRemover;

		public DBCloser(ICurrentDBInfo currentDBInfo, ImportListOwner importListOwner,
			TreeBuilder treeBuilder, Selection selection, DeviceRemover deviceRemover) {
			_currentDBInfo = currentDBInfo;
			_importListOwner = importListOwner;
			_treeBuilder = treeBuilder;
			_selection = selection;
			_deviceRemover = deviceRemover;
		}

		public void CloseDB() {
			_currentDBInfo.SaveFileName = null;
			_importListOwner.ImportList.Clear();
			_selection.Clear();
			_deviceRemover.RemovedDevices.Clear();

			ImportItemsBuilder.ClearDictionaries();

			TreeBuilder.MasterAddFileList.Clear();

			_treeBuilder.ApplySearchFilter(null);
		}

		GalaSoft.MvvmLight.Command.RelayCommand _closeDBCommand;
		public RelayCommand CloseDBCommand => _closeDBCommand ?? (_closeDBCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => {
			CloseDB();
		}));
	}
}
