using RennoLix.RTX64.Config;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore 
{
    public static class RTX64ConfigNetworkExtensions
    {
        public static IConfigNetworkInterface GetFirstVirtualNic(this Network network)
        {
            var all = network.GetAllNetworkInterfaces();
            return getFirstVirtualNicCore(all);
        }

        public static async Task<IConfigNetworkInterface> GetFirstVirtualNicAsync(this Network network)
        {
            // GetAllNetworkInterfaces runs on the thread pool, so the caller's thread is not
            // blocked.
            var all = await Task.Run(() => network.GetAllNetworkInterfaces());
            return getFirstVirtualNicCore(all);
        }

        /// <summary>
        /// Picks the first interface whose driver name contains RtVirtualNic.Rtdll, ignoring case.
        /// Returns null when none matches.
        /// </summary>
        private static IConfigNetworkInterface getFirstVirtualNicCore(IConfigNetworkInterface[] all)
        {
            IConfigNetworkInterface nic = null;
            foreach (var item in all)
            {
                if (item.Driver.ToLower().Contains("RtVirtualNic.Rtdll".ToLower()))
                {
                    nic = item;
                    break;
                }
            }
            return nic;
        }

        /// <summary>
        /// The returned through Network.GetNetworkInterface(driverDll , friendlyName) are unique. These interfaces are created in RTX64 control panel.
        /// These interfaces do not exsiting in Windows Device manager.
        /// In RTX64, eath nic is displayed as a 'FriendlyName' in RTX64 control panel.
        ///
        /// This method is used to generate an unique FriendlyName in RTX64 controll panel for a specific network driver.
        /// </summary>
        /// <param name="driverDll">Such as RtVirtualNic.rtdll, RtRuapi.rtdll</param>
        /// <returns></returns>
        public static string GetUniqueRtxFriendlyName(this Network network, string driverDll)
        {
            // The base name is the driver file name without its extension, e.g. RtVirtualNic.rtdll
            // gives RtVirtualNic. If that name is taken, the result is RtVirtualNic2, then
            // RtVirtualNic3, and so on.
            string friendlyName = Path.GetFileNameWithoutExtension(driverDll);
            // Interfaces are fetched once, and each Contains call walks the fetched array again
            // through the lazy Select.
            var allKsDeriverFriendlyNames = network.GetAllNetworkInterfaces().Select(it => it.FriendlyName);
            if (!(allKsDeriverFriendlyNames.Contains(friendlyName)))
            {
                return friendlyName;
            }

            int newNumber = 2;
            string newFriendlyName = string.Format("{0}{1}", friendlyName, newNumber);
            while (allKsDeriverFriendlyNames.Contains(newFriendlyName)) 
            {
                newNumber++;
                newFriendlyName = string.Format("{0}{1}", friendlyName, newNumber);
            }
            return newFriendlyName;
        }
    }
}
