using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIBase43;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIConvert
{
    /// <summary>
    /// The applied entries of a converted PDO as the 4.3 database holds them; reading that database
    /// takes the current format's default and manual entries from them.
    /// </summary>
    public static class KSPdoExtensions
    {
        /// <summary>
        /// Rebuilds AppliedEntries. Entries are selectable only when the PDO is not Fixed and PDO
        /// configuration is supported; otherwise the corrected entries are used. When selectable,
        /// Manual takes the selection and any other type the description's entries (esiPdoEntries).
        /// The applied bit length is not stored; the model sums it from the applied entries.
        /// </summary>
        public static void UpdateAppliedEntriesAndBitLen(this KSPdo pdo, bool isPdoConfigSupported, PdoConfigType configType, Dictionary<KSSupportedEntry, KSSupportedEntryInfo> entryToAvailableEntry, IEnumerable<ESIBase43.IPdoEntryInfo> esiPdoEntries)
        {
            var selectable = !pdo.Fixed && isPdoConfigSupported;
            var applied = (!selectable ? GetAppliedFromCorrected(pdo.EntriesCorrection)
                : configType == PdoConfigType.Manual ? GetAppliedFromSelected(pdo.EntriesSelection, entryToAvailableEntry)
                : GetAppliedFromPdoEntries(esiPdoEntries, pdo.Dir)).ToList();
            if (pdo.AppliedEntries == null)
                pdo.AppliedEntries = applied.ToSmartCollection();
            else
                pdo.AppliedEntries.Reset(applied);
        }

        /// <summary>
        /// Packs the selection back to back from bit 0; a selection without an available entry is
        /// skipped and takes no space.
        /// </summary>
        private static IEnumerable<AppliedEntry> GetAppliedFromSelected(IEnumerable<SelectedEntry> entriesSelection, Dictionary<KSSupportedEntry, KSSupportedEntryInfo> entryToAvailableEntry)
        {
            var offset = 0;
            foreach (var selected in entriesSelection.Get())
            {
                if (!entryToAvailableEntry.TryGetValue(selected.Entry, out var available))
                    continue;
                yield return new AppliedEntry { Entry = available.Entry, Index = available.Index, SubIndex = available.SubIndex, BitLen = available.BitLen, Offset = offset };
                offset += available.BitLen;
            }
        }

        /// <summary>
        /// Keeps the corrected offsets and bit lengths; index and subindex come from the supported
        /// entry table when the entry is supported.
        /// </summary>
        private static IEnumerable<AppliedEntry> GetAppliedFromCorrected(IEnumerable<CorrectedEntry> entriesCorrection)
        {
            foreach (var corrected in entriesCorrection.Get())
            {
                var supported = corrected.Entry.IsSupported();
                var info = corrected.Entry.GetHardCodedInfo();
                yield return new AppliedEntry
                {
                    Entry = corrected.Entry,
                    Index = supported ? info.Index : corrected.Index,
                    SubIndex = supported ? info.SubIndex : corrected.SubIndex,
                    BitLen = corrected.BitLen,
                    Offset = corrected.Offset
                };
            }
        }

        private static IEnumerable<AppliedEntry> GetAppliedFromPdoEntries(IEnumerable<ESIBase43.IPdoEntryInfo> esiPdoEntries, PdoDir dir)
        {
            return PdoEntriesProcessor<AppliedEntry>.CreateEntries(esiPdoEntries, dir, info => new AppliedEntry
            {
                Entry = info.Entry,
                Index = info.EsiEntryIndex,
                SubIndex = info.EsiEntrySubIndex,
                BitLen = info.EsiEntryBitLen,
                Offset = info.EsiEntryOffset
            });
        }
    }
}
