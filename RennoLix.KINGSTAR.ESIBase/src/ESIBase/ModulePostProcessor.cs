/*
 * Fills the KS section of a parsed ESI module and adds generated CoE commands and safety settings.
 * PostProcessModule sets the drive flag, the display name and the input and output bit lengths. It
 * then calls GeneratePdoConfigCommands, which appends PDO entry configuration commands to the
 * module's CoE init command list. AddSafetySettings is called separately: it finds the FSoE PDO in
 * both the TxPdo and RxPdo lists and records their indexes, lengths and offsets as key-value
 * settings.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;


namespace ESIBase
{
    public static class ModulePostProcessor
    {
        /// <summary>
        /// Set as the comment of every command made in GeneratePdoConfigCommands, which marks those
        /// commands as generated here.
        /// </summary>
        public const string KS_PROCESS_DATA_CMD = "KS_Generated_ProcessDataInitCmds_HWAOFV9K";

        public static void PostProcessModule(string vendorName, ModuleType module)
        {
            bool isDrive = GetIsDrive(module.Profile);
            module.KS.IsDrive = isDrive;
            module.KS.DisplayName = DevicePostProcessor.GetDisplayName(module.Name, vendorName);

            // Output length is the total bit length of all RxPDO entries, and input length that of
            // all TxPDO entries; for example, RxPDO entries of 16 and 32 bits give 48.
            module.KS.OutputLength = module.RxPdo.Get().SelectMany(pdo => pdo.Entry.Get()).Sum(entry => entry.BitLen);
            module.KS.InputLength = module.TxPdo.Get().SelectMany(pdo => pdo.Entry.Get()).Sum(entry => entry.BitLen);

            GeneratePdoConfigCommands(module);
        }

        private static bool GetIsDrive(ProfileType profile)
        {
            // A module is a drive when its profile or the profile's channel info has profile
            // number 402; a null profile gives false.
            return profile?.ProfileNo == 402 || profile?.ChannelInfo?.ProfileNo == 402;
        }

        public static void GeneratePdoConfigCommands(ModuleType module)
        {
            // Modules without a CoE instance in their mailbox get no commands.
            if (module.Mailbox?.CoeInstance == null) return;

            foreach (PdoType pdo in module.PDOs)
            {
                // Fixed PDOs and PDOs without an index are skipped.
                if (pdo.Index == null || pdo.Fixed) continue;

                var pdoInfo = new PdoInfo(pdo.Index.Index, pdo.Entry, pdo.Fixed)
                {
                    IndexDependOnSlot = pdo.IndexDependOnSlot,
                };
                IEnumerable<ModuleMailboxCoEInitCmd> initCmds = CoeCommandHelper.GetPdoEntryConfigCommandsForModule(pdoInfo, true);
                initCmds.ForEach(c => c.Comment = KS_PROCESS_DATA_CMD);

                if (module.InitCmds == null)
                {
                    module.Mailbox.CoeInstance.InitCmd = new SmartCollection<ModuleMailboxCoEInitCmd>();
                }
                module.Mailbox.CoeInstance.InitCmd.AddRange(initCmds);
            }
        }

        public static void AddSafetySettings(ModuleType module)
        {
            if (module.SafetyParaMapping == null) return;

            SafetyPdoInfo txPdoInfo = GetSafetyPdoInfo(module.TxPdo.Get());
            SafetyPdoInfo rxPdoInfo = GetSafetyPdoInfo(module.RxPdo.Get());
            // Settings are added only when both lists have an FSoE PDO. Indexes are written in
            // hex, so 0x1600 becomes "1600".
            if (txPdoInfo == null || rxPdoInfo == null) return;

            module.KS.AdditionalSettings.Add(new KSSetting { Key = "Safety", Value = "1" });
            module.KS.AdditionalSettings.Add(new KSSetting { Key = "SafetyInputPdoIndex", Value = txPdoInfo.Index.ToString("X") });
            module.KS.AdditionalSettings.Add(new KSSetting { Key = "SafetyInputLength", Value = txPdoInfo.Length.ToString() });
            module.KS.AdditionalSettings.Add(new KSSetting { Key = "SafetyInputOffset", Value = txPdoInfo.Offset.ToString() });
            module.KS.AdditionalSettings.Add(new KSSetting { Key = "SafetyOutputPdoIndex", Value = rxPdoInfo.Index.ToString("X") });
            module.KS.AdditionalSettings.Add(new KSSetting { Key = "SafetyOutputLength", Value = rxPdoInfo.Length.ToString() });
            module.KS.AdditionalSettings.Add(new KSSetting { Key = "SafetyOutputOffset", Value = rxPdoInfo.Offset.ToString() });
        }

        private static SafetyPdoInfo GetSafetyPdoInfo(System.Collections.Generic.IEnumerable<PdoType> pdos)
        {
            PdoType safetyPdo = FsoeUtils.GetSafetyPdo(pdos);
            if (safetyPdo == null) return null;

            int firstFsoeEntryIndex = safetyPdo.Entry.Get().FirstIndexMatch(entry => FsoeUtils.IsFsoeEntry(entry));
            int lastFsoeEntryIndex = safetyPdo.Entry.Get().LastIndexMatch(entry => FsoeUtils.IsFsoeEntry(entry));
            // Length runs from the first FSoE entry to the last one inclusive, so any non-FSoE
            // entries between them are counted too.
            int length = safetyPdo.Entry.Get().Skip(firstFsoeEntryIndex)
                .Take(lastFsoeEntryIndex - firstFsoeEntryIndex + 1)
                .Sum(entry => entry.BitLen);

            // Offset is the bit length of all PDOs listed before the safety PDO, plus the entries
            // before its first FSoE entry. Example: a preceding 16-bit PDO, then a safety PDO with
            // an 8-bit entry, FSoE 8, data 16 and FSoE 16, gives offset 24 and length 40.
            int offset = pdos.TakeWhile(pdo => pdo != safetyPdo).Sum(pdo => pdo.GetBitLength())
                + safetyPdo.Entry.Get().TakeWhile(entry => !FsoeUtils.IsFsoeEntry(entry)).Sum(entry => entry.BitLen);

            return new SafetyPdoInfo
            {
                Index = safetyPdo.Index.Index,
                Length = length,
                Offset = offset,
            };
        }

        /// <summary>
        /// Index, bit length and bit offset of a module's safety PDO.
        /// </summary>
        private class SafetyPdoInfo
        {
            public uint Index { get; set; }
            public int Length { get; set; }
            public int Offset { get; set; }
        }
    }
}
