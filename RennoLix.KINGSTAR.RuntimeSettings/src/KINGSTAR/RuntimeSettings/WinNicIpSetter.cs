/*
 * Sets a static IPv4 address and mask on the RTX64 virtual adapter through WMI. It reads the
 * current values first through WinNicIpGetter so that a request which changes nothing returns
 * without touching the adapter.
 */
using KsLanguage;
using log4net;
using System.Management;
using System.Reflection;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public static class WinNicIpSetter
    {
        /// <summary>
        /// This text must match the description searched in WinNicIpGetter, or the read and the
        /// write could target different adapters.
        /// </summary>
        public const string WIN_VNIC_DESC = "Windows Virtual RTX64 Ethernet Adapter";
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// set ip address & subnetmask
        /// if ip and/or mask is null, its value is not changed
        /// </summary>
        public static SetIpResult SetWindowsVirtualNicAddress(string ip_address, string subnet_mask)
        {
            (var current_ip, var current_mask, bool found) = WinNicIpGetter.GetWindowsVirtualNicAddress();
            if (found)
            {
                // Success is returned early when each non-null argument already equals the current
                // value, for example (null, current mask) or (current ip, null).
                if ((ip_address == null || ip_address == current_ip) && (subnet_mask == null || subnet_mask == current_mask))
                {
                    return SetIpResult.Success;
                }
            }
            else
            {
                return SetIpResult.TargetNicNotFound;
            }

            ManagementClass networks = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection adapters = networks.GetInstances();

            foreach (ManagementObject adapter in adapters)
            {
                if (adapter["Description"].ToString().Contains(WIN_VNIC_DESC))
                {
                    // EnableStatic takes string arrays, and a null argument is filled with the
                    // current value so that only the other setting changes.
                    var newIP = adapter.GetMethodParameters("EnableStatic");
                    newIP["IPAddress"] = new string[] { ip_address ?? current_ip };
                    newIP["SubnetMask"] = new string[] { subnet_mask ?? current_mask };

                    var outParams = adapter.InvokeMethod("EnableStatic", newIP, null);
                    // A WMI ReturnValue of 0 means success, and any other code is logged and
                    // reported as Fail. Only the first adapter whose description contains the text
                    // is tried.
                    var returnValue = (uint)outParams["ReturnValue"];
                    if (returnValue != 0)
                    {
                        _logger.Error($"SetWindowsVirtualNicAddress failed. ip: {ip_address} mask: {subnet_mask} returnValue: {returnValue}");
                    }
                    return returnValue == 0 ? SetIpResult.Success : SetIpResult.Fail;
                }
            }

            //정보를 저장할 windows virtual Nic이 없습니다.
            _logger.Error("TargetNicNotFound");
            return SetIpResult.TargetNicNotFound;
        }
    }
}
