/*
 * Recomputes sync manager default sizes from PDOs. Non-virtual input and output sync managers are
 * first zeroed, and the first of each kind is reported. Then each PDO's bit length is added to the
 * sync manager at its Sm index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESI42
{
    public class SmProcessor
    {
        public static void UpdateSmDefaultSizeByPdo(IList<DeviceTypeSm> sms, IEnumerable<KSPdoType> pdos,
            out DeviceTypeSm firstInputSm, out DeviceTypeSm firstOutputSm)
        {
            firstInputSm = null;
            firstOutputSm = null;
            // Zeroing must run before accumulation, or PDO sizes would be added on top of stale
            // defaults.
            SetIoSmSizeTo0(sms, ref firstInputSm, ref firstOutputSm);
            UpdateSmSizeByPdo(sms, pdos);
        }

        public static void SetIoSmSizeTo0(IList<DeviceTypeSm> sms,
            ref DeviceTypeSm firstInputSm, ref DeviceTypeSm firstOutputSm)
        {
            var inputs = Utils.Get(sms).Where(sm => sm.Sm.Contains("Inputs") && !sm.Virtual);
            var outputs = Utils.Get(sms).Where(sm => sm.Sm.Contains("Outputs") && !sm.Virtual);
            foreach (var sm in inputs.Union(outputs)) {
                sm.DefaultSize = 0;
            }

            // Both queries are lazy and are re-evaluated here over the same list, so they yield
            // the same sync managers that were zeroed.
            firstInputSm = inputs.FirstOrDefault();
            firstOutputSm = outputs.FirstOrDefault();
        }

        private static void UpdateSmSizeByPdo(IList<DeviceTypeSm> sms, IEnumerable<KSPdoType> pdos)
        {
            foreach (var pdo in pdos) {
                // A negative Sm or an out-of-range index is skipped. Sizes add up in bits: PDOs of
                // 16 and 8 bits on Sm 2 give a DefaultSize of 24.
                if (pdo.Sm >= 0 && pdo.Sm < sms.Count) {
                    sms[pdo.Sm].DefaultSize += (uint)pdo.BitLen;
                }
            }
        }
    }
}
