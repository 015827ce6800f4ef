/*
 * Adds devices either from another database file or from ESI XML files. Both paths first get
 * source files from a dialog. When no database is open, they ask where the devices should go, and
 * may open the user database before importing. Exceptions are logged and shown in a message box.
 */
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using log4net;
using System.Reflection;

namespace ESIImport
{
	public class DeviceAdder
	{
		public DeviceAdder(
			IESILoader eSIFileLoader,
			 IDBLoader dBLoader,
			 IImportWorker importWorker,
			 ICurrentDBInfo currentDBInfo,
			 IAddDeviceDestinationDialogService addDeviceDestinationDialogService,
			 INewDeviceConfigDialogService newDeviceConfigDialogService)
		{
			_ESIFileLoader = eSIFileLoader;
			_dBLoader = dBLoader;
			_importWorker = importWorker;
			_currentDBInfo = currentDBInfo;
			_addDeviceDestinationDialogService = addDeviceDestinationDialogService;
			_newDeviceConfigDialogService = newDeviceConfigDialogService;
		}

		static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		GalaSoft.MvvmLight.Command.RelayCommand _addFromESICommand;
		public RelayCommand AddFromESICommand => _addFromESICommand ?? (_addFromESICommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () => {
			await AddFromESIWithDialog();
		}));
		public async Task AddFromDBWithDialog() {
			try {
				var dbFile = DBLoader.GetDBFileNameWithDialog();
				if (string.IsNullOrEmpty(dbFile)) return;
				// Cancel in the destination dialog, or declining to close for the user database,
				// stops before any import.
				if (await OpenUserDBIfNoDBOpenedAndRequested() == CancelAction.True) return;
				// loadAuxData is true here, so auxiliary data is read along with the devices.
				await _dBLoader.AddDevicesFromDB(dbFile, true, true);
			} catch (Exception e) {
				_logger.Error(e);
				MessageBox.Show(e.Message);
			}
		}

		public async Task AddFromESIWithDialog(string[] fileNames = null)
		{
			try {
				// Names passed by the caller skip the dialog. A cancelled dialog yields an empty
				// array, which returns here.
				fileNames = fileNames ?? GetXmlFileNamesWithDialog();
				if (fileNames.IsEmpty()) return;
				if (await OpenUserDBIfNoDBOpenedAndRequested() == CancelAction.True) return;
				var loadResult = await _ESIFileLoader.LoadESIorKESI(fileNames);
				// Both parts of the load result go to the import worker with the selection dialog.
				// The new-device configuration dialog opens only when at least one device was
				// selected.
				var importInfo = await _importWorker.ImportWithDialog(loadResult.Item1, loadResult.Item2, true);
				if (importInfo.SelectedDevices.Any()) {
					_newDeviceConfigDialogService.ShowDialog();
				}
			} catch (Exception e) {
				_logger.Error(e);
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Asks nothing when a database is already open. NewDB continues without opening anything.
		/// UserDB opens the user database without the selection dialog and passes its cancel result
		/// through. Any other value calls KDebugger.ThrowExceptionIfDebugOrUnitTest and then
		/// continues as not cancelled.
		/// </summary>
		async Task<CancelAction> OpenUserDBIfNoDBOpenedAndRequested()
		{
			if (_currentDBInfo.IsDBOpened)
				return CancelAction.False;
			switch (_addDeviceDestinationDialogService.AskAddDeviceDestination()) {
				case AddDeviceDestination.Cancel:
					return CancelAction.True;
				case AddDeviceDestination.NewDB:
					return CancelAction.False;
				case AddDeviceDestination.UserDB:
					return await _dBLoader.OpenUserDB(false);
				default:
					KDebugger.ThrowExceptionIfDebugOrUnitTest();
					return CancelAction.False;
			}
		}
		
		/// <summary>
		/// Multi-select dialog for XML files that starts on the desktop. Returns an empty array,
		/// not null, on cancel.
		/// </summary>
		string[] GetXmlFileNamesWithDialog() {
			var openXMLDialog = new OpenFileDialog {
				Multiselect = true,
				DefaultExt = "xml",
				Filter = "ESI files (*.xml)|*.xml|All files (*.*)|*.*",
				InitialDirectory = Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop))
					? Environment.GetFolderPath(Environment.SpecialFolder.Desktop) : ""
			};
			var ofdResult = openXMLDialog.ShowDialog();
			if (ofdResult == null || !ofdResult.Value)
				return new string[0];

			return openXMLDialog.FileNames;
		}

		ICurrentDBInfo _currentDBInfo;
		ESIBase.IESILoader _ESIFileLoader;
		IDBLoader _dBLoader;
		ESIBase.IImportWorker _importWorker;
		IAddDeviceDestinationDialogService _addDeviceDestinationDialogService;
		INewDeviceConfigDialogService _newDeviceConfigDialogService;

		GalaSoft.MvvmLight.Command.RelayCommand _addFromDBCommand;
		public RelayCommand AddFromDBCommand => _addFromDBCommand ?? (_addFromDBCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () => {
			await AddFromDBWithDialog();
		}));
	}
}
