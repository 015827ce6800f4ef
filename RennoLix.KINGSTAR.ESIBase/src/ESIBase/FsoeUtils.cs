/*
 * Finds the FSoE safety PDO in either an ESI PDO list or a KS PDO list, using one generic search.
 * A PDO qualifies when at least MIN_FSOE_PDO_ENTRIES of its entries have a name containing "FSoE"
 * in any letter case. The first qualifying PDO in list order is returned, or null if none
 * qualifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIBase
{
    public static class FsoeUtils
    {
        public const int MIN_FSOE_PDO_ENTRIES = 2;

        public const string FSOE_ENTRY_NAME = "FSoE";

        public static PdoType GetSafetyPdo(IEnumerable<PdoType> pdos)
        {
            return GetSafetyPdo<PdoType, PdoTypeEntry>(pdos, pdo => pdo.Entry ?? Enumerable.Empty<PdoTypeEntry>(), IsFsoeEntry);
        }

        public static KSPdo GetSafetyPdo(IEnumerable<KSPdo> pdos)
        {
            return GetSafetyPdo<KSPdo, AppliedEntry>(pdos, pdo => pdo.AppliedEntries, IsFsoeEntry);
        }

        private static TPdo GetSafetyPdo<TPdo, TEntry>(IEnumerable<TPdo> pdos, Func<TPdo, IEnumerable<TEntry>> entriesSelector, Func<TEntry, bool> isFsoeEntry)
        {
            // Example: entries named "FSoE Command", "Data" and "fsoe crc" give two matches,
            // enough to qualify; entries with null names never match.
            return pdos.FirstOrDefault(pdo => entriesSelector(pdo).Count(entry => isFsoeEntry(entry)) >= MIN_FSOE_PDO_ENTRIES);
        }

        public static bool IsFsoeEntry(PdoTypeEntry entry)
        {
            return entry.Name != null && entry.Name.Contains(FSOE_ENTRY_NAME, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsFsoeEntry(AppliedEntry entry)
        {
            return entry.Name != null && entry.Name.Contains(FSOE_ENTRY_NAME, StringComparison.OrdinalIgnoreCase);
        }
    }
}
