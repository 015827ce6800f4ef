namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// The tuple reports the block, the address and whether every block is full.
    /// </summary>
    public interface INewModbusVarAddressGetter
    {
        (ModbusBlock block, int bestAddress, bool allBlocksFull) GetAddressForNewVar();
        /// <summary>
        /// Returns null when the block has no free address.
        /// </summary>
        int? GetAddressForNewVar(ModbusBlock block);
    }
}
