// Stands in for the real-time subsystem's side: the device list its driver keeps (which devices RTX64 owns and
// which stay with Windows), read from devices.txt of the stand-in's state folder, one device a line:
// rtx64|classGuid|hardwareId|instanceId|pciBusLocation|description  (or windows|... for a Windows device).
using System;
using System.Linq;

namespace RennoLix.RTX64.Config
{
    public class Device : RTX64Object, IConfigDevice
    {
        /// <summary>The Windows device setup class of network adapters.</summary>
        private const string NetClassGuid = "{4d36e972-e325-11ce-bfc1-08002be10318}";

        public Device() : base("Config.Device")
        {
        }

        public string ClassGuid { get; protected set; }
        public string HardwareId { get; protected set; }
        public string DeviceInstanceId { get; protected set; }
        public string PCIBusLocation { get; protected set; }
        public string Description { get; protected set; }
        public bool OutOfDate { get; protected set; }
        public bool OwnedByRTX64 { get; protected set; }

        private static string[][] Lines(string owner) => StandIn.ReadLines("devices.txt").Select(l => l.Split('|'))
            .Where(f => f.Length >= 6 && string.Equals(f[0].Trim(), owner, StringComparison.OrdinalIgnoreCase)).ToArray();

        public IConfigWindowsDevice[] WindowsDevices =>
            Lines("windows").Select(f => new WindowsDevice(f[1], f[2], f[3], f[4], f[5])).ToArray<IConfigWindowsDevice>();

        public IConfigRtx64Device[] RTX64Devices =>
            Lines("rtx64").Select(f => new RTX64Device(f[1], f[2], f[3], f[4], f[5])).ToArray<IConfigRtx64Device>();

        public RTX64Device[] RTX64NetworkDevices =>
            RTX64Devices.Cast<RTX64Device>().Where(d => string.Equals(d.ClassGuid, NetClassGuid, StringComparison.OrdinalIgnoreCase)).ToArray();
    }
}
