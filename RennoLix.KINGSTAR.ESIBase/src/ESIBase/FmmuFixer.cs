/*
 * Makes sure a device has enough FMMUs for its output and input sync managers, handling the output
 * direction first and then the input direction. If a direction has fewer FMMUs than matching SMs,
 * all FMMUs of that type are replaced by one per SM. Optionally, an SM that starts right where the
 * previous matching SM ends is counted with it rather than on its own.
 */
using ESIParser;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public static class FmmuFixer
    {
        public class SmInfo
        {
            /// <summary>
            /// SmIndex is the SM's position in the device's full SM list, which is the value a new
            /// FMMU stores to refer to it.
            /// </summary>
            public SmInfo(int smIndex, DeviceTypeSm sm) { SmIndex = smIndex; Sm = sm; }

            public int SmIndex { get; }
            public DeviceTypeSm Sm { get; }
            public bool OpOnly { get { return Sm.OpOnly; } }
        }

        public static void RecreateFmmuIfNotMatchSyncManager(DeviceType device, bool treatContinuousSmsAsOne)
        {
            var sms = device.Sm.Select((sm, id) => new SmInfo(id, sm)).ToList();
            RecreateFmmuIfNecessary(sms, device.Fmmu, "Outputs", FmmuType.Outputs, treatContinuousSmsAsOne);
            RecreateFmmuIfNecessary(sms, device.Fmmu, "Inputs", FmmuType.Inputs, treatContinuousSmsAsOne);
        }

        private static void RecreateFmmuIfNecessary(IList<SmInfo> smInfos, IList<DeviceTypeFmmu> fmmus, string smType, FmmuType fmmuType, bool treatContinuousSmsAsOne)
        {
            var enabledSms = treatContinuousSmsAsOne ? GetDiscreteSms(smInfos.Where(b => b.Sm.Sm == smType).ToList())
                : smInfos.Where(b => b.Sm.Sm == smType).ToList();
            // Existing FMMUs are kept whenever there are at least as many as needed, even if they
            // point at other SMs.
            if (fmmus.Count(b => b.FmmuType == fmmuType) >= enabledSms.Count()) return;
            // Copied to a list first so that removing items does not change the collection being
            // enumerated.
            foreach (var input in fmmus.Where(b => b.FmmuType == fmmuType).ToList())
            {
                fmmus.Remove(input);
            }
            foreach (var sm in enabledSms)
            {
                // New FMMUs are appended after the FMMUs of other types already present.
                fmmus.Add(new DeviceTypeFmmu
                {
                    Sm = sm.SmIndex,
                    Fmmu = fmmuType.ToString(),
                    OpOnly = sm.OpOnly
                });
            }
        }

        public static List<SmInfo> GetDiscreteSms(IList<SmInfo> sms)
        {
            // Compares with the previous item of the filtered list passed in, not the device's
            // full SM list; the first item always counts as discrete.
            bool IsContinuousSm(int sequence, DeviceTypeSm sm)
            {
                if (sequence == 0)
                {
                    return false;
                }
                var previous = sms[sequence - 1].Sm;
                // E.g. a previous SM at 0x1100 with DefaultSize 16 ends at 0x1102, so an SM
                // starting at 0x1102 is dropped; in a chain A, B, C where each starts where the
                // last ends, only A remains.
                return previous.DefaultSize % 8 == 0 && previous.StartAddress + previous.DefaultSize / 8 == sm.StartAddress;
            }

            return sms
                .Zip(Enumerable.Range(0, sms.Count), (sm, infoSequence) => new { SmInfo = sm, Sequence = infoSequence })
                .Where(i => !IsContinuousSm(i.Sequence, i.SmInfo.Sm))
                .Select(i => i.SmInfo)
                .ToList();
        }
    }
}
