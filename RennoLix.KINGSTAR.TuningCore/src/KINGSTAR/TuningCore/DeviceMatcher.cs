/*
 * Compares two devices by vendor ID, product code, alias address and explicit ID, and compares
 * whole device lists position by position.
 */
using KsLanguage;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Devices are slave modules which include EtherCAT slaves, AL modules and EtherNET/IP remote I/Os.
    /// </summary>
    public static class DeviceMatcher
    {
        /// <summary>
        /// Only Identical counts; both None and Different give false.
        /// </summary>
        public static bool IsMatched(IModuleComparisonInfo slave1, IModuleComparisonInfo slave2)
        {
            return CompareDevice(slave1, slave2).Result == MatchResult.Identical;
        }

        public static MatchResultInfo CompareDevice(IModuleComparisonInfo slave1, IModuleComparisonInfo slave2)
        {
            var result = new MatchResultInfo();
            // Either side null gives None with a null Tooltip.
            if (slave1 == null || slave2 == null)
            {
                result.Result = MatchResult.None;
            }
            else if (slave1.VendorId == slave2.VendorId &&
                slave1.ProductCode == slave2.ProductCode &&
                slave1.AliasAddress == slave2.AliasAddress &&
                slave1.ExplicitId == slave2.ExplicitId)
            {
                result.Result = MatchResult.Identical;
                result.Tooltip = LAN.VENDOR_PRODUCT_ALIAS_EXPLICIT_ID_IDENTICAL;
            }
            else if (slave1.VendorId == slave2.VendorId && slave1.ProductCode == slave2.ProductCode)
            {
                // vendor and product are the same , but alias or explicit id is different
                result.Result = MatchResult.Different;
                result.Tooltip = LAN.ALIAS_OR_EXPLICIT_ID_DIFFERENT;
            }
            else
            { 
                // Vendor or product differs; alias and explicit ID are not consulted.
                result.Result = MatchResult.Different;
                result.Tooltip = LAN.VENDOR_PRODUCT_DIFFERENT;
            }

            return result;
        }

        public static bool CheckIfDevicesMatch(List<IModuleComparisonInfo> modules1, List<IModuleComparisonInfo> modules2)
        {
            // Two empty lists match; lists of different length never do.
            if (modules1.Count != modules2.Count)
            {
                return false;
            }

            // Order matters: the same devices in a different order fail on Index or identity, and
            // a null element throws at the Index read before CompareDevice's null check is
            // reached.
            for (int i = 0; i < modules1.Count; i++)
            {
                if (modules1[i].Index != modules2[i].Index)
                {
                    return false;
                }

                if (!IsMatched(modules1[i], modules2[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
