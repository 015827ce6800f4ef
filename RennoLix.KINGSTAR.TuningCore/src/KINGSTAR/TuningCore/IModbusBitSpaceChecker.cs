namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModbusBitSpaceChecker
    {
        /// <summary>
        /// 체크 후 남은 비트 공간 반환.
        /// </summary>
        int CheckBitSpace(ModbusBlock block, int address, ModbusSpace? alwaysAvailableSpace);

        /// <summary>
        /// True when the block has no bit space left.
        /// </summary>
        bool IsFull(ModbusBlock block);
    }
}
