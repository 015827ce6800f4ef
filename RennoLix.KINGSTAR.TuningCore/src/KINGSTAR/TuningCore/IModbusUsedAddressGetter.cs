/*
 * Returns the list of addresses already used in the given Modbus block.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModbusUsedAddressGetter
    {
        List<int> GetUsedAddresses(ModbusBlock block);
    }
}
