/*
 * Recomputes the DefaultSize of input and output sync managers as the summed AppliedBitLen of the
 * PDOs mapped to them, choosing each PDO's manual or default index by config type; the second
 * method then enables those with data and disables empty ones.
 */
using ESIParser;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public static class SmDefaultSizeUpdater
    {
        public static void UpdateSmDefaultSize(IList<DeviceTypeSm> sms, IEnumerable<KSPdo> pdos, PdoConfigType type)
        {
            int GetSm(KSPdo pdo)
            {
                return type == PdoConfigType.Manual ? pdo.ManualSm : pdo.DefaultSm;
            }

            bool IsIOSm(DeviceTypeSm sm)
            {
                return sm.Type == SmType.Inputs || sm.Type == SmType.Outputs;
            }

            // Sizes are summed with +=, so without this reset a second call would add onto old
            // totals; two PDOs of 16 and 32 bits on one sync manager give 48.
            foreach (var sm in sms.Where(IsIOSm)) sm.DefaultSize = 0; // Need to reset to 0
            foreach (var pdo in pdos)
            {
                var index = GetSm(pdo);
                if (index >= 0 && index < sms.Count && IsIOSm(sms[index]))
                    sms[index].DefaultSize += (uint)pdo.AppliedBitLen;
            }
        }

        /// <summary>
        /// As UpdateSmDefaultSize, then enables an input or output sync manager that got data and
        /// disables one that got none.
        /// </summary>
        public static void UpdateSmDefaultSizeAndEnableStatus(IList<DeviceTypeSm> sms, IEnumerable<KSPdo> pdos, PdoConfigType type)
        {
            UpdateSmDefaultSize(sms, pdos, type);
            foreach (var sm in sms.Where(sm => sm.Type == SmType.Inputs || sm.Type == SmType.Outputs))
                sm.Enable = sm.DefaultSize > 0 ? 1u : 0u;
        }
    }
}
