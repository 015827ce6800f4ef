/*
 * Works out where well-known objects sit inside each PDO, bit by bit. For every PDO it walks the
 * entries in order while keeping a running bit offset, and checks each entry against every item of
 * PdoLookUps.PDO_LOOKUPS. An entry matches an item by index or by name, ignoring case. A match
 * records an assignment entry under the item's name, holding the entry's offset and bit length.
 * DevicePostProcessor calls this after each PDO's bit length has been summed from its entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ESI42
{
    public class AssignmentEntriesUpdator
    {
        public static void UpdateKsAssignmentEntries(IEnumerable<KSPdoType> pdos)
        {
            foreach (KSPdoType pdo in pdos)
            {
                UpdateAssignmentEntries(pdo);
            }
        }

        private static void UpdateAssignmentEntries(KSPdoType pdo)
        {
            // An entry's offset is the sum of the BitLen of the entries before it: entries of 16,
            // 32 and 8 bits sit at offsets 0, 16 and 48.
            var currentOffset = 0;
            foreach (PdoTypeEntry entry in pdo.Entry.Get<PdoTypeEntry>())
            {
                CreateOrUpdateAssignmentEntriesByLookups(entry, pdo, currentOffset);
                currentOffset += entry.BitLen;
            }
        }

        private static void CreateOrUpdateAssignmentEntriesByLookups(PdoTypeEntry entry, KSPdoType pdo, int currentOffset)
        {
            foreach (PDOLookUp lookup in PdoLookUps.PDO_LOOKUPS)
            {
                CreateOrUpdateAssignmentEntry(lookup, entry, pdo, currentOffset);
            }
        }

        private static void CreateOrUpdateAssignmentEntry(PDOLookUp lookUpItem, PdoTypeEntry entry, KSPdoType pdo, int currentOffset)
        {
            bool IsEntrySameIndexWithLookup() => entry.Index.Index == lookUpItem.Index;

            bool IsEntrySameNameWithLookup() => string.Compare(entry.Name, lookUpItem.Name, StringComparison.OrdinalIgnoreCase) == 0;

            if (IsEntrySameIndexWithLookup() || IsEntrySameNameWithLookup())
            {
                if (pdo.AssignmentEntry == null)
                {
                    pdo.AssignmentEntry = new ObservableCollection<KSPdoAssignmentEntry>();
                }

                KSPdoAssignmentEntry pdoAssignmentEntry = pdo[lookUpItem.Name];
                if (pdoAssignmentEntry == null)
                {
                    pdo.AssignmentEntry.Add(new KSPdoAssignmentEntry
                    {
                        Name = lookUpItem.Name,
                        Offset = currentOffset,
                        BitLen = entry.BitLen,
                    });
                }
                else
                {
                    // An existing entry is overwritten only on an index match. A later index match
                    // therefore replaces values first written by a name match, while a name-only
                    // match never replaces earlier values.
                    if (IsEntrySameIndexWithLookup())
                    {
                        pdoAssignmentEntry.Offset = currentOffset;
                        pdoAssignmentEntry.BitLen = entry.BitLen;
                    }
                }
            }
        }
    }
}
