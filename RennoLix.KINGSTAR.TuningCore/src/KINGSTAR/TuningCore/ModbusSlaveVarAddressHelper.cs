/*
 * Converts between a Modbus block with a 1-based Modbus address and a data block address string of
 * the form %QB<index>.<offset>, where the offset is the Modbus address minus one. Parsing
 * recognises B0, B1, B3 and B4 by their %QB300, %QB301, %QB303 and %QB304 prefixes.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ModbusSlaveVarAddressHelper
    {
        public const string B0_INDEX = "300";
        public const string B1_INDEX = "301";
        public const string B3_INDEX = "303";
        public const string B4_INDEX = "304";

        private const string ADDR_TYPE = "Q";
        private const string VAR_TYPE = "B";
        private const int MODBUS_ADDR_OFFSET = 1;

        public static string GetDataBlockAddress(ModbusBlock block, int modbusAddress)
        {
            // For example, Modbus address 50 is written as offset 49 after the block index.
            return string.Format("%{0}{1}{2}.{3}", ADDR_TYPE, VAR_TYPE, ModbusBlockHelper.GetDataBlockIndex(block), modbusAddress - MODBUS_ADDR_OFFSET);
        }

        public static int GetModbusAddress(string dataBlockAddress)
        {
            // Takes the text after the first dot and adds one, so "%QB300.49" gives 50; text that
            // is not a number makes int.Parse throw.
            return int.Parse(dataBlockAddress.Split('.')[1]) + MODBUS_ADDR_OFFSET;
        }

        public static ModbusBlock GetBlock(string dataBlockAddress)
        {
            var block = GetBlockCore(dataBlockAddress);
            // An address matching none of the four prefixes throws.
            if (block == null)
                throw new System.Exception();

            return block.Value;
        }

        public static bool IsModbusSlaveVariableAddress(string dataBlockAddress)
        {
            return GetBlockCore(dataBlockAddress) != null;
        }

        private static ModbusBlock? GetBlockCore(string dataBlockAddress)
        {
            if (dataBlockAddress.StartsWith("%QB300"))
                return ModbusBlock.B0;

            if (dataBlockAddress.StartsWith("%QB301"))
                return ModbusBlock.B1;

            if (dataBlockAddress.StartsWith("%QB303"))
                return ModbusBlock.B3;

            if (dataBlockAddress.StartsWith("%QB304"))
                return ModbusBlock.B4;

            return null;
        }
    }
}
