/*
 * Builds lookups of supported entries from dictionary objects or PDO entries by matching each one
 * against hard-coded entry info, first by index or by upper-cased name. Each result is a
 * DefaultAvailableEntryMappings with two dictionaries, one keyed by entry and one by
 * direction/index/subindex, and every add writes to both so they stay in step. AddWithCheck throws
 * when a key is already held by another entry. In the dictionary path an index match replaces an
 * existing entry and a name match only fills a gap. In the PDO path it is the other way round: a
 * name match replaces and an index match only fills a gap.
 */
using ESIParser43;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase43
{
    public static class AvailableEntriesGeneratorBase
    {
        /// <summary>
        /// Only the object mappings are used; the result is whatever the dictionary-based generator
        /// builds.
        /// </summary>
        public static DefaultAvailableEntryMappings GetAvailableEntryMappings(IEnumerable<PdoType> pdos, DictionaryObjectMappings objectMappings)
        {
            return AvailableEntriesGeneratorForDictionary.GetDefaultAvailableEntryMappings(objectMappings);
        }

        /// <summary>
        /// Inserts a new entry into both maps, or replaces an entry that is already present under
        /// the same KSSupportedEntry, moving it to its new key.
        /// </summary>
        public static void AddorUpdateToAvailableEntries(uint index, uint subIndex, int bitLen, SupportedEntryInfo hardCodedInfo, DefaultAvailableEntryMappings mappings)
        {
            KSSupportedEntryInfo ent = GetAvialableEntry(index, subIndex, bitLen, hardCodedInfo);
            if (!mappings.EntryToAvailableEntry.ContainsKey(ent.Entry))
            {
                mappings.EntryToAvailableEntry.Add(ent.Entry, ent);
                AddWithCheck(mappings.KeyToAvailableEntries, new EntryKey(ent), ent);
                return;
            }
            // The old key is removed before the new one is added, so updating an entry at an
            // unchanged key does not trip AddWithCheck on itself.
            KSSupportedEntryInfo existing = mappings.EntryToAvailableEntry[ent.Entry];
            mappings.KeyToAvailableEntries.Remove(new EntryKey(existing));
            AddWithCheck(mappings.KeyToAvailableEntries, new EntryKey(ent), ent);
            mappings.EntryToAvailableEntry[ent.Entry] = ent;
        }

        public static void AddToAvailableEntriesIfNotExist(uint index, uint subIndex, int bitLen, SupportedEntryInfo hardCodedInfo, DefaultAvailableEntryMappings mappings)
        {
            // This checks hardCodedInfo.Entry, which is the same value GetAvialableEntry copies
            // into the new entry's Entry.
            if (mappings.EntryToAvailableEntry.ContainsKey(hardCodedInfo.Entry))
            {
                return;
            }
            KSSupportedEntryInfo ent = GetAvialableEntry(index, subIndex, bitLen, hardCodedInfo);
            mappings.EntryToAvailableEntry.Add(ent.Entry, ent);
            AddWithCheck(mappings.KeyToAvailableEntries, new EntryKey(ent), ent);
        }

        /// <summary>
        /// BitLen comes from the hard-coded info when it has one, and otherwise from the caller.
        /// For example, a null hard-coded BitLen and a bitLen of 16 give 16, while a hard-coded 8
        /// gives 8 whatever the caller passes.
        /// </summary>
        private static KSSupportedEntryInfo GetAvialableEntry(uint index, uint subIndex, int bitLen, SupportedEntryInfo hardCodedInfo)
        {
            KSSupportedEntryInfo result = new KSSupportedEntryInfo
            {
                Index = index,
                SubIndex = subIndex,
                Entry = hardCodedInfo.Entry,
                BitLen = (hardCodedInfo.BitLen ?? bitLen)
            };
            return result;
        }

       /// <summary>
       /// Merges into baseEntries and returns it. An entry from toAdd is taken only when both its
       /// KSSupportedEntry and its key are free, so on any clash baseEntries wins. Because the key
       /// is checked first, AddWithCheck cannot throw here.
       /// </summary>
       public static DefaultAvailableEntryMappings AddEntries(this DefaultAvailableEntryMappings baseEntries,
            DefaultAvailableEntryMappings toAdd)
        {
            foreach (KSSupportedEntryInfo availableEntry in toAdd.AvailableEntries)
            {
                if (!baseEntries.EntryToAvailableEntry.ContainsKey(availableEntry.Entry))
                {
                    var entryKey = new EntryKey(availableEntry.Dir, availableEntry.Index, availableEntry.SubIndex);

                    if(!baseEntries.KeyToAvailableEntries.ContainsKey(entryKey))
                    {
                        baseEntries.EntryToAvailableEntry.Add(availableEntry.Entry, availableEntry);
                        AddWithCheck(baseEntries.KeyToAvailableEntries, entryKey, availableEntry);
                    }

                }                
            }
            return baseEntries;
        }

        /// <summary>
        /// Two entries that resolve to the same direction/index/subindex count as a configuration
        /// error, and the message names both of them.
        /// </summary>
        public static void AddWithCheck(this Dictionary<EntryKey, KSSupportedEntryInfo> mappings, EntryKey key, KSSupportedEntryInfo value)
        {
            if (mappings.ContainsKey(key))
            {
                throw new Exception(string.Format("The same index/subindex {0}/{1} is used for two different entries: {2} and {3}", key.Index, key.SubIndex, mappings[key].Entry, value.Entry));
            }
            mappings.Add(key, value);
        }
    }

    public static class AvailableEntriesGeneratorForDictionary
    {
        /// <summary>
        /// Each dictionary object is tried on its own, in the order DictionaryObjects yields them,
        /// so a later index match can replace an earlier one.
        /// </summary>
        public static DefaultAvailableEntryMappings GetDefaultAvailableEntryMappings(DictionaryObjectMappings objectMappings)
        {
            DefaultAvailableEntryMappings mappings = new DefaultAvailableEntryMappings();
            foreach (ObjectType dicObject in objectMappings.DictionaryObjects)
            {
                AddToAvailableEntriesIfMatched(mappings, dicObject, objectMappings);
            }
            return mappings;
        }

        /// <summary>
        /// The key map is written before the entry map, so a duplicate key throws from
        /// AddWithCheck. A duplicate entry with a free key throws from Dictionary.Add, after its
        /// key has already been stored.
        /// </summary>
        public static DefaultAvailableEntryMappings GetAvailableEntryMappings(SmartCollection<KSSupportedEntryInfo> availableKSEntries)
        {
            DefaultAvailableEntryMappings mappings = new DefaultAvailableEntryMappings();
            foreach (KSSupportedEntryInfo info in availableKSEntries)
            {
                AvailableEntriesGeneratorBase.AddWithCheck(mappings.KeyToAvailableEntries, new EntryKey(info), info);
                mappings.EntryToAvailableEntry.Add(info.Entry, info);
            }
            return mappings;
        }

        private static void AddToAvailableEntriesIfMatched(DefaultAvailableEntryMappings mappings, ObjectType dicObject, DictionaryObjectMappings objectMappings)
        {
            SupportedEntryInfo hardCodedInfo;
            // Matching by index takes priority. Name matching compares the upper-cased object
            // name, and a null name is treated as an empty string.
            if (KSSupportedEntryHardCodedInfo.IndexToHardCodedEntryInfo.TryGetValue(dicObject.IndexValue, out hardCodedInfo))
            {
                if (!IsPdoMappingAllowed(dicObject, hardCodedInfo, objectMappings))
                {
                    return;
                }
                AvailableEntriesGeneratorBase.AddorUpdateToAvailableEntries(dicObject.IndexValue, hardCodedInfo.SubIndex, dicObject.BitSize, hardCodedInfo, mappings);
            }
            else if (KSSupportedEntryHardCodedInfo.CapitalNameToHardCodedEntryInfo.TryGetValue((dicObject.Name ?? "").ToUpper(), out hardCodedInfo))
            {
                if (!IsPdoMappingAllowed(dicObject, hardCodedInfo, objectMappings))
                {
                    return;
                }
                AvailableEntriesGeneratorBase.AddToAvailableEntriesIfNotExist(dicObject.IndexValue, hardCodedInfo.SubIndex, dicObject.BitSize, hardCodedInfo, mappings);
            }
        }

        /// <summary>
        /// An entry is admitted when PDO mapping is allowed either on the object as a whole or on
        /// the sub-item at the hard-coded subindex.
        /// </summary>
        private static bool IsPdoMappingAllowed(ObjectType dicObject, SupportedEntryInfo hardCodedInfo, DictionaryObjectMappings objectMappings)
        {
            return ObjectPdoMappingAllowed(dicObject)
                || SubIndexPdoMappingAllowed(dicObject, hardCodedInfo, objectMappings);
        }

        private static bool ObjectPdoMappingAllowed(ObjectType dicObject)
        {
            // True when the object's PdoMapping flag yields any value.
            return Utils.Get(dicObject.Flags?.PdoMapping).Any();
        }

        /// <summary>
        /// Resolves the object's data type by its type name and reads the sub-item at the position
        /// given by the hard-coded subindex. It returns false when the type is unknown or has too
        /// few sub-items; for example, subindex 3 needs at least four sub-items.
        /// </summary>
        private static bool SubIndexPdoMappingAllowed(ObjectType dicObject, SupportedEntryInfo hardCodedInfo, DictionaryObjectMappings objectMappings)
        {
            DataTypeType dataType;
            if (!objectMappings.TypeNameToDataType.TryGetValue(dicObject.Type, out dataType))
            {
                return false;
            }
            var subItemDefinitions = Utils.Get(dataType?.SubItem).ToList();
            if (subItemDefinitions.Count <= hardCodedInfo.SubIndex)
            {
                return false;
            }
            return Utils.Get(subItemDefinitions[(int)hardCodedInfo.SubIndex].Flags?.PdoMapping).Any();
        }
    }

    public static class AvailableEntriesGeneratorForPDO
    {
        /// <summary>
        /// Entries are stored under the hard-coded Index and SubIndex, not the PDO entry's own
        /// index. The bit length comes from the PDO entry unless the hard-coded info overrides it.
        /// </summary>
        public static DefaultAvailableEntryMappings GetDefaultAvailableEntryMappings(IEnumerable<PdoType> pdos)
        {
            DefaultAvailableEntryMappings mappings = new DefaultAvailableEntryMappings();
            foreach (PdoType pdo in pdos)
            {
                foreach (PdoTypeEntry pdoEntry in pdo.Entry)
                {
                    SupportedEntryInfo hardCodedInfo;
                    if (KSSupportedEntryHardCodedInfo.CapitalNameToHardCodedEntryInfo.TryGetValue((pdoEntry.Name ?? "").ToUpper(), out hardCodedInfo))
                    {
                        AvailableEntriesGeneratorBase.AddorUpdateToAvailableEntries(hardCodedInfo.Index, hardCodedInfo.SubIndex, pdoEntry.BitLen, hardCodedInfo, mappings);
                    }
                    else if (KSSupportedEntryHardCodedInfo.IndexToHardCodedEntryInfo.TryGetValue(pdoEntry.Index.Index, out hardCodedInfo))
                    {
                        AvailableEntriesGeneratorBase.AddToAvailableEntriesIfNotExist(hardCodedInfo.Index, hardCodedInfo.SubIndex, pdoEntry.BitLen, hardCodedInfo, mappings);
                    }
                }
            }
            return mappings;
        }
    }

    /// <summary>
    /// Holds two views of the same set of entries; the generator methods keep them consistent.
    /// </summary>
    public class DefaultAvailableEntryMappings
    {
        public Dictionary<EntryKey, KSSupportedEntryInfo> KeyToAvailableEntries { get; } = new Dictionary<EntryKey, KSSupportedEntryInfo>();

        public Dictionary<KSSupportedEntry, KSSupportedEntryInfo> EntryToAvailableEntry { get; } =
            new Dictionary<KSSupportedEntry, KSSupportedEntryInfo>();

        /// <summary>
        /// Enumerated from the key map, so the order follows that dictionary.
        /// </summary>
        public IEnumerable<KSSupportedEntryInfo> AvailableEntries
        {
            get { return KeyToAvailableEntries.Values; }
        }

        /// <summary>
        /// Returns null when no entry is stored under the key.
        /// </summary>
        public KSSupportedEntryInfo GetAvailableEntry(EntryKey key)
        {
            KSSupportedEntryInfo kSSupportedEntryInfo;
            KeyToAvailableEntries.TryGetValue(key, out kSSupportedEntryInfo);
            return kSSupportedEntryInfo;
        }
    }

    /// <summary>
    /// Identifies an entry slot by PDO direction, object index and subindex.
    /// </summary>
    public struct EntryKey
    {
        public EntryKey(PdoDir dir, uint index, uint subIndex)
        {
            Dir = dir;
            Index = index;
            SubIndex = subIndex;
        }

        public EntryKey(KSSupportedEntryInfo supportedEntryInfo) : this(supportedEntryInfo.Dir, supportedEntryInfo.Index, supportedEntryInfo.SubIndex)
        {
        }

        public PdoDir Dir { get; }
        public uint Index { get; }
        public uint SubIndex { get; }

        /// <summary>
        /// The hash is taken from the formatted string, so keys with equal fields hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            // Index and SubIndex are written in hex: index 0x6000 and subindex 1 give
            // "<dir>_6000_1", where <dir> is the direction's integer value.
            return string.Format("{0}_{1:X}_{2:X}", (int)Dir, Index, SubIndex);
        }
    }
}
