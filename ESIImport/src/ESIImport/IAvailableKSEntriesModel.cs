using System;
using System.Collections.Generic;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;

namespace ESIImport
{
    /// <summary>
    /// A contract to provide/access a collection of the available KS entries
    /// </summary>
    public interface IAvailableKSEntriesModel
    {
        /// <summary>
        /// Information of all entries available, including those do not have an offset(Byte address/Bit offset)
        /// </summary>
        SmartCollection<KSSupportedEntryInfo> AvailableKSEntries { get; }
        /// <summary>
        /// Information of all entries available, plus number of entries with an offset(Byte address/Bit offset) wheich should be added according to the max axis count
        /// </summary>
        SmartCollection<KSSupportedEntryInfo> AvailableKSEntriesForAllAxes { get; }
        /// <summary>
        /// A dictionary. key entry is an application entry in the Entries enum; value info is available entry info in the available KS entries with the added number of
        /// entries to make the available entries contain as many entries as needed for all axis
        /// </summary>
        Dictionary<KSSupportedEntry, KSSupportedEntryInfo> EntryToAvailableEntry { get; }
        /// <summary>
        /// Looks up the available entry info for the given entry key, drawn from the same per-axis
        /// collection the other members expose.
        /// </summary>
        KSSupportedEntryInfo GetAvailableEntry(EntryKey key);
    }
}
