/*
 * Opens ESI databases and imports their devices. Every open path runs through OpenDBCore, which
 * sets the current path and reads the database on a worker thread through AddDevicesFromDB. The
 * import worker then receives the device list. On a failed read the path is cleared; otherwise
 * devices left unselected are recorded as removed and Loaded fires. Before a different database
 * opens, the user is asked whether to close the current one, which runs DBCloser. A built-in
 * database is created empty when its file is missing.
 */
using ESIBase;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using Ookii.Dialogs.Wpf;
using KsLanguage;
using Progress = ESIBase.Progress;

namespace ESIImport
{
	public interface IDBLoader
	{
		Task OpenDBWithDialog(bool showImportItemsSelectionDialog);
		Task<Tuple<bool, ImportInfo>> AddDevicesFromDB(string fileName, bool loadAuxData, bool showImportItemsSelectionDialog);
		Task<CancelAction> OpenUserDB(bool showImportItemsSelectionDialog);
	}

	public class DBLoader : IDBLoader
	{
		ICurrentDBInfo _currentDBInfo;
		ImportWorker _importWorker;
		DBCloser _dBCloser;
		DeviceRemover _deviceRemover;

		public DBLoader(ICurrentDBInfo saver, ImportWorker importWorker, DBCloser dBCloser, DeviceRemover deviceRemover) {
			_currentDBInfo = saver;
			_importWorker = importWorker;
			_dBCloser = dBCloser;
			_deviceRemover = deviceRemover;
		}

		public async Task OpenDBWithDialog(bool showImportItemsSelectionDialog) {
			var fileName = GetDBFileNameWithDialog();
			if (string.IsNullOrEmpty(fileName))
				return;
			await OpenDBCore(fileName, showImportItemsSelectionDialog);
		}

		/// <summary>
		/// Shows a single-file dialog that starts in the default databases folder when that folder
		/// exists. Returns null when ShowDialog gives false or null.
		/// </summary>
		public static string GetDBFileNameWithDialog()
		{
			var openDBDialog = new OpenFileDialog {
				Multiselect = false,
				DefaultExt = "esidb",
				Filter = DBConstants.ESIDB_FILE_FILTER,
				InitialDirectory = Directory.Exists(DBPaths.DEFAULT_ESI_DATABASES_DIR) ? DBPaths.DEFAULT_ESI_DATABASES_DIR : ""
			};
			var result = openDBDialog.ShowDialog();
			if (result == null || !result.Value) {
				return null;
			}
			return openDBDialog.FileName;
		}

		async Task OpenDBCore(string fileName, bool showImportItemsSelectionDialog) {
			// The path is set before loading, so dependants see a database as open during import.
			// It is reset to null if the read fails.
			_currentDBInfo.SaveFileName = fileName;
			var (dbLoaded, importInfo ) = await AddDevicesFromDB(fileName, false, showImportItemsSelectionDialog);
			if (!dbLoaded)
				_currentDBInfo.SaveFileName = null;
			else {
				// Devices the user did not pick in the selection dialog are tracked as removed.
				importInfo.NotSelectedDevices.ForEach(dev => _deviceRemover.RemovedDevices.Add(dev));
				Loaded?.Invoke(fileName);
			}
		}

		/// <summary>
		/// Raised with the database's name once it has been read and imported.
		/// </summary>
		public event Action<string> Loaded;

		static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		// dbLoaded = false if the database could not be read.
		public async Task<Tuple<bool, ImportInfo>> AddDevicesFromDB(string fileName, bool loadAuxData, bool showImportItemsSelectionDialog) {
			// The progress window shows the database folder and an indeterminate bar while the
			// main window is disabled. On a read error it is closed before the message box
			// appears.
			var progress = new Progress();
			progress.CurFile.Text = Path.GetDirectoryName(fileName);
			progress.ProgressBar.IsIndeterminate = true;
			progress.ShowAndDisableMainWindow();

			KSDataHeader etherCATInfos = null;
			try {
				// loadAuxData chooses between a full read and a read without auxiliary data. Both
				// run off the UI thread.
				if (loadAuxData) 
					etherCATInfos = await Task.Run(() => DBReader.ReadFullDB(fileName));
				else 
					etherCATInfos = await Task.Run(() => DBReader.ReadDBWithoutAux(fileName));
			} catch (Exception e) {
				progress.CloseFromCode();
				_logger.Error(e.ToString());
				MessageBox.Show(e.Message);
				return new Tuple<bool, ImportInfo>(false, new ImportInfo());
			}

			// The same progress window is passed on to the import worker.
			var importInfo = await _importWorker.ImportWithDialog(etherCATInfos.EtherCatInfoList, progress, showImportItemsSelectionDialog);

			return new Tuple<bool, ImportInfo>(true, importInfo);
		}

		/// <summary>
		/// Returns true without asking when nothing is open. Otherwise the current database is
		/// closed only when the user confirms with OK, so false means the open database is
		/// untouched.
		/// </summary>
		bool AskIfWantToCloseAndOpenAnotherDB(string dbName = null) {
			if (!_currentDBInfo.IsDBOpened)
				return true;
			if (MessageBox.Show
			($"Do you want to close the current database and open {dbName ?? "another database"}?",
			LAN.ESI_IMPORT_TOOL, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
				return false;
			_dBCloser.CloseDB();
			return true;
		}

		GalaSoft.MvvmLight.Command.RelayCommand _openUserDevicesCommand;
		public RelayCommand OpenUserDevices => _openUserDevicesCommand ?? (_openUserDevicesCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () => {
			await OpenUserDB(true);
		}));

		public async Task<CancelAction> OpenUserDB(bool showImportItemsSelectionDialog)
		{
			// When the user database is already open, this counts as not cancelled and nothing is
			// reloaded.
			if (_currentDBInfo.IsUserDBOpened)
				return CancelAction.False;

			if (!AskIfWantToCloseAndOpenAnotherDB(LAN.USER_DB))
				return CancelAction.True;

			await OpenDB(DBType.UserDevices, showImportItemsSelectionDialog);
			return CancelAction.False;
		}

		GalaSoft.MvvmLight.Command.RelayCommand _openIZDevicesCommand;
		public RelayCommand OpenIZDevicesCommand => _openIZDevicesCommand ?? (_openIZDevicesCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () => {
			if (!AskIfWantToCloseAndOpenAnotherDB(LAN.IZ_DB))
				return;
			await OpenDB(DBType.IZDevices, true);
		}));

		private async Task OpenDB(DBType dbType, bool showImportItemsSelectionDialog) {
			try {
				var dbPath = DBPaths.GetRuntimeESIDBFilePath(dbType);
				// After the user agrees, a missing file is created from an empty device list in
				// the path's parent folder. Choosing Cancel returns without opening anything.
				if (!File.Exists(dbPath)) {
					if (MessageBox.Show(
						dbType == DBType.UserDevices ? LAN.CREATE_USER_DB_QUESTION : LAN.CREATE_IZ_DB_QUESTION, LAN.ESI_IMPORT_TOOL, MessageBoxButton.OKCancel)
							== MessageBoxResult.Cancel)
						return;

					DBSaver.SaveDBAndRemoveDeviceAuxData(
						new List<EtherCATInfo>(),
						Directory.GetParent(dbPath).FullName,
						null,
						null);
				}
				await OpenDBCore(dbPath, showImportItemsSelectionDialog);
			} catch (Exception e) {
				_logger.Error(e.ToString());
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Opens the named database once the user agrees to close the open one.
		/// </summary>
		public async Task OpenDB(string fileName) {
			if (!AskIfWantToCloseAndOpenAnotherDB(Path.GetFileName(fileName))) return;
			await OpenDBCore(fileName, true);
		}

		GalaSoft.MvvmLight.Command.RelayCommand _openESIDBCommand;
		public RelayCommand OpenESIDBCommand => _openESIDBCommand ?? (_openESIDBCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () => {
			if (!AskIfWantToCloseAndOpenAnotherDB()) return;
			await OpenDBWithDialog(true);
		}));
	}
}
