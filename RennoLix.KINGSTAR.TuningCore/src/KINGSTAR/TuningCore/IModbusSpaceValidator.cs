/*
 * Validates Modbus space for a block, an address and a needed bit count, and returns a string; the
 * always-available space defaults to null.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModbusSpaceValidator
    {
        string Validate(ModbusBlock block, int address, int bitsNeeded, ModbusSpace? alwaysAvailableSpace = null);
    }
}
