/*
 * Converts integer values held as strings between hexadecimal and decimal text, according to a
 * target .NET integer type. Bool values pass through unchanged, and any other type throws.
 */
using System;
using System.Globalization;

namespace KsTuning
{
    public class NumberFormatHelper
    {
        /// <summary>
        /// Hex input carries no 0x prefix and is read as the raw bits of the type, so signed types
        /// wrap: "FF" as sbyte gives "-1" and "80" gives "-128". Too many digits for the type, such
        /// as "100" for byte, throw an OverflowException.
        /// </summary>
        public static string HexToDecimal(string hex, Type dataType)
        {
            if (dataType == typeof(bool))
            {
                // Booleans have no hex form here, so the text is returned as given; the same holds
                // in DecimalToHex.
                return hex;
            }
            else if (dataType == typeof(byte))
            {
                return (byte.Parse(hex, NumberStyles.HexNumber)).ToString();
            }
            else if (dataType == typeof(sbyte))
            {
                return (sbyte.Parse(hex, NumberStyles.HexNumber)).ToString();
            }
            else if (dataType == typeof(short))
            {
                return (short.Parse(hex, NumberStyles.HexNumber)).ToString();
            }
            else if (dataType == typeof(int))
            {
                return (int.Parse(hex, NumberStyles.HexNumber)).ToString();
            }
            else if (dataType == typeof(long))
            {
                return (long.Parse(hex, NumberStyles.HexNumber)).ToString();
            }
            else if (dataType == typeof(ushort))
            {
                return (ushort.Parse(hex, NumberStyles.HexNumber)).ToString();
            }
            else if (dataType == typeof(uint))
            {
                return (uint.Parse(hex, NumberStyles.HexNumber)).ToString();
            }
            else if (dataType == typeof(ulong))
            {
                return (ulong.Parse(hex, NumberStyles.HexNumber)).ToString();
            }
            else
            {
                throw new Exception("not supported data type " + dataType);
            }
        }

        /// <summary>
        /// Output is uppercase with no padding or prefix, and negative values print their
        /// two's-complement bits at the type's width; for example, short -1 gives "FFFF", which
        /// HexToDecimal turns back into "-1". Decimal input is parsed with the current culture and
        /// throws for values outside the type's range.
        /// </summary>
        public static string DecimalToHex(string dec, Type dataType)
        {
            if (dataType == typeof(bool))
            {
                return dec;
            }
            else if (dataType == typeof(byte))
            {
                return byte.Parse(dec).ToString("X");
            }
            else if (dataType == typeof(sbyte))
            {
                return sbyte.Parse(dec).ToString("X");
            }
            else if (dataType == typeof(short))
            {
                return short.Parse(dec).ToString("X");
            }
            else if (dataType == typeof(int))
            {
                return int.Parse(dec).ToString("X");
            }
            else if (dataType == typeof(long))
            {
                return long.Parse(dec).ToString("X");
            }
            else if (dataType == typeof(ushort))
            {
                return ushort.Parse(dec).ToString("X");
            }
            else if (dataType == typeof(uint))
            {
                return uint.Parse(dec).ToString("X");
            }
            else if (dataType == typeof(ulong))
            {
                return ulong.Parse(dec).ToString("X");
            }
            else
            {
                throw new Exception("not supported data type " + dataType);
            }
        }
    }
}
