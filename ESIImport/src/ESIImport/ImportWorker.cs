/*
 * Merges parsed EtherCAT device descriptions into the owner's import list and rebuilds the main
 * tree. ImportWithDialog builds import items on a worker thread, then each selected item goes
 * through AddDevice or AddModule. Unknown entries are appended at once, while ones already present
 * (same vendor id and product code plus revision, or same module ident) are queued as
 * replacements. ReplaceExistingIfRequested must run after that loop because it consumes both
 * queues, applies or declines each replacement and prunes declined items before the tree is built.
 * The result lists imported device ids and device ids left out.
 */
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DeviceType = ESIParser.DeviceType;
using Progress = ESIBase.Progress;

namespace ESIImport {
    public class ImportWorker : IImportWorker {
        /// <summary>
        /// Owns the ImportList that AddDevice, AddModule and the replacements edit in place.
        /// </summary>
        private readonly IImportListOwner _importListOwner;
        private readonly TreeBuilder _treeBuilder;
        private readonly ICurrentDBInfo _currentDBInfo;
        /// <summary>
        /// Filled during one import run and cleared at the start of the next; each entry waits for
        /// its Replace flag.
        /// </summary>
        private readonly List<DeviceReplacement> _deviceReplacements = new List<DeviceReplacement>();
        private readonly List<ModuleReplacement> _moduleReplacements = new List<ModuleReplacement>();

        public ImportWorker(IImportListOwner importListOwner, TreeBuilder treeBuilder, ICurrentDBInfo saver) {
            _importListOwner = importListOwner;
            _treeBuilder = treeBuilder;
            _currentDBInfo = saver;
        }

        public async Task<ImportInfo> ImportWithDialog(IList<EtherCATInfo> newImports, Progress progressDialog, bool showImportItemsSelectionDialog = true) {
            if (progressDialog != null)
                progressDialog.CurFile.Text = "Building user interface";
            _deviceReplacements.Clear();
            _moduleReplacements.Clear();
            List<ImportItem> importItems = null;
            // The await resumes on the caller's synchronization context, which the dialogs and
            // Mouse.OverrideCursor that follow need when this is called from the UI thread.
            await Task.Run(() => importItems = ImportItemsBuilder.BuildImportItems(newImports));
            // The progress window is closed before any modal dialog opens.
            progressDialog?.CloseFromCode();

            var importInfo = ImportItemsAndBuildTree(newImports, importItems, showImportItemsSelectionDialog);
            UpdateSaveFileNameWhenDeviceAdded();
            return importInfo;
        }

        private ImportInfo ImportItemsAndBuildTree(IList<EtherCATInfo> newImports, IList<ImportItem> allImportItems, bool showImportItemsSelectionDialog) {

            bool IsDevice(ImportItem item) => item.Tag is DeviceType;
            ESIDeviceId GetESIDeviceId(ImportItem item) => new ESIDeviceId(item.VendorId, item.ProductId, item.Revision);


            // With no items there is no dialog, no tree rebuild and an empty result.
            if (!allImportItems.Any())
                return new ImportInfo();

            IList<ImportItem> importItems = allImportItems;
            // Without the selection dialog every item is imported and existing entries are
            // overwritten without asking.
            var dontPromptForOverwrite = true;
            if (showImportItemsSelectionDialog)
                (importItems, dontPromptForOverwrite) = SelectItemsToImportWithDialog(allImportItems);

            foreach (var item in importItems) {
                // Items whose type is neither 1 nor 2 are skipped here but still passed to the
                // tree builder.
                if (item.ItemType == 1)
                    AddDevice(item, newImports);
                else if (item.ItemType == 2)
                    AddModule(item, newImports);
            }
            ReplaceExistingIfRequested(dontPromptForOverwrite, importItems);
            try {
                Mouse.OverrideCursor = Cursors.Wait;
                // Now we have a Master list which contains all devices and modules to be added to the main tree
                _treeBuilder.BuildMainTree(importItems);
            }
            finally { Mouse.OverrideCursor = null; }
            // Declined replacements were removed from importItems, so they land in the second
            // list: with three device items, all selected and one replacement declined, two ids
            // are reported imported and one left out.
            return new ImportInfo(importItems.Where(IsDevice).Select(GetESIDeviceId), allImportItems.Where(IsDevice).Except(importItems).Select(GetESIDeviceId));
        }

        private static (ObservableCollection<ImportItem> itemsToBeImported, bool dontPromptForOverwrite) SelectItemsToImportWithDialog(IEnumerable<ImportItem> allImportItems) {
            var dlg = new ESIImportDialog {
                Owner = Application.Current.MainWindow
            };
            foreach (var item in allImportItems) {
                dlg.MasterList.Add(item);
            }
            // ShowDialog returns a nullable bool, so both false and null count as cancel.
            if (dlg.ShowDialog() != true)
                return (new ObservableCollection<ImportItem>(), false);
            return (itemsToBeImported: dlg.ItemsToBeImported, dontPromptForOverwrite: dlg.DontPromptForOverwrite);
        }

        private void AddDevice(ImportItem item, IList<EtherCATInfo> newImports) {
            // Only the first entry with a matching vendor id is searched for an existing device.
            var existingInfo = _importListOwner.ImportList.FirstOrDefault(info => info.Vendor?.Id == item.VendorId);
            var sameDevice = Utils.Get(existingInfo?.Devices).FirstOrDefault(dev => dev?.Type?.ProductCode == item.ProductId && dev?.Type?.RevisionNo == item.Revision);
            var (newEcat, newDevice) = GetNewVendorAndDevice(item, newImports);
            // A vendor not yet in the list gets a new entry that copies the source file's
            // reference, vendor and version but none of its devices; the new device is added
            // below.
            EtherCATInfo ecatInfo = existingInfo ?? new EtherCATInfo { InfoReference = newEcat.InfoReference, Vendor = newEcat.Vendor, Version = newEcat.Version };
            if (existingInfo == null)
                _importListOwner.ImportList.Add(ecatInfo);
            ecatInfo.CreateDeviceListIfNull();

            if (sameDevice != null) { // this device already exists -> we replace it
                // The existing device is left in place for now; whether it is swapped is settled
                // in ReplaceExistingIfRequested.
                _deviceReplacements.Add(new DeviceReplacement(ecatInfo, sameDevice, newDevice, item));
            } else { // if not, we want to add it if the user wishes so.
                ecatInfo.Descriptions.Devices.Device.Add(newDevice);
            }
        }

        private void AddModule(ImportItem item, IList<EtherCATInfo> newImports) {
            var existingInfo = _importListOwner.ImportList.FirstOrDefault(info => info.Vendor?.Id == item.VendorId);
            // Modules are matched by module ident alone, unlike devices, which also compare the
            // revision.
            var sameModule = Utils.Get(existingInfo?.Modules).FirstOrDefault(mod => mod.Type.ModuleIdent == item.ProductId);
            var (newEcat, newModule) = GetNewVendorAndModule(item, newImports);
            EtherCATInfo ecatInfo = existingInfo ?? new EtherCATInfo { InfoReference = newEcat.InfoReference, Vendor = newEcat.Vendor, Version = newEcat.Version };
            if (existingInfo == null)
                _importListOwner.ImportList.Add(ecatInfo);
            ecatInfo.CreateModuleListIfNull();

            if (sameModule != null) { // this module already exists -> we replace it
                _moduleReplacements.Add(new ModuleReplacement(ecatInfo, sameModule, newModule, item));
            } else { // if not, we want to add it if the user wishes so.
                ecatInfo.Descriptions.Modules.Module.Add(newModule);
            }
        }

        /// <summary>
        /// Returns the first device in the freshly parsed files with the item's vendor id, product
        /// code and revision, or a pair of nulls when none matches.
        /// </summary>
        private static (EtherCATInfo newEcat, DeviceType newDevice) GetNewVendorAndDevice(ImportItem targetItem, IList<EtherCATInfo> ecatInfoList) {
            foreach (var info in ecatInfoList.Where(info => info.Vendor?.Id == targetItem.VendorId)) {
                foreach (var dev in Utils.Get(info?.Devices)) {
                    if (dev.Type.ProductCode == targetItem.ProductId && dev.Type.RevisionNo == targetItem.Revision) {
                        return (newEcat: info, newDevice: dev);
                    }
                }
            }
            return (newEcat: null, newDevice: null);
        }

        private static (EtherCATInfo newEcat, ModuleType newModule) GetNewVendorAndModule(ImportItem targetItem, IList<EtherCATInfo> ecatInfoList) {
            foreach (var info in ecatInfoList.Where(info => info.Vendor?.Id == targetItem.VendorId)) {
                foreach (var mod in Utils.Get(info?.Modules)) {
                    if (mod.Type.ModuleIdent == targetItem.ProductId) {
                        return (newEcat: info, newModule: mod);
                    }
                }
            }
            return (newEcat: null, newModule: null);
        }

        private void UpdateSaveFileNameWhenDeviceAdded() {
            // Once the list holds anything and no save name is set, a temporary name is assigned;
            // this also happens when the list was already non-empty before this run.
            if (_currentDBInfo.NoSaveFileName && _importListOwner.ImportList.Any()) {
                _currentDBInfo.SaveFileName = CurrentDBInfo.TMP_SAVE_FILE_NAME;
            }
        }

        private void ReplaceExistingIfRequested(bool dontPromptForOverwrite, IList<ImportItem> itemsToImport) {
            // With no duplicates there is nothing to confirm, and itemsToImport stays as selected.
            if (!_deviceReplacements.Any() && !_moduleReplacements.Any())
                return;

            if (dontPromptForOverwrite) {
                _deviceReplacements.ForEach(a => a.Replace = true);
                _moduleReplacements.ForEach(a => a.Replace = true);
            } else { //Select componenets for replace.
                var selectDialog = new SelectReplacementDialog();
                var replaceVM = new SelectReplacementDialogVM(_deviceReplacements, _moduleReplacements);
                selectDialog.DataContext = replaceVM;
                selectDialog.Owner = Application.Current.MainWindow;
                // The dialog's result is not checked; the Replace flags as left by the view model
                // decide what follows.
                selectDialog.ShowDialog();
            }

            var deviceItems = new List<ImportItem>();
            var moduleItems = new List<ImportItem>();
            // Copying the static master list into two typed lists first lets the loops below
            // remove from MasterAddFileList without changing a collection they are enumerating.
            foreach (var item in TreeBuilder.MasterAddFileList) {
                if (item.ItemType == 1)
                    deviceItems.Add(item);
                if (item.ItemType == 2)
                    moduleItems.Add(item);
            }

            _deviceReplacements.Where(dev => dev.Replace).ForEach(replacement => {
                // The old device is swapped for the newly parsed one inside the same EtherCATInfo,
                // then master-list items with the old device's keys are dropped.
                replacement.EcatInfo.Descriptions.Devices.Device.Remove(replacement.Existing);
                replacement.EcatInfo.Descriptions.Devices.Device.Add(replacement.NewlyImported);
                deviceItems.Where(item =>
                    item.VendorId == replacement.EcatInfo.Vendor.Id &&
                    item.ProductId == replacement.Existing.Type.ProductCode &&
                    item.Revision == replacement.Existing.Type.RevisionNo)
                .ForEach(item => {
                    TreeBuilder.MasterAddFileList.Remove(item);
                });
            });

            _moduleReplacements.Where(mod => mod.Replace).ForEach(replacement => {
                replacement.EcatInfo.Descriptions.Modules.Module.Remove(replacement.Existing);
                replacement.EcatInfo.Descriptions.Modules.Module.Add(replacement.NewlyImported);
                moduleItems.Where(item =>
                    item.VendorId == replacement.EcatInfo.Vendor.Id &&
                    item.ProductId == replacement.Existing.Type.ModuleIdent)
                .ForEach(item => {
                    TreeBuilder.MasterAddFileList.Remove(item);
                });
            });
            // Declined replacements lose their item from itemsToImport, so the tree build and the
            // returned ImportInfo treat them as not imported; when no selection dialog was shown
            // this list is the caller's allImportItems, but then every flag is true and nothing is
            // removed.
            _deviceReplacements.OfType<Replacement>().Union(_moduleReplacements).Where(r => r.Replace == false).ForEach(r => {
                itemsToImport.Remove(r.Item);
            });
        }
    }
}
