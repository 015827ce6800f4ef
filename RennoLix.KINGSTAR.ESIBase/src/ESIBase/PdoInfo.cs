using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    /// <summary>
    /// A PDO as the CoE command generator sees it: its index, its entries in order and whether it is
    /// fixed.
    /// </summary>
    public class PdoInfo : IPdoInfo
    {
        public PdoInfo(uint index, IEnumerable<IPdoEntryInfo> entries, bool isFixed)
        {
            Index = index;
            Entries = entries.Get().ToList();
            Fixed = isFixed;
        }

        public uint Index { get; }
        public IReadOnlyList<IPdoEntryInfo> Entries { get; }
        public bool Fixed { get; }
        public bool IndexDependOnSlot { get; set; }
    }

    /// <summary>
    /// One mapped object of a PDO: index, subindex and bit length.
    /// </summary>
    public class PdoEntryInfo : IPdoEntryInfo
    {
        public PdoEntryInfo(uint index, uint subIndex, int bitLen)
        {
            Index = index;
            SubIndex = subIndex;
            BitLen = bitLen;
        }

        public uint Index { get; }
        public uint SubIndex { get; }
        public int BitLen { get; }
        public bool IndexDependOnSlot { get; set; }
    }
}
