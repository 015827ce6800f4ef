/*
 * Builds the CoE init commands that set up PDO assignment for a device's sync managers. Devices
 * that are MDP but not drives get an empty collection, and so do API and AccessMode
 * configurations. Default and Manual configurations differ only in which sync manager index of
 * each PDO is used. GenerateCmds places each PDO into a SyncManagerWithPdo at that index and
 * passes the list, with the CoE support flags, to CoeCommandHelper.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public static class ProcessDataInitCmdsGenerator
    {
        public static SmartCollection<KSCoEInitCommand> GetProcessDataInitCmds(
                                                                                IEnumerable<DeviceTypeSm> deviceSms,
                                                                                CoEInfo coeInfo,
                                                                                KSProcessData processData,
                                                                                bool isDrive,
                                                                                bool isMdp
                                                                              )
        {
            // Both operands are bool, so & gives the same result as &&: only isDrive false with
            // isMdp true returns early, and a drive carries on whatever isMdp is.
            if (!isDrive & isMdp)
                return new SmartCollection<KSCoEInitCommand>();

            switch (processData.Type)
            {
                case PdoConfigType.API:
                case PdoConfigType.AccessMode:
                    return new SmartCollection<KSCoEInitCommand>();
                case PdoConfigType.Default:
                    return GenerateCmds(pdo => pdo.DefaultSm, deviceSms, processData, coeInfo);
                case PdoConfigType.Manual:
                    return GenerateCmds(pdo => pdo.ManualSm, deviceSms, processData, coeInfo);
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return new SmartCollection<KSCoEInitCommand>();
            }
        }

        private static SmartCollection<KSCoEInitCommand> GenerateCmds(
                                                                        System.Func<KSPdo, int> getSm,
                                                                        IEnumerable<DeviceTypeSm> deviceSms,
                                                                        KSProcessData processData,
                                                                        CoEInfo coeInfo
                                                                     )
        {
            // There is one entry per device sync manager, in the same order, so a PDO's sync
            // manager number is a position in this list.
            var sms = deviceSms.Select(sm => new SyncManagerWithPdo(sm.Sm, null)).ToList();
            // Rx PDOs come before Tx PDOs, and Union drops any PDO equal to one already seen.
            processData.RxPdo.Union(processData.TxPdo).ForEach(pdo =>
            {
                // PDOs whose index falls outside the list are left out; with four sync managers,
                // values 0 to 3 are placed while -1 or 4 are dropped.
                if (getSm(pdo) >= 0 && getSm(pdo) < sms.Count)
                {
                    sms[getSm(pdo)].PdosEditable.Add(new PdoInfo(
                                                                    pdo.Index,
                                                                    pdo.AppliedEntries.Select(b =>
                                                                        new PdoEntryInfo(b.Index,
                                                                                        b.SubIndex,
                                                                                        b.BitLen)),
                                                                    pdo.Fixed)
                                                                );
                }
            });

            // Each command from the helper is wrapped in a KSCoEInitCommand with the second
            // argument fixed at -1.
            return CoeCommandHelper.GetPdoInitCommands(coeInfo.PdoAssignSupported,
                                                       coeInfo.PdoConfigSupported,
                                                       coeInfo.CompleteAccess,
                                                       sms.OfType<ISyncManagerWithPdo>().ToList())
                                    .Select(b => new KSCoEInitCommand(b, -1))
                                    .ToSmartCollection();
        }
    }
}
