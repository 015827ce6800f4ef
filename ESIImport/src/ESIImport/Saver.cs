/*
 * Saves the import list to an ESI database and exports selected descriptions to an XML file, each
 * started through a lazily created command. Before a save, PDO mapping results are recomputed for
 * the devices the user has touched. The target path is then taken from the current DB info or from
 * a dialog. The save receives the device ids collected by DeviceRemover and, on save-as, the
 * previous database directory. Export can optionally refresh mappings, restores aux data from the
 * current database for serialization, and strips it again afterwards. A successful save raises
 * Saved with the path.
 */
using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class Saver : PropertyChangedBase
    {
        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public Saver(ICurrentDBInfo currentDBInfo, IImportListOwner importListOwner, DeviceRemover deviceRemover, Selection selection)
        {
            _currentDBInfo = currentDBInfo;
            _importListOwner = importListOwner;
            _deviceRemover = deviceRemover;
            _selection = selection;
        }
        private readonly ICurrentDBInfo _currentDBInfo;
        private readonly IImportListOwner _importListOwner;
        private readonly DeviceRemover _deviceRemover;
        private readonly Selection _selection;

        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(() => SaveWithDialog(saveToAnotherPlace: false)));
            }
        }

        private RelayCommand _saveAsCommand;
        public RelayCommand SaveAsCommand
        {
            get
            {
                return _saveAsCommand ?? (_saveAsCommand = new RelayCommand(() => SaveWithDialog(saveToAnotherPlace: true)));
            }
        }

        private enum FileFormat
        {
            DB,
            Xml,
        }

        public void SaveWithDialog(bool saveToAnotherPlace)
        {
            // This runs before the target is chosen, so the selection history is cleared even if
            // the file dialog is then cancelled.
            UpdateMappingResultBeforeSaving(updateAllDevices: false);

            // A dialog is shown when there is no valid current file name or when saving elsewhere;
            // otherwise the current name is reused silently.
            string targetFileName = (!_currentDBInfo.ValidSaveFileName || saveToAnotherPlace) ? GetDBFileNameWithDialog() : _currentDBInfo.SaveFileName;
            if (string.IsNullOrEmpty(targetFileName))
            {
                return;
            }

            try
            {           
                Mouse.OverrideCursor = Cursors.Wait;
                // The last argument is the old database directory only on save-as with a valid
                // existing name, and null in every other case.
                DBSaver.SaveDBAndRemoveDeviceAuxData(_importListOwner.ImportList, DBPaths.GetDBDir(targetFileName), _deviceRemover.RemovedDevices, saveToAnotherPlace ? (_currentDBInfo.ValidSaveFileName ? DBPaths.GetDBDir(_currentDBInfo.SaveFileName) : null) : null);
                // The stored name changes only after the save returns without throwing, so a
                // failed save keeps the previous target.
                _currentDBInfo.SaveFileName = targetFileName;
                Saved?.Invoke(targetFileName);
            }
            catch (Exception e)
            {
                // The wait cursor is reset before the message box appears; the reset after the try
                // also runs on success.
                Mouse.OverrideCursor = null;
                _logger.Error(e.ToString());

                MessageBox.Show(e.Message);
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Raised with the database's name once it has been saved.
        /// </summary>
        public event Action<string> Saved;

        private RelayCommand _exportToKESICommand;
        public RelayCommand ExportToKESICommand
        {
            get
            {
                return _exportToKESICommand ?? (_exportToKESICommand = new RelayCommand(() => ExportToKESI(_importListOwner.ImportList, updateAllDevices: true)));
            }
        }

        private RelayCommand _exportSelectedToKESICommand;
        public RelayCommand ExportSelectedToKESICommand
        {
            get
            {
                return _exportSelectedToKESICommand ?? (_exportSelectedToKESICommand = new RelayCommand(() => ExportToKESI(new List<EtherCATInfo>() { GetSelectedEcatInfo(_selection) }, updateAllDevices: false)));
            }
        }
        public void ExportToKESI(IList<EtherCATInfo> eactInfoList, bool updateAllDevices)
        {
            // For the selected-items export the list always holds one entry, so this message
            // appears only for an empty full export.
            if (!eactInfoList.Any())
            {
                MessageBox.Show("No devices to export");
                return;
            }

            // The mapping update prompt is skipped when the descriptions contain only modules.
            var hasDevice = eactInfoList.SelectMany(info => info.Devices).Any();
            if (hasDevice && MessageBox.Show("Update PDO mapping result by UI before export?", "Update before export", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // A full export updates every device in the import list; a selected export updates
                // the history plus the current device.
                UpdateMappingResultBeforeSaving(updateAllDevices);
            }

            string targetFileName = GetXmlFileNameWithDialog();
            if (string.IsNullOrEmpty(targetFileName))
            {
                return;
            }

            try
            {
                // Aux data is restored only when a valid database file is known; the devices it
                // returns are stripped again after serialization, but that loop is not reached if
                // serialization throws.
                var list = _currentDBInfo.ValidSaveFileName ? AuxDataRemover.RestoreDeviceAuxData(eactInfoList, _currentDBInfo.SaveFileName) : Enumerable.Empty<DeviceType>();
                KESISerializer.SerializeToXmls(eactInfoList, targetFileName);

                foreach (DeviceType dev in list)
                {
                    AuxDataRemover.RemoveAuxData(dev);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);

                MessageBox.Show(e.Message);
            }
        }

        private void UpdateMappingResultBeforeSaving(bool updateAllDevices)
        {
            // Union removes duplicates, so a current device that is already in the history is
            // updated once; a null current device is filtered out below.
            IEnumerable<DeviceType> deviceList = updateAllDevices ? _importListOwner.ImportList.SelectMany(i => i.Devices) : _selection.DevicesEverSelected.Union(new[] { _selection.CurrentDevice });

            deviceList
                .Where(dev => dev != null)
                .ForEach(dev =>
                {
                    ProcessDataMappingResultUpdater.UpdateMappingResult(dev.KS, dev, dev.Mailbox?.CoE);
                });

            // The history is reset, so the next partial update covers only devices selected after
            // this point.
            _selection.DevicesEverSelected.Clear();
        }

        private static string GetDBFileNameWithDialog()
        {
            var saveDBDialogue = new SaveDBDialogue();
            var vm = new SaveDBDialogueVM(null);
            saveDBDialogue.DataContext = vm;
            saveDBDialogue.Owner = DefaultKMessageBoxService.GetActiveWindow;
            saveDBDialogue.ShowDialog();

            // A null or empty path signals cancellation to SaveWithDialog.
            return vm.ESIDBPath;
        }

        private static string GetXmlFileNameWithDialog()
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog()
            {
                InitialDirectory = System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)) ?
                                   Environment.GetFolderPath(Environment.SpecialFolder.Desktop) : "",
                FileName = "Devices",
                DefaultExt = ".xml",
                Filter = "EtherCAT Slave Information (.xml)|*.xml"
            };
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool that is true only when the user confirms a file.
            if (result.Value)
            {
                return dialog.FileName;
            }
            else
            {
                return null;
            }
        }

        private EtherCATInfo GetSelectedEcatInfo(Selection selection)
        {
            // First throws if no import entry has the current vendor id; the wrapper reuses that
            // entry's vendor object.
            var retVal = new EtherCATInfo()
            {
                Vendor = _importListOwner.ImportList.First(a => a.Vendor.Id == selection.CurrentVendor).Vendor,
                Descriptions = new Description()
                {
                    Devices = new Devices() { Device = new System.Collections.ObjectModel.ObservableCollection<DeviceType>() },
                    Modules = new Modules() { Module = new System.Collections.ObjectModel.ObservableCollection<ModuleType>() }
                }
            };

            // A selected device takes precedence over a module; with neither selected, both
            // collections stay empty.
            if (selection.CurrentDevice != null)
                retVal.Descriptions.Devices.Device.Add(selection.CurrentDevice);
            else if (selection.CurrentModule != null)
                retVal.Descriptions.Modules.Module.Add(selection.CurrentModule);

            return retVal;
        }
    }
}
