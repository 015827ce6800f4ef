/*
 * Holds the lookup tables of available entries: each entry is keyed by direction, index and
 * subindex, and also by its supported-entry value. EntryKey is a value key whose hash comes from
 * its text form, so two keys with equal fields hash alike and, as struct fields are compared by
 * value, are equal.
 */
using ESIParser;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public class DefaultAvailableEntryMappings
    {
        public IEnumerable<KSSupportedEntryInfo> AvailableEntries => KeyToAvailableEntries.Values;

        public KSSupportedEntryInfo GetAvailableEntry(EntryKey key)
        {
            // A missing key leaves availableEntry at its default, which is returned instead of
            // throwing.
            KeyToAvailableEntries.TryGetValue(key, out var availableEntry);
            return availableEntry;
        }

        public Dictionary<EntryKey, KSSupportedEntryInfo> KeyToAvailableEntries { get; } = new Dictionary<EntryKey, KSSupportedEntryInfo>();
        public Dictionary<KSSupportedEntry, KSSupportedEntryInfo> EntryToAvailableEntry { get; } = new Dictionary<KSSupportedEntry, KSSupportedEntryInfo>();
        public Dictionary<EntryKey, KSSupportedEntryInfo> KeyToAllAxesAvailableEntries { get; } = new Dictionary<EntryKey, KSSupportedEntryInfo>();
    }

    public struct EntryKey
    {
        public EntryKey(PdoDir dir, uint index, uint subIndex)
        {
            Dir = dir;
            Index = index;
            SubIndex = subIndex;
        }

        public EntryKey(KSSupportedEntryInfo supportedEntryInfo)
            : this(supportedEntryInfo.Dir, supportedEntryInfo.Index, supportedEntryInfo.SubIndex)
        {
        }

        public PdoDir Dir { get; }
        public uint Index { get; }
        public uint SubIndex { get; }

        public override int GetHashCode() => ToString().GetHashCode();

        public override string ToString()
        {
            // Example: index 0x6040 and subindex 0x1 give "<dir>_6040_1"; the underscores keep
            // index and subindex apart, so 0x60 with 0x40 and 0x604 with 0x0 do not collide.
            return $"{(int)Dir}_{Index:X}_{SubIndex:X}";
        }
    }
}
