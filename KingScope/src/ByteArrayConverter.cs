/*
 * Reads one numeric value from a byte buffer at a given offset, interprets the bytes as the given
 * NumericDataType and widens the value to the method's return type. Each method is a switch over
 * the source type. Multi-byte types go through BitConverter, which reads in the machine's byte
 * order, and single-byte types index the array directly. Each method accepts only the source types
 * its return type can hold, and any other type throws NotSupportedException. Nothing is
 * bounds-checked here, so BitConverter or the array index throws when fewer bytes than the type's
 * width remain after startIndex.
 */
namespace RennoLix.KINGSTAR.Scope
{
    using System;

    using AppCore;

    public static class ByteArrayConverter
    {
        /// <summary>
        /// Accepts every listed type. Int64 and UInt64 values beyond 2^53 are rounded to the
        /// nearest double, since a double keeps only 53 bits of mantissa.
        /// </summary>
        public static Double ConvertToDouble(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Double:
                    return BitConverter.ToDouble(data, startIndex);
                case NumericDataType.Float:
                    return BitConverter.ToSingle(data, startIndex);
                case NumericDataType.Int16:
                    return BitConverter.ToInt16(data, startIndex);
                case NumericDataType.Int32:
                    return BitConverter.ToInt32(data, startIndex);
                case NumericDataType.Int64:
                    return BitConverter.ToInt64(data, startIndex);
                case NumericDataType.UInt16:
                    // On a little-endian machine, bytes 34 12 at startIndex give 0x1234, which is
                    // 4660.
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.UInt32:
                    return BitConverter.ToUInt32(data, startIndex);
                case NumericDataType.UInt64:
                    return BitConverter.ToUInt64(data, startIndex);
                // The cast keeps the sign: byte 0xFF gives -1 here but 255 as UInt8.
                case NumericDataType.Int8:
                    return (sbyte)data[startIndex];
                case NumericDataType.UInt8:
                // Bool comes back as the raw byte, so any nonzero byte yields its own value rather
                // than 1.
                case NumericDataType.Bool:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Works like ConvertToDouble, except that Double is not accepted and throws
        /// NotSupportedException. Int32, Int64, UInt32 and UInt64 values are rounded once they
        /// exceed a float's 24-bit mantissa, so 16777217 comes back as 16777216.
        /// </summary>
        public static Single ConvertToFloat(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Float:
                    return BitConverter.ToSingle(data, startIndex);
                case NumericDataType.Int16:
                    return BitConverter.ToInt16(data, startIndex);
                case NumericDataType.Int32:
                    return BitConverter.ToInt32(data, startIndex);
                case NumericDataType.Int64:
                    return BitConverter.ToInt64(data, startIndex);
                case NumericDataType.UInt16:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.UInt32:
                    return BitConverter.ToUInt32(data, startIndex);
                case NumericDataType.UInt64:
                    return BitConverter.ToUInt64(data, startIndex);
                case NumericDataType.Int8:
                    return (sbyte)data[startIndex];
                case NumericDataType.UInt8:
                case NumericDataType.Bool:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Accepts only the types whose whole range fits in Int32. UInt32, the 64-bit types and the
        /// floating types throw NotSupportedException instead of being truncated.
        /// </summary>
        public static Int32 ConvertToInt32(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Int16:
                    return BitConverter.ToInt16(data, startIndex);
                case NumericDataType.Int32:
                    return BitConverter.ToInt32(data, startIndex);
                case NumericDataType.UInt16:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.Int8:
                    return (sbyte)data[startIndex];
                case NumericDataType.UInt8:
                case NumericDataType.Bool:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Adds Int64 and UInt32 to the types ConvertToInt32 accepts. UInt64 and the floating types
        /// still throw, since not all of their values fit in Int64.
        /// </summary>
        public static Int64 ConvertToInt64(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Int16:
                    return BitConverter.ToInt16(data, startIndex);
                case NumericDataType.Int32:
                    return BitConverter.ToInt32(data, startIndex);
                case NumericDataType.Int64:
                    return BitConverter.ToInt64(data, startIndex);
                case NumericDataType.UInt16:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.UInt32:
                    return BitConverter.ToUInt32(data, startIndex);
                case NumericDataType.Int8:
                    return (sbyte)data[startIndex];
                case NumericDataType.UInt8:
                case NumericDataType.Bool:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Accepts only unsigned types and Bool, so every signed source, Int8 included, throws
        /// NotSupportedException rather than wrapping a negative value.
        /// </summary>
        public static UInt64 ConvertToUInt64(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.UInt16:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.UInt32:
                    return BitConverter.ToUInt32(data, startIndex);
                case NumericDataType.UInt64:
                    return BitConverter.ToUInt64(data, startIndex);
                case NumericDataType.UInt8:
                case NumericDataType.Bool:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
