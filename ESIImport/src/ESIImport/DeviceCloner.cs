/*
 * Clones the selected device under new identifiers entered in a dialog, and sends the copy through
 * the import worker as a one-device EtherCAT description. The command reads the current device and
 * vendor from the shared selection and shows the dialog modally over the main window. It continues
 * only when the dialog's view model reports confirmation. The clone is then given the entered
 * product code, revision and serial number, and it is wrapped together with the entered vendor id.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight.Command;

namespace ESIImport
{
    public class DeviceCloner
    {
        private readonly IImportListOwner _importListOwner;
        private readonly Selection _selection;
        private readonly IImportWorker _importWorker;
        private RelayCommand _cloneCommand;

        public DeviceCloner(IImportListOwner importListOwner, Selection selection, IImportWorker importWorker)
        {
            _importListOwner = importListOwner;
            _selection = selection;
            _importWorker = importWorker;
        }

        public RelayCommand CloneCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                return _cloneCommand ?? (_cloneCommand = new RelayCommand(async () =>
                {
                    // Without a selected device the dialog is never shown.
                    if (_selection.CurrentDevice == null)
                    { return; }

                    var dialog = new CloneDeviceDialog();
                    var vm = new CloneDeviceDialogVM(_importListOwner, _selection.CurrentDevice, _selection.CurrentVendor);
                    dialog.DataContext = vm;
                    dialog.Owner = Application.Current.MainWindow;
                    dialog.ShowDialog();

                    // Closing or cancelling the dialog leaves IsConfirmedToClone unset, so nothing
                    // is imported.
                    if (!vm.IsConfirmedToClone)
                    { return; }

                    await CloneDevice(_selection.CurrentDevice, (uint)vm.VendorInputVal, (uint)vm.ProductInputVal, (uint)vm.RevisionInputVal, (uint)vm.SerialInputVal);
                }));
            }
        }

        private async Task CloneDevice(DeviceType device, uint vendor, uint newProduct, uint newRevision, uint newSerial)
        {
            // The new identifiers are written to the object returned by Clone, not to the selected
            // device.
            var clone = device.Clone();
            clone.Type.ProductCode = newProduct;
            clone.Type.RevisionNo = newRevision;
            clone.Type.SerialNo = newSerial;

            // The wrapper holds only the vendor id and a device collection; Modules is left unset.
            var ecatInfo = new EtherCATInfo()
            {
                Vendor = new VendorType() { Id = vendor },
                Descriptions = new Description()
                {
                    Devices = new Devices()
                    {
                        Device = new ObservableCollection<DeviceType> ()
                    }
                }
            };
            ecatInfo.Descriptions.Devices.Device.Add(clone);

            // Awaited so the async command body ends only after the import-with-dialog step
            // completes.
            await _importWorker.ImportWithDialog(new System.Collections.Generic.List<EtherCATInfo>() { ecatInfo }, null, false);
        }
    }
}
