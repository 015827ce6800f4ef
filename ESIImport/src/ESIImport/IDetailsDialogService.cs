using ESIBase;
using ESIParser;

namespace ESIImport
{
    /// <summary>
    /// Contract for providing details information of a device or a module
    /// </summary>
    public interface IDetailsDialogService
    {
        /// <summary>
        /// Shows a dialog with the details of the device
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="device"></param>
        void ShowDeviceDetails(uint vendorId, DeviceType device);

        /// <summary>
        /// Shows a dialog with the details of the module
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="module"></param>
        void ShowModuleDetails(uint vendorId, ModuleType module);
    }
}
