/*
 * Turns a sequence of PDO entries into caller-built results. Each entry is resolved to a supported
 * entry by direction, index, subindex and name, and gets its bit offset within the PDO. Results
 * are produced lazily as the sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using ESIParser;
using ESIBase;

namespace ESIBase43
{
    public class PdoEntriesProcessor<T>
    {
        public static IEnumerable<T> CreateEntries(IEnumerable<IPdoEntryInfo> entries, PdoDir dir, Func<EntryInfo, T> resultCreator)
        {
            // The offset is a running total of earlier bit lengths; entries of 8, 16 and 8 bits
            // get offsets 0, 8 and 24.
            int esiEntryOffset = 0;
            foreach (IPdoEntryInfo esiEntry in entries)
            {
                KSSupportedEntryInfo kbEntry = KSSupportedEntryHardCodedInfo.GetSupportedEntry(new EntryKey(dir, esiEntry.Index, esiEntry.SubIndex), esiEntry.Name);
                if (kbEntry != null)
                {
                    yield return resultCreator.Invoke(new EntryInfo(kbEntry.Entry, esiEntry.Index, esiEntry.SubIndex, esiEntry.BitLen, esiEntryOffset));
                }
                else
                {
                    // Unmatched entries still produce a result, so offsets stay correct: Tx gives
                    // the input placeholder and any other direction the output one.
                    yield return resultCreator.Invoke(new EntryInfo((dir == PdoDir.Tx) ? KSSupportedEntry.I_NotSupported : KSSupportedEntry.O_NotSupported, esiEntry.Index, esiEntry.SubIndex, esiEntry.BitLen, esiEntryOffset));
                }
                esiEntryOffset += esiEntry.BitLen;
            }
        }

        public class EntryInfo
        {
            public EntryInfo(KSSupportedEntry entry, uint esiEntryIndex, uint esiEntrySubIndex, int esiEntryBitLen, int esiEntryOffset)
            {
                Entry = entry;
                EsiEntryIndex = esiEntryIndex;
                EsiEntrySubIndex = esiEntrySubIndex;
                EsiEntryBitLen = esiEntryBitLen;
                EsiEntryOffset = esiEntryOffset;
            }

            public KSSupportedEntry Entry { get; }
            public uint EsiEntryIndex { get; }
            public uint EsiEntrySubIndex { get; }
            public int EsiEntryBitLen { get; }
            public int EsiEntryOffset { get; }
        }
    }
}
