/*
 * Deletes the selected device or module from the import list after a yes/no confirmation, and
 * updates the related bookkeeping. For a device, its vendor, product and revision are added to
 * RemovedDevices, which Saver passes to the database save. The device is also dropped from the
 * selection history. For both kinds, matching entries leave the static master file list, the
 * selection is cleared, and the tree's search filter is reapplied so the view is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using ESIBase;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;

namespace ESIImport
{
    public class DeviceRemover
    {
        /// <summary>
        /// Collects the ids of devices removed through this object and is never cleared here; as a
        /// set, it records a repeated id only once.
        /// </summary>
        public HashSet<ESIDeviceId> RemovedDevices { get; } = new HashSet<ESIDeviceId>();

        private readonly IImportListOwner _importListOwner;
        private readonly TreeBuilder _treeBuilder;
        private readonly Selection _selection;

        public DeviceRemover(IImportListOwner importListOwner, TreeBuilder treeBuilder, Selection selection)
        {
            _importListOwner = importListOwner;
            _treeBuilder = treeBuilder;
            _selection = selection;
        }

        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RelayCommand _removeCommand;
        public RelayCommand RemoveCommand
        {
            get
            {
                return _removeCommand ?? (_removeCommand = new RelayCommand(() =>
                {
                    string targetName = null;

                    if (_selection.CurrentDevice != null)
                    {
                        // The prompt label is the name followed by the revision in UI hex text, in
                        // the form Name (revision X).
                        targetName = _selection.CurrentDevice.Name + " (revision " + _selection.CurrentDevice.Type.RevisionNo.ToUiHexText() + ")";
                    }
                    else if (_selection.CurrentModule != null)
                    {
                        targetName = _selection.CurrentModule.Name;
                    }
                    else
                    {
                        // If neither a device nor a module is selected, no prompt is shown.
                        return;
                    }

                    var result = MessageBox.Show("Are you sure you want to delete " + targetName + "?",
                                                 LAN.ESI_IMPORT_TOOL,
                                                 MessageBoxButton.YesNo,
                                                 MessageBoxImage.Question);

                    if (result != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    if (_selection.CurrentDevice != null)
                    {
                        RemoveCurrentDevice();
                    }
                    if (_selection.CurrentModule != null)
                    {
                        RemoveCurrentModule();
                    }
                }));
            }
        }

        private void RemoveCurrentDevice()
        {
            // The owning description is found by object containment, and the first match wins.
            var ecatInfo = _importListOwner.ImportList.FirstOrDefault(ecat => ecat.Devices.Contains(_selection.CurrentDevice));
            if (ecatInfo == null)
            {
                // The null-conditional accesses keep this log line from throwing while it reports
                // the lookup failure.
                _logger.Error("Cannot find container ecatInfo for device " + _selection.CurrentDevice?.Name + " " + _selection.CurrentDevice?.Type?.ProductCode.ToUiHexText() + " " + _selection.CurrentDevice?.Type?.RevisionNo.ToUiHexText());
                // Depending on the build, this throws; otherwise the removal is abandoned after
                // logging.
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            // The selection still refers to the removed device here, because the id and history
            // updates below read CurrentDevice.
            ecatInfo.Descriptions.Devices.Device.Remove(_selection.CurrentDevice);

            // remove from master list
            var deviceId = new ESIDeviceId(ecatInfo.Vendor.Id, _selection.CurrentDevice.Type.ProductCode, _selection.CurrentDevice.Type.RevisionNo);
            // The vendor part of the id comes from the containing description, not from the
            // device.
            RemovedDevices.Add(deviceId);
            _selection.DevicesEverSelected.Remove(_selection.CurrentDevice);

            // Clearing the selection must come after the id is built and the history is updated,
            // or those steps would read null.
            _selection.CurrentDevice = null;
            // ToList materialises the matches first, so the list is not modified while the query
            // is still enumerating it.
            TreeBuilder.MasterAddFileList.Where(item => item.VendorId == deviceId.Vendor && item.ProductId == deviceId.Product && item.Revision == deviceId.Revision)
                                          .ToList()
                                          .ForEach(item => TreeBuilder.MasterAddFileList.Remove(item));
            // Reapplying a null filter rebuilds the tree without the removed entries.
            _treeBuilder.ApplySearchFilter(null);
        }

        private void RemoveCurrentModule()
        {
            // Module removal mirrors device removal, but it records nothing in RemovedDevices and
            // leaves the selection history alone.
            var ethercatInfo = _importListOwner.ImportList.FirstOrDefault(ecat => ecat.Modules.Contains(_selection.CurrentModule));
            if (ethercatInfo == null)
            {
                // Unlike the device path, a missing container is not logged.
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            ethercatInfo.Descriptions.Modules.Module.Remove(_selection.CurrentModule);

            // remove from master list
            uint targetModuleId = _selection.CurrentModule.Type.ModuleIdent;

            // ModuleIdent was captured beforehand because the selection is cleared here; master
            // list entries are matched on vendor id and on a ProductId equal to that ident.
            _selection.CurrentModule = null;
            TreeBuilder.MasterAddFileList.Where(item => item.VendorId == ethercatInfo.Vendor.Id && item.ProductId == targetModuleId)
                                          .ToList()
                                          .ForEach(item => TreeBuilder.MasterAddFileList.Remove(item));
            _treeBuilder.ApplySearchFilter(null);
        }
    }
}
