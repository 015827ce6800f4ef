/*
 * Builds a read-only summary for the details dialog and shows it modally over the main window.
 * DetailsDialogVM picks device or module by whether device is null: a device fills product,
 * revision and serial, a module fills ModuleId, and both get the vendor id, all as hex text.
 * DetailsDialogService passes exactly one of the two and null for the other.
 */
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using KsLanguage;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class DetailsDialogVM
    {
        public DetailsDialogVM(uint vendorId, DeviceType device, ModuleType module)
        {
            // A null device means module must be non-null, since its KS.DisplayName is read;
            // properties of the unused branch stay null.
            IsDevice = (device != null);
            Name = IsDevice ? device.KS.DisplayName : module.KS.DisplayName;
            Title = IsDevice ? LAN.DEVICE_DETAILS : LAN.MODULE_DETAILS;
            Vendor = vendorId.ToUiHexTextWithSpaceSeparation();

            if (IsDevice)
            {
                Product = device.Type.ProductCode.ToUiHexTextWithSpaceSeparation();
                Revision = device.Type.RevisionNo.ToUiHexTextWithSpaceSeparation();
                Serial = device.Type.SerialNo.ToUiHexTextWithSpaceSeparation();
            }
            else
            {
                ModuleId = module.ModuleIdent.ToUiHexTextWithSpaceSeparation();
            }
        }

        public string Name { get; }
        public string Title { get; }
        public bool IsDevice { get; }
        public string Vendor { get; }
        public string Product { get; }
        public string Revision { get; }
        public string Serial { get; }
        public string ModuleId { get; }
    }

    public class DetailsDialogService : IDetailsDialogService
    {
        public void ShowDeviceDetails(uint vendorId, DeviceType device)
        {
            // ShowDialog blocks until the dialog closes; nothing from it is returned.
            new DetailsDialog
            {
                DataContext = new DetailsDialogVM(vendorId, device, null),
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        public void ShowModuleDetails(uint vendorId, ModuleType module)
        {
            new DetailsDialog
            {
                DataContext = new DetailsDialogVM(vendorId, null, module),
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }
    }
}
