/*
 * Chooses an address for a new slave variable, either in a block the caller names or by trying B0,
 * B1, B3 and B4 in that order. It prefers the address just after the highest used one and falls
 * back to the lowest gap.
 */
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class NewModbusVarAddressGetter : INewModbusVarAddressGetter
    {
        private readonly IModbusUsedAddressGetter _modbusUsedAddressGetter;

        public NewModbusVarAddressGetter(IModbusUsedAddressGetter modbusUsedAddressGetter)
        {
            _modbusUsedAddressGetter = modbusUsedAddressGetter;
        }

        /// <summary>
        /// Stops at the first block that yields an address. The tuple (B0, 0, true) signals that
        /// every block tried was full.
        /// </summary>
        public (ModbusBlock block, int bestAddress, bool allBlocksFull) GetAddressForNewVar()
        {
            Queue<ModbusBlock> blocksToTry = new Queue<ModbusBlock>();
            blocksToTry.Enqueue(ModbusBlock.B0);
            blocksToTry.Enqueue(ModbusBlock.B1);
            blocksToTry.Enqueue(ModbusBlock.B3);
            blocksToTry.Enqueue(ModbusBlock.B4);

            ModbusBlock currentBlock;
            int? bestAddress;

            do
            {
                currentBlock = blocksToTry.Dequeue();
                bestAddress = GetAddressForNewVar(currentBlock);
            } while (bestAddress == null && blocksToTry.Count > 0);

            if (bestAddress != null)
                return (currentBlock, (int)bestAddress, false);

            return (ModbusBlock.B0, 0, true);
        }

        /// <summary>
        /// For used [1, 2, 5], the result is 6, after the last one, even though 3 is free. Only
        /// when the last used address equals MODBUS_ADDRESS_MAX does it return the first gap, here
        /// 3. An empty block goes to the gap search and gets 1.
        /// </summary>
        public int? GetAddressForNewVar(ModbusBlock block)
        {
            var usedAddresses = _modbusUsedAddressGetter.GetUsedAddresses(block);

            int? lastUsedAddress;
            if (usedAddresses.Count > 0 && usedAddresses.Last() < ModbusSlaveVar.MODBUS_ADDRESS_MAX)
                lastUsedAddress = usedAddresses.Last() + 1;
            else
                lastUsedAddress = null;

            int? firstUnusedAddress = ModbusUsedAddressGetter.GetFirstUnusedAddress(usedAddresses);

            if (lastUsedAddress == null)
                return firstUnusedAddress;

            return lastUsedAddress;
        }
    }
}
