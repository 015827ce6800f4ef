using System;
using System.Globalization;
using System.Text;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class HexDecConverter
    {
        /// <summary>
        /// Convert a signed or unsigned integer to HEXDECIMAL format.
        /// 
        /// For unsigned integer, it should be positive. Otherwise, it will be treated as a signed integer.
        /// 
        /// For signed integer, it can be positive or negative.
        ///
        /// Valid input examples:
        ///     1. "2"  -> bytesCount: 1 -> output "2"
        ///     2. "+2" -> bytesCount: 1 -> output "2"
        ///     3. "-2" -> bytesCount: 1 -> output "FE"
        ///     4. "2147483647" aka. Max of Int32 -> bytesCount: 4-> output "7FFFFFFF"
        ///     5. "-2147483648" aka. Min of Int32 -> bytesCount: 4-> output "80000000"
        /// 
        /// In the case the input parameters are either unknown or these parameters are in a different series of Canopen Index, such as 0x2000,0x2010, 0x2060...
        /// then use this approach to get Byte count:
        /// 
        ///     -> bytesCount = dictionaryEntry.IlDataType.GetBitSize() / 8
        /// </summary>
        /// <param name="dec">Decimal format of either an unsigned or signed integer</param>
        /// <param name="bytesCount"></param>
        /// <returns></returns>
        public static string DecimalToHex(string dec, int bytesCount)
        {
            try
            {
                // long.Parse throws for text outside the long range or for non-numeric text. The
                // catch then retries as ulong, which accepts values up to ulong.MaxValue and
                // throws for anything else.
                var val = long.Parse(dec);
                if (val > 0)
                {
                    // Positive values print as minimal hex with no padding, whatever bytesCount
                    // is, e.g. 255 gives "FF".
                    return val.ToString("X");
                }

                return ToNegativeHex(val, bytesCount);
            }
            catch (Exception)
            {
                // This is for values above long.MaxValue, which only fit into ulong.
                return ulong.Parse(dec).ToString("X") ;
            }
        }


        /// <summary>
        /// A negative long prints as 16 hex digits of two's complement. Dropping the first (8 -
        /// bytesCount) * 2 digits keeps the low bytes, e.g. -2 prints as FFFFFFFFFFFFFFFE and
        /// bytesCount 1 leaves "FE". bytesCount must be between 1 and 8.
        /// </summary>
        private static string ToNegativeHex(long value, int bytesCount)
        {
            //only keep the last bytesCount bytes.
            int offset = (8 - bytesCount);
            return value.ToString("X").Substring(offset * 2);
        }

        /// <summary>
        /// Convert a hex format unsigned or signed integer to uint64.
        /// For unsigned integer, it should be positive. Otherwise, it will be treated as a signed integer.
        /// For signed integer, it can be positive or negative.
        ///
        /// Valid input examples:
        ///     1. "02" -> signed = true/false -> result: "2"
        ///     2. "0000 000F" -> signed = false -> result: "15"
        ///     3. "0000 000F" -> signed = true -> result: "15"
        ///     4. "0000 00FF" -> signed = false -> result: "255"
        ///     5. "0000 00FF" -> signed = true -> result: "-1"
        ///     6. "7FFFFFFF"  signed = true -> result"2147483647"
        ///     7. "80000000"  signed = true -> result"-2147483648"
        /// </summary>
        /// <param name="hex">Hexdecimal format unsigned or signed integer</param>
        /// <param name="bytesCount"></param>
        /// <param name="signed">False for unsigned integer, true for signed integer.</param>
        /// <returns></returns>
        public static string HexToDecimal(string hex, int bytesCount, bool signed)
        {
            if (signed && isNegative(hex, bytesCount))
            {
                var int64Hex = addLeadingF_forInt64(hex, bytesCount);
                return Int64.Parse(int64Hex, NumberStyles.HexNumber).ToString();
            }
            // NumberStyles.HexNumber rejects a 0x prefix and any spaces inside the digits.
            return UInt64.Parse(hex, NumberStyles.HexNumber).ToString();
        }

        /// <summary>
        /// A string shorter than bytesCount * 2 characters is never negative. Otherwise the sign comes
        /// from the first character being 8 through F.
        /// </summary>
        private static bool isNegative(string hex, int bytesCount)
        {
            if (hex.Length < bytesCount * 2)
            {
                return false;
            }
            var first = byte.Parse(hex.Substring(0, 1), NumberStyles.HexNumber);
            return first >= 8; 
        }

        /// <summary>
        /// Sign-extends to 16 digits, e.g. "FFFE" with bytesCount 2 gets twelve F's and parses as
        /// -2.
        /// </summary>
        private static string addLeadingF_forInt64(string hex, int bytesCount)
        {
            var sb = new StringBuilder();
            var f_count = (8 - bytesCount) * 2;
            for (var i = 0; i < f_count; i++)
            {
                sb.Append("F");
            }
            return sb.ToString() + hex;
        }
    }
}
