/*
 * Identifying data for comparing modules: vendor ID, product code, alias address, explicit ID and
 * index.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleComparisonInfo
    {
        uint VendorId { get; }
        uint ProductCode { get; }
        ushort AliasAddress { get; }
        ushort ExplicitId { get; }
        int Index { get; }
    }
}
