/*
 * Describes a PDO by its index, its ordered entries and a fixed flag.
 */
using System.Collections.Generic;

namespace ESIBase43
{
    public interface IPdoInfo
    {
        uint Index { get; }
        IReadOnlyList<IPdoEntryInfo> Entries { get; }
        bool Fixed { get; }
    }
}
