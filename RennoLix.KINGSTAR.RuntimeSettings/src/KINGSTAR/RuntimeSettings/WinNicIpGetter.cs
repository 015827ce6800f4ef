/*
 * Finds a Windows network interface by GUID or by the RTX64 virtual adapter description and
 * returns its IPv4 address and mask, preferring one whose prefix and suffix are both manually set.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public static class WinNicIpGetter
    {
        public static string GetWindowsIpAddress(string nicGuid)
        {
            // Returns null both when no interface Id matches exactly and when the match has no
            // IPv4 address.
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(e => e.Id == nicGuid);
            if (nic != null)
            {
                return getIpCore(nic).ip;
            }
            return null;
        }

        /// <summary>
        /// get ip address of windows virtual nic
        /// </summary>
        /// <returns>found is false if could not find</returns>
        public static (string ipAddress, string subnetMask, bool found) GetWindowsVirtualNicAddress()
        {
            // The first interface whose description contains this text is used, and found stays
            // true even when it has no IPv4 address and both values are null.
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(e => e.Description.Contains("Windows Virtual RTX64 Ethernet Adapter"));
            if (nic == null)
            {
                return (null, null, false);
            }

            var (ip, mask) = getIpCore(nic);

            return (ip, mask, true);
        }

        // gets first ip & mask pair
        private static (string ip, string mask) getIpCore(NetworkInterface nic)
        {
            var unicastIps = nic.GetIPProperties().UnicastAddresses.Where(e => e.Address.AddressFamily == AddressFamily.InterNetwork);
            if (unicastIps == null || unicastIps.Count() == 0)
            {
                return (null, null);
            }

            // check if ip & mask are set manually
            // if not, just use first ip & mask

            var manualIps = unicastIps.Where(e => e.PrefixOrigin == PrefixOrigin.Manual).Where(e => e.SuffixOrigin == SuffixOrigin.Manual);
            // An address counts as manual only when both PrefixOrigin and SuffixOrigin are Manual,
            // so a DHCP-assigned address is used only when no manual one exists.
            if (manualIps.Count() > 0)
            {
                return (manualIps.First().Address.ToString(), manualIps.First().IPv4Mask.ToString());
            }
            return (unicastIps.First().Address.ToString(), unicastIps.First().IPv4Mask.ToString());
        }
    }
}
