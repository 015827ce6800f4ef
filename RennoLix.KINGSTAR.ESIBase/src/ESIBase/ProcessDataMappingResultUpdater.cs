/*
 * After a PDO mapping is chosen, refreshes a device's applied entries, runtime PDO configuration,
 * init commands and SM default sizes from it. For a safety device, it also records a found safety
 * PDO index as an additional setting when none is set. Then it computes the bit offset of the
 * safety data within the inputs and outputs. The offset step reads AppliedEntries, which the first
 * step refreshes, so the steps must run in this order.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Linq;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    /// <summary>
    /// Updates EsiBase data model with Pdo applied entry changes.
    /// </summary>
    public static class ProcessDataMappingResultUpdater
    {
        /// <summary>
        /// Updates applied entry information and runtime PDO configuration information.
        /// </summary>
        /// <param name="ksDevice">KS device info.</param>
        /// <param name="device">ESI device.</param>
        /// <param name="coe">CoE information of the device.</param>
        public static void UpdateMappingResult(KSDeviceInfo ksDevice, DeviceType device, CoE coe)
        {
            ksDevice.ProcessData.PDOs.ForEach(pdo => pdo.UpdateAppliedEntriesAndBitLengths(ksDevice.ProcessData.Type));
            ksDevice.ProcessData.UpdateRuntimePdoConfigAndAssign(device.IsPdoAssignmentSupported, device.IsPdoConfigSupported,
                ksDevice.IsMdpIO, device.IsPdoAssignmentSupported);
            ksDevice.ProcessDataInitCmds = ProcessDataInitCmdsGenerator.GetProcessDataInitCmds(device.Sm, new CoEInfo(coe),
                                                                               ksDevice.ProcessData, ksDevice.IsDrive, ksDevice.IsModularDeviceProfileType);
            SmDefaultSizeUpdater.UpdateSmDefaultSizeAndEnableStatus(device.Sm, ksDevice.ProcessData.PDOs, ksDevice.ProcessData.Type);
            if (ksDevice.Safety)
            {
                if (!ksDevice.SafetyInputPdoIndex.HasValue)
                {
                    // When no index is configured, the safety PDO is looked up among the TxPdos
                    // and its index is stored as bare hex, e.g. 0x1A00 becomes "1A00", without the
                    // "#x" prefix.
                    KSPdo safety = FsoeUtils.GetSafetyPdo(ksDevice.ProcessData.TxPdo);
                    if (safety != null)
                    {
                        ksDevice.AdditionalSettings.Add(new KSSetting { Key = "SafetyInputPdoIndex", Value = safety.Index.ToString("X") });
                    }
                }
                if (!ksDevice.SafetyOutputPdoIndex.HasValue)
                {
                    KSPdo safety = FsoeUtils.GetSafetyPdo(ksDevice.ProcessData.RxPdo);
                    if (safety != null)
                    {
                        ksDevice.AdditionalSettings.Add(new KSSetting { Key = "SafetyOutputPdoIndex", Value = safety.Index.ToString("X") });
                    }
                }
                if (ksDevice.SafetyInputPdoIndex.HasValue)
                {
                    ksDevice.SafetyInputOffset = GetSafetyPdoOffset(ksDevice.SafetyInputPdoIndex.Value,
                                                               ksDevice.ProcessData.TxPdo, ksDevice.ProcessData.Type);
                }
                if (ksDevice.SafetyOutputPdoIndex.HasValue)
                {
                    ksDevice.SafetyOutputOffset = GetSafetyPdoOffset(ksDevice.SafetyOutputPdoIndex.Value,
                        ksDevice.ProcessData.RxPdo, ksDevice.ProcessData.Type);
                }
            }
        }

        private static int GetSafetyPdoOffset(uint safetyInputPdoIndex, SmartCollection<KSPdo> pdos, PdoConfigType pdoConfigType)
        {
            // First throws if no PDO in the collection has the given index.
            KSPdo safetyPdo = pdos.First(pdo => pdo.Index == safetyInputPdoIndex);

            // Sums the applied entry bit lengths of the PDOs before the safety PDO that have an SM
            // in the active config: DefaultSm for Default, ManualSm otherwise. Unassigned PDOs (SM
            // -1) are skipped.
            int offset = pdos.TakeWhile(pdo => pdo != safetyPdo).Where(_ => pdoConfigType == PdoConfigType.Default ? _.DefaultSm != -1 : _.ManualSm != -1).SelectMany(_ => _.AppliedEntries).Sum(_ => _.BitLen);
            // Adds the entries inside the safety PDO before its first FSoE entry. E.g. an assigned
            // PDO of 16+8 bits, an unassigned 32-bit PDO, then a safety PDO with an 8-bit entry
            // before the FSoE entry gives 24 + 8 = 32.
            offset += safetyPdo.AppliedEntries.TakeWhile(_ => !_.IsSafetyEntry()).Sum(_ => _.BitLen);
            return offset;
        }

        internal static bool IsSafetyEntry(this AppliedEntry entry)
        {
            // Case-insensitive substring match on "FSoE"; an entry with a null name is never a
            // safety entry.
            return entry.Name != null && entry.Name.Contains("FSoE", StringComparison.OrdinalIgnoreCase);
        }
    }
}
