/*
 * Collects the sorted, distinct addresses taken by the repository's variables in one block. B0 and
 * B1 hold BOOL variables that use one address per element. The other blocks use one address per 16
 * bits. A static helper finds the lowest free address starting at 1 in a sorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModbusUsedAddressGetter : IModbusUsedAddressGetter
    {
        private readonly IModbusSlaveVariableRepository _repository;

        public ModbusUsedAddressGetter(IModbusSlaveVariableRepository repository)
        {
            _repository = repository ?? throw new ArgumentNullException();
        }

        public List<int> GetUsedAddresses(ModbusBlock block)
        {
            if (block == ModbusBlock.B0 || block == ModbusBlock.B1)
                return GetUsedAddressesForBoolBlock(block);

            return GetUsedAddressesFor16BitBlock(block);
        }

        /// <summary>
        /// A HashSet merges overlapping variables into one entry per address before the list is
        /// sorted.
        /// </summary>
        private List<int> GetUsedAddressesFor16BitBlock(ModbusBlock block)
        {
            HashSet<int> usedAddresses = new HashSet<int>();

            IEnumerable<IModbusSlaveVar> varsInBlock = _repository.GetBlockVariablesForBlock(block);

            foreach (var variable in varsInBlock)
            {
                // Register count is bits divided by 16, rounded up, and at least 1. A 32-bit
                // variable takes 2 addresses; an 8-bit one takes 1.
                int maxBitSize = Math.Max((variable.BitSize + 15) / 16, 1);
                for (int i = 0; i < maxBitSize; i++)
                    usedAddresses.Add(variable.ModbusAddress + i);
            }

            List<int> returnList = usedAddresses.ToList();
            returnList.Sort();
            return returnList;
        }

        /// <summary>
        /// Each array element takes its own address, so a BOOL array of 8 at address 10 uses
        /// addresses 10 through 17.
        /// </summary>
        private List<int> GetUsedAddressesForBoolBlock(ModbusBlock block)
        {
            var usedAddresses = new HashSet<int>();

            IEnumerable<IModbusSlaveVar> varsInBlock = _repository.GetBlockVariablesForBlock(block);

            foreach (var variable in varsInBlock)
            {
                // Only BOOL variables are allowed in these blocks. Any other type throws.
                if (variable.Type != IEC_Type.BOOL)
                    throw new Exception();
                for (int i = 0; i < variable.ArrayInfo.ElementCount; i++)
                    usedAddresses.Add(variable.ModbusAddress + i);
            }

            var returnList = usedAddresses.ToList();
            returnList.Sort();
            return returnList;
        }

        /// <summary>
        /// Expects an ascending list of distinct addresses. For [1, 2, 4], the pointer matches 1
        /// and 2 and then returns 3. For an empty list it returns 1.
        /// </summary>
        public static int? GetFirstUnusedAddress(List<int> usedAddresses)
        {
            int addressPointer = 1;

            foreach (var usedAddress in usedAddresses)
            {
                if (usedAddress != addressPointer)
                    return addressPointer;

                addressPointer++;
            }

            // Null here means addresses 1 through MODBUS_ADDRESS_MAX are all taken.
            if (addressPointer <= ModbusSlaveVar.MODBUS_ADDRESS_MAX)
                return addressPointer;

            return null;
        }
    }
}
