/*
 * Builds the tool's PDO models from ESI PDO descriptions. GetPdos copies each PDO's index, name,
 * flags and sync manager, derives the maximum entry count from the object dictionary and the
 * corrected entries and bit length from the ESI entries, seeds the entry selection from those
 * corrections, and then lets the PDO work out its applied entries for the given configuration
 * type.
 */
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using ESIParser43;

namespace ESIBase43
{
    public static class KSPdoGenerator
    {
        public static IEnumerable<KSPdo> GetPdos(
            PdoDir dir,
            IEnumerable<PdoType> pdos,
            bool isPdoConfigSupported,
            PdoConfigType configType,
            DictionaryObjectMappings objectMappings,
            DefaultAvailableEntryMappings availableMappings)
        {
            // The method is an iterator, so PDOs are built only when the result is enumerated and
            // are built again on each new enumeration; callers that need stable objects
            // materialize the result.
            foreach (var pdo in pdos)
            {
                // DefaultSm and ManualSm both start from the ESI sync manager, and CorrectedBitLen
                // is the sum of the ESI entry bit lengths, for example 16 + 32 = 48 for two
                // entries.
                var longPdo = new KSPdo(dir)
                {
                    EsiPdo = pdo,
                    Index = pdo.Index.Index,
                    Name = pdo.Name,
                    Fixed = pdo.Fixed,
                    DefaultSm = pdo.Sm,
                    ManualSm = pdo.Sm,
                    MaxEntryCount = GetMaxEntryCount(pdo.Index.Index, objectMappings.IndexToDictionaryObjects, objectMappings.TypeNameToDataType),
                    EntriesCorrection = GetDefaultEntriesCorrection(Utils.Get<PdoTypeEntry>(pdo.Entry), dir).ToSmartCollection(),
                    CorrectedBitLen = Utils.Get<PdoTypeEntry>(pdo.Entry).Sum(b => b.BitLen),
                    Virtual = pdo.Virtual
                };

                // Selection is from "Defaults", HEX edit also will be using these values for creating the initial entry selections.
                longPdo.EntriesSelection = longPdo.EntriesCorrection.Select(b => new SelectedEntry
                {
                    Entry = b.Entry,
                    Index = b.Index,
                    SubIndex = b.SubIndex
                }).ToSmartCollection();

                // Runs after the selection is set, since the applied entries and bit length are
                // worked out from the state built above.
                longPdo.UpdateAppliedEntriesAndBitLen(isPdoConfigSupported, configType, availableMappings.EntryToAvailableEntry);

                yield return longPdo;
            }
        }

        public static IEnumerable<CorrectedEntry> GetDefaultEntriesCorrection(
            IEnumerable<IPdoEntryInfo> entries,
            PdoDir dir)
        {
            // Delegates entry processing to PdoEntriesProcessor and only supplies how each
            // processed entry becomes a CorrectedEntry with its offset, bit length, index and
            // sub-index.
            return PdoEntriesProcessor<CorrectedEntry>.CreateEntries(
                entries,
                dir,
                entryInfo =>
                {
                    return new CorrectedEntry
                    {
                        Entry = entryInfo.Entry,
                        Offset = entryInfo.EsiEntryOffset,
                        BitLen = entryInfo.EsiEntryBitLen,
                        Index = entryInfo.EsiEntryIndex,
                        SubIndex = entryInfo.EsiEntrySubIndex,
                    };
                });
        }

        public static int GetMaxEntryCount(uint pdoIndex, Dictionary<uint, List<ObjectType>> indexToDicObjects, Dictionary<string, DataTypeType> typeToDataType)
        {
            // With no dictionary object at the PDO index, the PDO is treated as allowing zero
            // entries.
            if (!indexToDicObjects.TryGetValue(pdoIndex, out var objects))
            {
                return 0;
            }

            // Several objects can share the index; the largest count among them is used.
            return objects.Select(b => GetMaxEntryCountFromDicObj(b.Type)).Max();

            int GetMaxEntryCountFromDicObj(string objectType)
            {
                if (typeToDataType.TryGetValue(objectType, out var dataType) && Utils.Get<SubItemType>(dataType.SubItem).Count() > 0)
                {
                    // The count is the number of sub-items minus one, so a data type with 9
                    // sub-items gives 8; data types that are missing or have no sub-items give 0.
                    return dataType.SubItem.Count() - 1;
                }

                return 0;
            }
        }
    }
}
