using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// The device's available entries, and the same entries repeated for every axis; lookups go to
    /// the per-axis list.
    /// </summary>
    public class AvailableKSEntriesModel : IAvailableKSEntriesModel
    {
        public AvailableKSEntriesModel(SmartCollection<KSSupportedEntryInfo> availableKSEntries,
            SmartCollection<KSSupportedEntryInfo> availableKSEntriesForAllAxes)
        {
            AvailableKSEntries = availableKSEntries;
            AvailableKSEntriesForAllAxes = availableKSEntriesForAllAxes;
        }

        public SmartCollection<KSSupportedEntryInfo> AvailableKSEntries { get; }

        public SmartCollection<KSSupportedEntryInfo> AvailableKSEntriesForAllAxes { get; }

        /// <summary>
        /// Built on each read from the per-axis list; the first info of an entry wins.
        /// </summary>
        public Dictionary<KSSupportedEntry, KSSupportedEntryInfo> EntryToAvailableEntry
        {
            get
            {
                var result = new Dictionary<KSSupportedEntry, KSSupportedEntryInfo>();
                foreach (var info in AvailableKSEntriesForAllAxes.Where(info => !result.ContainsKey(info.Entry)))
                    result.Add(info.Entry, info);
                return result;
            }
        }

        /// <summary>
        /// Null when no entry has the key's direction, index and sub-index.
        /// </summary>
        public KSSupportedEntryInfo GetAvailableEntry(EntryKey key)
        {
            return AvailableKSEntriesForAllAxes.FirstOrDefault(info => new EntryKey(info).Equals(key));
        }
    }
}
