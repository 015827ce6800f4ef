/*
 * Copies ESI PDO metadata onto KS PDOs that have the same index. Every pair is matched first, and
 * no copying starts before that. Each matched KS PDO then takes Mandatory and the exclusion lists.
 * Blank entry names are filled when dbVersion is below 2, and blank entry data types when it is
 * below 3. Version 1 fills both, version 2 fills only types, and version 3 or later copies only
 * the PDO-level fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;

namespace ESIBase
{
    public static class PdoFixer
    {
        public static void CopyInfoFromEsiPdo(IEnumerable<PdoType> esiPdos, IEnumerable<KSPdo> ksPdos, uint dbVersion)
        {
            // Building the whole map first means a missing match throws before any KS PDO has been
            // changed.
            var kspdoToEsiPdoDic = LinkEsiPdoToKsPdo(esiPdos, ksPdos);            

            foreach (var ksPdo in kspdoToEsiPdoDic.Keys)
            {
                var esiPdo = kspdoToEsiPdoDic[ksPdo];

                ksPdo.Mandatory = esiPdo.Mandatory;
                ksPdo.ExcludePdos = new KSHexList(esiPdo.ExcludePdos);
                ksPdo.ExcludedSms = new SmartCollection<int>(esiPdo.ExcludedSms);

                if (dbVersion < 2)
                    SetAppliedEntryNameByEsiPdo(ksPdo.AppliedEntries, esiPdo);

                if (dbVersion < 3)
                    SetAppliedEntryTypeByEsiPdo(ksPdo.AppliedEntries, esiPdo);
            }
        }

        static Dictionary<KSPdo, PdoType> LinkEsiPdoToKsPdo(IEnumerable<PdoType> esiPdos, IEnumerable<KSPdo> ksPdos)
        {
            Dictionary<KSPdo, PdoType> kspdoToEsipdo = new Dictionary<KSPdo, PdoType>();

            Dictionary<uint, PdoType> index2EsiPdoDic = new Dictionary<uint, PdoType>();
            foreach (var esiPdo in esiPdos)
            {
                // Only the first ESI PDO with a given index is kept, and later duplicates are
                // ignored.
                if (!index2EsiPdoDic.ContainsKey(esiPdo.Index.Index))
                {
                    index2EsiPdoDic.Add(esiPdo.Index.Index, esiPdo);
                }
            }

            foreach (var ksPdo in ksPdos)
            {
                if (!index2EsiPdoDic.ContainsKey(ksPdo.Index))
                {
                    throw new Exception("No corresponding ESI PDO for KSPdo " + ksPdo.IndexText);
                }
                // Dictionary.Add throws if ksPdos yields the same key twice.
                kspdoToEsipdo.Add(ksPdo, index2EsiPdoDic[ksPdo.Index]);
            }

            return kspdoToEsipdo;
        }

        static void SetAppliedEntryNameByEsiPdo(IEnumerable<AppliedEntry> appliedEntries, PdoType esiPdo)
        {
            appliedEntries.ForEach(appliedEntry =>
            {
                // Existing names are kept, and only null or empty ones are filled.
                if (!string.IsNullOrEmpty(appliedEntry.Name))
                    return;

                // Takes the first ESI entry that the applied entry matches by index and subindex.
                // If none matches, the name becomes null.
                appliedEntry.Name = esiPdo.Entry.FirstOrDefault(appliedEntry.IndexSubIndexMatch)?.Name;
            });
        }

        static void SetAppliedEntryTypeByEsiPdo(IEnumerable<AppliedEntry> appliedEntries, PdoType esiPdo)
        {
            appliedEntries.ForEach(appliedEntry =>
            {
                if (!string.IsNullOrEmpty(appliedEntry.DataType))
                    return;

                // Same rule as for names: a non-empty data type is kept, and when no entry matches
                // the type becomes null.
                appliedEntry.DataType = esiPdo.Entry.FirstOrDefault(appliedEntry.IndexSubIndexMatch)?.DataTypeValue;
            });
        }
    }
}
