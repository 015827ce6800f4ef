/*
 * Read-only description of one PDO entry: index, subindex, bit length, name.
 */
namespace ESIBase43
{
    public interface IPdoEntryInfo
    {
        uint Index { get; }
        uint SubIndex { get; }
        int BitLen { get; }
        string Name { get; }
    }
}
