/*
 * Works out how many bits are free in a Modbus block from a given address up to the next used
 * address, and whether a block is full. Both methods read the used-address list fresh on each
 * call, so results follow the repository's current contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModbusBitSpaceChecker : IModbusBitSpaceChecker
    {
        private readonly IModbusUsedAddressGetter _usedAddressGetter;

        public ModbusBitSpaceChecker(IModbusUsedAddressGetter usedAddressGetter)
        {
            _usedAddressGetter = usedAddressGetter ?? throw new ArgumentException();
        }

        /// <summary>
        /// Returns 0 when the address itself is taken. For example, with used addresses [5, 6] and
        /// address 2, the next used address is 5, so 3 units are free, multiplied by the block's
        /// bit size per unit.
        /// </summary>
        public int CheckBitSpace(ModbusBlock block, int address, ModbusSpace? alwaysAvailableSpace)
        {
            List<int> usedAddresses = _usedAddressGetter.GetUsedAddresses(block);

            // The given space is treated as free by removing the addresses it covers. With a unit
            // of 16 bits, BitSize 32 gives Ceiling(2) = 2 addresses removed, Address and Address +
            // 1.
            if (alwaysAvailableSpace != null)
            {
                int numOfAddressesToRemove = (int)Math.Ceiling((double)alwaysAvailableSpace.Value.BitSize / ModbusBlockHelper.GetBitSizeForOneUnit(block));
                for (int i = 0; i < numOfAddressesToRemove; i++)
                    usedAddresses.Remove(alwaysAvailableSpace.Value.Address + i);
            }

            if (usedAddresses.Contains(address))
                return 0;

            // A result of 0 means no used address lies above, because addresses start at 1. This
            // relies on the list being ascending, as ModbusUsedAddressGetter returns it.
            int firstUsedAddress = usedAddresses.FirstOrDefault(a => a > address);
            if (firstUsedAddress == 0)
            {
                int numOfBits = (ModbusSlaveVar.MODBUS_ADDRESS_MAX - address + 1) * ModbusBlockHelper.GetBitSizeForOneUnit(block);
                return numOfBits;
            }

            int availableAddressSpace = (firstUsedAddress - address) * ModbusBlockHelper.GetBitSizeForOneUnit(block);
            return availableAddressSpace;
        }

        public bool IsFull(ModbusBlock block)
        {
            return _usedAddressGetter.GetUsedAddresses(block).Count == ModbusSlaveVar.MODBUS_ADDRESS_MAX;
        }
    }
}
