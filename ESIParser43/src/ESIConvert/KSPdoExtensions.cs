/*
 * Rebuilds a converted PDO's applied entries and applied bit length from one of three sources: the
 * user's entry selection, the corrected entries, or the description's entries run through
 * PdoEntriesProcessor. UpdateAppliedEntriesAndBitLen picks the source, computes the bit length,
 * and writes the entries into pdo.AppliedEntries. The three private generators return lazy
 * sequences, which only run when the bit length sum or the collection step enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIBase43;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIConvert
{
    /// <summary>
    /// The applied entries and bit length of a converted PDO as the 4.3 database holds them; reading
    /// that database takes the current format's default and manual entries from them.
    /// </summary>
    public static class KSPdoExtensions
    {
        /// <summary>
        /// Rebuilds AppliedEntries and AppliedBitLen. Entries are selectable only when the PDO is
        /// not Fixed and PDO configuration is supported; otherwise the corrected entries are used.
        /// When selectable, Manual takes the user's selection and any other type takes the
        /// description's entries (esiPdoEntries).
        /// </summary>
        public static void UpdateAppliedEntriesAndBitLen(this KSPdo pdo, bool isPdoConfigSupported, PdoConfigType configType, Dictionary<KSSupportedEntry, KSSupportedEntryInfo> entryToAvailableEntry, IEnumerable<ESIBase43.IPdoEntryInfo> esiPdoEntries)
        {
            // Trace: Fixed false, configuration supported and Manual takes the selection; the same
            // PDO with any other config type takes the description's entries. A Fixed PDO, or one
            // whose configuration is unsupported, always takes the corrected entries, whatever
            // configType says. The local function is called here before its declaration below,
            // which C# allows.
            IEnumerable<AppliedEntry> source = IsEntriesSelectable() ? (configType != PdoConfigType.Manual ? GetAppliedFromPdoEntries(esiPdoEntries, pdo.Dir) : GetAppliedFromSelected(pdo.EntriesSelection, entryToAvailableEntry)) : GetAppliedFromCorrected(pdo.EntriesCorrection);
            // Only the selectable Manual case sums the lengths; for example, selected entries of
            // 16 and 32 bits give 48. Every other case keeps CorrectedBitLen, even when the
            // entries come from the description. Sum enumerates the lazy source once and the
            // collection step enumerates it again. The selection generator restarts its offset at
            // 0 on each pass, so both passes see the same entries.
            pdo.AppliedBitLen = IsEntriesSelectable() && configType == PdoConfigType.Manual ? source.Sum<AppliedEntry>((Func<AppliedEntry, int>)(b => b.BitLen)) : pdo.CorrectedBitLen;
            bool IsEntriesSelectable()
            {
                return !pdo.Fixed && isPdoConfigSupported;
            }
            // The first update creates the collection. Later updates reuse the existing collection
            // object and replace its contents rather than assigning a new one.
            if (pdo.AppliedEntries == null)
                pdo.AppliedEntries = source.ToSmartCollection<AppliedEntry>();
            else
                pdo.AppliedEntries.Reset((IEnumerable<AppliedEntry>)source);
        }

        private static IEnumerable<AppliedEntry> GetAppliedFromSelected(SmartCollection<SelectedEntry> entriesSelection, Dictionary<KSSupportedEntry, KSSupportedEntryInfo> entryToAvailableEntry)
        {
            // Packs the selected entries back to back in selection order, each starting where the
            // previous one ended. For example, entries of 16, 8 and 32 bits get offsets 0, 16 and
            // 24.
            int currentOffset = 0;
            foreach (SelectedEntry selected in entriesSelection)
            {
                // A selected entry missing from the map is dropped. It takes no space, so the
                // entries after it move down into its bits.
                if (!entryToAvailableEntry.TryGetValue(selected.Entry, out KSSupportedEntryInfo availableEntry))
                    continue;
                yield return new AppliedEntry
                {
                    Entry = availableEntry.Entry,
                    Index = availableEntry.Index,
                    SubIndex = availableEntry.SubIndex,
                    BitLen = availableEntry.BitLen,
                    Offset = currentOffset
                };
                currentOffset += availableEntry.BitLen;
            }
        }

        private static IEnumerable<AppliedEntry> GetAppliedFromCorrected(SmartCollection<CorrectedEntry> entriesCorrection)
        {
            foreach (CorrectedEntry corrected in entriesCorrection)
            {
                // When the entry is supported, the index and subindex come from its hard-coded
                // info; otherwise they come from the corrected record. Bit length and offset
                // always come from the corrected record.
                SupportedEntryInfo info = corrected.Entry.GetHardCodedInfo();
                bool supported = corrected.Entry.IsSupported();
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
            // PdoEntriesProcessor lays out the description's entries for the PDO's direction. Each
            // resulting entry's index, subindex, bit length and offset are copied as the processor
            // reports them.
            return PdoEntriesProcessor<AppliedEntry>.CreateEntries(esiPdoEntries, dir, entryInfo => new AppliedEntry
            {
                Entry = entryInfo.Entry,
                Index = entryInfo.EsiEntryIndex,
                SubIndex = entryInfo.EsiEntrySubIndex,
                BitLen = entryInfo.EsiEntryBitLen,
                Offset = entryInfo.EsiEntryOffset
            });
        }
    }
}
