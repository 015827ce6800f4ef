/*
 * Maps a Modbus block to the bit size of one of its units and to the data block index text used
 * for it.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ModbusBlockHelper
    {
        /// <summary>
        /// B0 and B1 hold one bit per unit; every other block holds 16.
        /// </summary>
        public static int GetBitSizeForOneUnit(ModbusBlock block)
        {
            if (block == ModbusBlock.B0 || block == ModbusBlock.B1)
            {
                return 1;
            }
            return 16;
        }

        public static string GetDataBlockIndex(this ModbusBlock block)
        {
            switch (block)
            {
                case ModbusBlock.B0:
                    return "300";
                case ModbusBlock.B1:
                    return "301";
                case ModbusBlock.B3:
                    return "303";
                case ModbusBlock.B4:
                    return "304";
                // Any block other than the four mapped ones throws a plain Exception.
                default:
                    throw new Exception();
            }
        }
    }
}
