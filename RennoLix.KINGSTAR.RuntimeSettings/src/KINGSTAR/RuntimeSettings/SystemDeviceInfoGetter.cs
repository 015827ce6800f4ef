using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Reads Windows' view of the adapters: the PCI devices from WMI (with the adapter GUID and the
    /// Windows IP address where Windows runs the adapter), and hardware ids, names and drivers from
    /// devcon.
    /// </summary>
    public class SystemDeviceInfoGetter : ISystemDeviceInfoGetter
    {
        private readonly ILicenseStatus _licenseStatus;

        public SystemDeviceInfoGetter(ILicenseStatus licenseStatus)
        {
            _licenseStatus = licenseStatus;
        }

        public IEnumerable<Nic> GetNics()
        {
            // Keyed without case, so a PNP device id from the second query matches whatever its
            // letter case.
            var guids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var searcher = new ManagementObjectSearcher("SELECT PNPDeviceID, GUID FROM Win32_NetworkAdapter"))
            {
                foreach (ManagementObject adapter in searcher.Get())
                {
                    // Adapters lacking either value are skipped. A later adapter with the same id
                    // overwrites an earlier one.
                    if (adapter["PNPDeviceID"] is string pnpDeviceId && adapter["GUID"] is string guid)
                    {
                        guids[pnpDeviceId] = guid;
                    }
                }
            }

            var nics = new List<Nic>();
            // Every PCI device is returned, not only network adapters. Only those matched to a
            // GUID get Guid and IpAddress.
            using (var searcher = new ManagementObjectSearcher("SELECT PNPDeviceID, Name FROM Win32_PnPEntity WHERE PNPDeviceID LIKE 'PCI%'"))
            {
                foreach (ManagementObject device in searcher.Get())
                {
                    var nic = new Nic(_licenseStatus)
                    {
                        PNPDeviceID = (string)device["PNPDeviceID"],
                        Name = (string)device["Name"],
                    };
                    if (guids.TryGetValue(nic.PNPDeviceID, out var guid))
                    {
                        nic.Guid = guid;
                        nic.IpAddress = WinNicIpGetter.GetWindowsIpAddress(guid);
                    }
                    nics.Add(nic);
                }
            }
            return nics;
        }

        public Dictionary<string, DevInstHardwareInfo> GetHardwareIdsByPnpDeviceIds(IEnumerable<string> pnpDeviceIds)
        {
            var result = new Dictionary<string, DevInstHardwareInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var pnpDeviceId in pnpDeviceIds)
            {
                // Devcon runs once per id. If two runs report the same device, the last result
                // wins.
                foreach (var device in DevconOutputParser.GetHardwareIdsForPciDevices(Devcon.HardwareIds(pnpDeviceId)))
                {
                    result[device.Key] = device.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Only the devices asked for that have driver information are in the result.
        /// </summary>
        public Dictionary<string, DevInstDriverInfo> GetDriverInfo(string hardwareId, IEnumerable<string> pnpDeviceIds)
        {
            // pnpDeviceIds is searched for every devcon entry, so it is enumerated once per entry.
            return DevconOutputParser.GetInfPathForPciDevices(Devcon.DriverFiles(hardwareId))
                .Where(e => pnpDeviceIds.Contains(e.Key, StringComparer.OrdinalIgnoreCase))
                .ToDictionary(e => e.Key, e => e.Value, StringComparer.OrdinalIgnoreCase);
        }
    }
}
