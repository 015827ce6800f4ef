namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// The tuple reports the block, the address and whether an empty slot exists.
    /// </summary>
    public interface INewModbusVarAddressGetter
    {
        (ModbusBlock Block, int Address, bool HasEmpty) GetAddressForNewVar();
        /// <summary>
        /// Returns null when the block has no free address.
        /// </summary>
        int? GetAddressForNewVar(ModbusBlock block);
    }
}
