/*
 * String helpers for truncating, parsing text into nullable numbers and ordinal case-insensitive
 * matching. The TryParse-based parsers return null instead of throwing when the text is null or
 * not a valid number. The hex parsers accept bare digits only, and ToUintFromUiHex first strips
 * the "#x" prefix used in the UI.
 */
using System;
using System.Globalization;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null and empty text come back unchanged; for other text, maxLength must be non-negative
        /// because it becomes the Substring length.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Parsing uses the current culture's number format, so the accepted decimal separator
        /// depends on machine settings.
        /// </summary>
        public static double? ToDouble(this string value)
        {
            if (double.TryParse(value, out var result))
                return result;

            return null;
        }

        public static int? ToInt(this string value)
        {
            if (int.TryParse(value, out var result))
                return result;

            return null;
        }

        public static uint? ToUint(this string value)
        {
            if (uint.TryParse(value, out var result))
                return result;

            return null;
        }

        /// <summary>
        /// HexNumber allows hex digits and surrounding whitespace but no prefix, so "0xFF" or
        /// "#xFF" gives null while "ff" gives 255.
        /// </summary>
        public static uint? ToUintFromHex(this string value)
        {
            if (uint.TryParse(value,
                NumberStyles.HexNumber,null,
                out uint result))
                return result;

            return null;
        }

        public static uint? ToUintFromUiHex(this string value)
        {
            // Replace removes every "#x" occurrence, not just a leading one; for example, "#x1A"
            // becomes "1A", giving 26. A null value throws here.
            var hexVal = value.Replace("#x", "");
            return hexVal.ToUintFromHex();
        }

        public static ushort? ToUshort(this string value)
        {
            if (ushort.TryParse(value, out var result))
                return result;

            return null;
        }

        public static byte? ToByte(this string value)
        {
            if (byte.TryParse(value, out var result))
                return result;

            return null;
        }


        /// <summary>
        /// Contains Function
        /// </summary>
        /// <param name="source"></param>
        /// <param name="toCheck"></param>
        /// <param name="comp"></param>
        /// <returns></returns>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // With a null source the lifted comparison is false, so the result is false rather
            // than an exception.
            return source?.IndexOf(toCheck, comp) >= 0;
        }

        /// <summary>
        /// String IndexOf - Ignore Case
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ContainsIgnoreCase(this string target, string value)
        {
            // Unlike Contains above, a null target throws here.
            return target.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// String Compare - Ignore Case
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool CompareIgnoreCase(this string target, string value)
        {
            // Ordinal comparison that ignores case; two null strings compare equal and give true.
            return string.Compare(target, value, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// String EndsWith - Ignore Case
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool EndsWithIgnoreCase(this string target, string value)
        {
            return target.EndsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// String StartsWith - Ignore Case
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool StartsWithIgnoreCase(this string target, string value)
        {
            return target.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
