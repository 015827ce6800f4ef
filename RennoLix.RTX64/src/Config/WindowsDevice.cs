namespace RennoLix.RTX64.Config
{
    /// <summary>
    /// Describes a device that stays under Windows control rather than being converted to the
    /// real-time subsystem. Instances are created only inside this library, and the constructor
    /// stores its arguments as given, with no validation.
    /// </summary>
    public class WindowsDevice : Device, IConfigWindowsDevice
    {
        /// <summary>
        /// Constructor for Windows device
        /// </summary>
        /// <param name="classGuid"> Device class GUID from DevGuid.h file from RTX runtime </param>
        /// <param name="deviceId"> Windows device ID, such as PCI or USB, please consult the runtime for the supported Windows device ID of the class </param>
        /// <param name="deviceInstanceId"> Device instance ID from Windows, please consult the runtime for more guidance on this value </param>
        /// <param name="pciBusLocation"> PCI bus location from Windows, please consult the runtime for more guidance on this value </param>
        /// <param name="description"> Human readable text displayed in RTSS_RTAPI32.dll </param>
        internal WindowsDevice(string classGuid, string deviceId, string deviceInstanceId, string pciBusLocation, string description)
        {
            // False marks this device as left to Windows. The subsystem does not take ownership of
            // it, which is what separates this type from devices owned by RTX64.
            OwnedByRTX64 = false;
            ClassGuid = classGuid;
            // The device ID parameter is stored as HardwareId, so callers reading the property get
            // the Windows hardware ID passed in here.
            HardwareId = deviceId;
            DeviceInstanceId = deviceInstanceId;
            PCIBusLocation = pciBusLocation;
            Description = description;
        }

        /// <summary>
        /// Adds no cleanup of its own. It overrides only to forward the disposing flag, so all
        /// release work stays in Device.
        /// </summary>
        internal override void Dispose(bool disposing)
        {
            // The base call must be kept, because it is the only place where the device's shared
            // state is released.
            base.Dispose(disposing);
        }
    }
}
