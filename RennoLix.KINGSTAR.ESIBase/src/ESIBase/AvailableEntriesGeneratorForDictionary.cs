using ESIParser;
using System.Linq;

namespace ESIBase
{
    /// <summary>
    /// 1. Use the dictionary to match all avaiable dictionary objects and sub items, and we will match all of them by hard coded index lookups first, if it's not matched, we will use hard coded name.
    /// 2. Get all valid entries into a dictionary
    /// 3. Filter out all available entries by checking 'isPdoMappingAllowed'
    /// </summary>
    public static class AvailableEntriesGeneratorForDictionary
    {
        public static DefaultAvailableEntryMappings GetDefaultAvailableEntryMappings(DictionaryObjectMappings objectMappings)
        {
            var availableEntries = new DefaultAvailableEntryMappings();

            foreach (var dicObject in objectMappings.DictionaryObjects)
            {
                AddToAvailableEntriesIfMatched(availableEntries, dicObject, objectMappings);
            }

            return availableEntries;
        }

        /// <summary>
        /// Mappings of entries already chosen, such as a device's stored available entries. Throws
        /// when an entry or its key appears twice.
        /// </summary>
        public static DefaultAvailableEntryMappings GetAvailableEntryMappings(RennoLix.KINGSTAR.AppCore.SmartCollection<KSSupportedEntryInfo> availableKSEntries)
        {
            var mappings = new DefaultAvailableEntryMappings();
            foreach (var info in availableKSEntries)
            {
                AvailableEntriesGeneratorBase.AddWithCheck(mappings.KeyToAvailableEntries, new EntryKey(info), info);
                mappings.EntryToAvailableEntry.Add(info.Entry, info);
            }
            return mappings;
        }

        private static void AddToAvailableEntriesIfMatched(DefaultAvailableEntryMappings mappings, ObjectType dicObject, DictionaryObjectMappings objectMappings)
        {
            // An index match may replace an earlier name match. A name match only fills gaps.
            if (KSSupportedEntryHardCodedInfo.IndexToHardCodedEntryInfo.TryGetValue(dicObject.IndexValue, out var indexMatchedInfo))
            {
                if (!IsPdoMappingAllowed(dicObject, indexMatchedInfo.SubIndex, objectMappings))
                {
                    return;
                }
                AvailableEntriesGeneratorBase.AddorUpdateToAvailableEntries(dicObject.IndexValue, indexMatchedInfo.SubIndex, dicObject.BitSize, indexMatchedInfo, mappings);
                return;
            }

            // A null name is matched as empty.
            if (KSSupportedEntryHardCodedInfo.CapitalNameToHardCodedEntryInfo.TryGetValue((dicObject.Name ?? "").ToUpper(), out var nameMatchedInfo))
            {
                if (!IsPdoMappingAllowed(dicObject, nameMatchedInfo.SubIndex, objectMappings))
                {
                    return;
                }
                AvailableEntriesGeneratorBase.AddToAvailableEntriesIfNotExist(dicObject.IndexValue, nameMatchedInfo.SubIndex, dicObject.BitSize, nameMatchedInfo, mappings);
            }
        }

        public static bool IsPdoMappingAllowed(ObjectType dicObject, uint subIndex, DictionaryObjectMappings objectMappings)
        {
            return ObjectPdoMappingAllowed(dicObject) || SubIndexPdoMappingAllowed(dicObject, subIndex, objectMappings);
        }

        private static bool ObjectPdoMappingAllowed(ObjectType dicObject)
        {
            return dicObject.Flags?.PdoMapping.Get().Any() == true;
        }

        /// <summary>
        /// subIndex is used as a position in the SubItem list. A missing type or an out of range
        /// position gives false.
        /// </summary>
        private static bool SubIndexPdoMappingAllowed(ObjectType dicObject, uint subIndex, DictionaryObjectMappings objectMappings)
        {
            if (!objectMappings.TypeNameToDataType.TryGetValue(dicObject.Type, out var dataType))
            {
                return false;
            }

            var subItems = (dataType?.SubItem).Get().ToList();
            if (subItems.Count <= subIndex)
            {
                return false;
            }
            return subItems[(int)subIndex].Flags?.PdoMapping.Get().Any() == true;
        }
    }
}
