/*
 * Finds the PCI bus, device and function of a device by scanning WMI signed-driver records for an
 * exact DeviceID match and parsing its Location text, and formats the result as a
 * semicolon-separated string.
 */
using System.Management;
using System.Text.RegularExpressions;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public static class PciBusLocationGetter
    {
        public static PciLocation GetPciLocationByPnpDeviceId(string pnpDeviceId)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_PnPSignedDriver");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                if ((string)queryObj.GetPropertyValue("DeviceID") == pnpDeviceId)
                {
                    return parseLocation((string)queryObj.GetPropertyValue("Location"));
                }
            }
            return null;
        }

        private static PciLocation parseLocation(string locationString)
        {
            // Takes every run of digits; for example "PCI bus 3, device 0, function 0" gives 3, 0,
            // 0, and ToRtx64PciBusLocation then yields "3;0;0". Any other count of numbers returns
            // null.
            var matches = Regex.Matches(locationString, @"[\d]+");
            if (matches.Count != 3)
            {
                return null;
            }
            return new PciLocation(int.Parse(matches[0].Value), int.Parse(matches[1].Value), int.Parse(matches[2].Value));
        }
    }

    public class PciLocation
    {
        public PciLocation(int bus, int device, int function)
        {
            PciBus = bus;
            Device = device;
            Function = function;
        }

        public int PciBus { get; }

        public int Device { get; }

        public int Function { get; }

        public string ToRtx64PciBusLocation
        {
            get { return $"{PciBus};{Device};{Function}"; }
        }
    }
}
