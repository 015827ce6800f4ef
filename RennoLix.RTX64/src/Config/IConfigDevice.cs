/*
 * Declares a read-only view of a device: its class, hardware and instance IDs, PCI location and
 * description, plus the Windows and RTX64 devices grouped under it.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigDevice
	{
		IConfigWindowsDevice[] WindowsDevices { get; }
		IConfigRtx64Device[] RTX64Devices { get; }
		RTX64Device[] RTX64NetworkDevices { get; }
		string ClassGuid { get; }
		string HardwareId { get; }
		string DeviceInstanceId { get; }
		string PCIBusLocation { get; }
		string Description { get; }
		bool OutOfDate { get; }
		bool OwnedByRTX64 { get; }
	}
}
