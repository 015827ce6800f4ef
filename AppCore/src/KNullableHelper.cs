/*
 * Builds parser functions that turn a string into a KNullable of double, int or uint, from decimal
 * or hex text. Each function treats null or empty input as no value; otherwise it parses with the
 * string extension methods. A null parse result becomes a KNullable holding 0 with HasValue false,
 * and any other result becomes a set value.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class KNullableHelper
    {
        /// <summary>
        /// Convert a string to Double in KNullable format.
        /// </summary>
        public static Func<string, KNullable<double>> ToNullableDouble()
        {
            return input =>
            {
                var result = string.IsNullOrEmpty(input) ?
                             new Nullable<double>() :
                             input.ToDouble();

                if (result != null)
                {
                    return new KNullable<double>((double)result, true);
                }
                // An unset result still carries 0, so readers must check HasValue instead of
                // testing the value.
                return new KNullable<double>(0, false);
            };
        }

        public static Func<string, KNullable<int>> ToNullableInt()
        {
            return input =>
            {
                var result = string.IsNullOrEmpty(input) ?
                             new Nullable<int>() :
                             input.ToInt();

                if (result != null)
                {
                    return new KNullable<int>((int)result, true);
                }
                return new KNullable<int>(0, false);
            };
        }

        public static Func<string, KNullable<uint>> ToNullableUInt()
        {
            return input =>
            {
                var result = string.IsNullOrEmpty(input) ?
                             new Nullable<uint>() :
                             input.ToUint();

                if (result != null)
                {
                    return new KNullable<uint>((uint)result, true);
                }
                return new KNullable<uint>(0, false);
            };
        }

        public static Func<string, KNullable<uint>> ToNullableUIntFromHex(string hexPrefix)
        {
            return input =>
            {
                uint? result;
                // Empty input skips parsing altogether and yields the unset result.
                if (string.IsNullOrEmpty(input))
                {
                    result = new Nullable<uint>();
                }
                else
                {
                    // The prefix is matched ignoring case and removed before hex parsing. With
                    // prefix "0x", both "0X1F" and "1F" parse to 31.
                    result = input.StartsWith(hexPrefix, StringComparison.OrdinalIgnoreCase)?
                                          input.Substring(hexPrefix.Length).ToUintFromHex():
                                          input.ToUintFromHex();
                }

                if (result != null)
                {
                    return new KNullable<uint>((uint)result, true);
                }
                return new KNullable<uint>(0, false);
            };
        }
    }
}
