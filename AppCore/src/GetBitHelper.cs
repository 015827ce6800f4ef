/*
 * Reads bits from byte, UInt16 and UInt32 values, counting from bit 0 as the least significant.
 * Bit returns one bit as a bool, and Bits returns a run of length bits moved down to bit 0.
 * Positions outside the type's width throw ArgumentException.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore
{
    public static  class GetBitHelper
    {
        /// <summary>
        /// 從b中獲取第bitNumber個數位（從右邊開始算）
        /// </summary>
        /// <param name="b">待獲取數</param>
        /// <param name="bitNumber">位數</param>
        #region byte
        public static bool Bit(this byte b, int bitNumber)
        {
            if ((bitNumber<0)||(bitNumber>7))
            {
                throw new ArgumentException("Invalid bitNumber");
            }
            // Shifts the wanted bit down to position 0 and masks it, so 0x04.Bit(2) is true.
            return (b >> bitNumber & 1) != 0;
        }
        #endregion
        #region UInt32
        public static bool Bit(this UInt32 b, int bitNumber)
        {
            if ((bitNumber < 0) || (bitNumber > 31)) {
                throw new ArgumentException("Invalid bitNumber");
            }
            return (b >> bitNumber & 1) != 0;
        }
        #endregion
        #region UInt16
        public static bool Bit(this UInt16 b, int bitNumber)
        {
            if ((bitNumber < 0) || (bitNumber > 15)) {
                throw new ArgumentException("Invalid bitNumber");
            }
            return (b >> bitNumber & 1) != 0;
        }
        #endregion
        public static byte Bits(this byte b, int startBit, int length)
        {
            if (length <= 0 || startBit < 0 || (startBit + length) > 8)
            {
                throw new ArgumentException("Invalid bitNumber or bitCount");
            }
            // Shifts first, then masks with length ones. For 0xB4 (1011 0100) with start 2 and
            // length 3, the shift gives 0x2D, and 0x2D & 0b111 = 5.
            return (byte)((b >> startBit) & ((1 << (length)) - 1));
        }
        public static UInt32 Bits(this UInt32 b, int startBit, int length)
        {
            if (length <= 0 || startBit < 0 || (startBit + length) >32)
            {
                throw new ArgumentException("Invalid bitNumber or bitCount");
            }
            // The mask is built in 64 bits so that length 32 gives 0xFFFFFFFF. As an int, 1 << 32
            // would shift by 0, and the mask would come out as 0.
            return (UInt32)((b >> startBit) & ((1UL << (length)) - 1));
        }
        public static UInt16 Bits(this UInt16 b, int startBit, int length)
        {
            if (length <= 0 || startBit < 0 || (startBit + length) > 16)
            {
                throw new ArgumentException("Invalid bitNumber or bitCount");
            }
            return (UInt16)((b >> startBit) & ((1 << (length)) - 1));
        }
    }
}
