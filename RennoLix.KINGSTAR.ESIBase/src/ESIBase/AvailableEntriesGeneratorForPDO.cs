using ESIParser;
using System.Collections.Generic;

namespace ESIBase
{
    /// <summary>
    /// 1. Use the PDOs to match all avaiable entries if we can't get the matching result with the dictionary
    /// 2. We will match all of them by hard coded name first, if it's not matched, we will use hard coded index lookups.
    /// </summary>
    public static class AvailableEntriesGeneratorForPDO
    {
        public static DefaultAvailableEntryMappings GetDefaultAvailableEntryMappings(IEnumerable<PdoType> pdos)
        {
            var availableEntries = new DefaultAvailableEntryMappings();

            foreach (var pdo in pdos)
            {
                foreach (var pdoEntry in pdo.Entry)
                {
                    // This is the reverse of the dictionary priority: a name match overwrites,
                    // while an index match only fills gaps. Both store the hard-coded index, not
                    // the PDO entry's index.
                    if (KSSupportedEntryHardCodedInfo.CapitalNameToHardCodedEntryInfo.TryGetValue((pdoEntry.Name ?? "").ToUpper(), out var nameMatchedInfo))
                    {
                        AvailableEntriesGeneratorBase.AddorUpdateToAvailableEntries(nameMatchedInfo.Index, nameMatchedInfo.SubIndex, pdoEntry.BitLen, nameMatchedInfo, availableEntries);
                    }
                    else if (KSSupportedEntryHardCodedInfo.IndexToHardCodedEntryInfo.TryGetValue(pdoEntry.Index.Index, out var indexMatchedInfo))
                    {
                        AvailableEntriesGeneratorBase.AddToAvailableEntriesIfNotExist(indexMatchedInfo.Index, indexMatchedInfo.SubIndex, pdoEntry.BitLen, indexMatchedInfo, availableEntries);
                    }
                }
            }

            return availableEntries;
        }
    }
}
