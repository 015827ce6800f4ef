namespace RennoLix.KINGSTAR.Scope
{
    using System;

    using AppCore;

    /// <summary>
    /// Decodes one sample from a raw byte buffer. Each method accepts only the source types whose
    /// full value range fits its return type, and throws NotSupportedException for the rest.
    /// </summary>
    public static class ByteArrayConverter
    {
        /// <summary>
        /// Multi-byte types are read in the running machine's byte order. The buffer must hold the
        /// type's full width from startIndex, or BitConverter throws.
        /// </summary>
        public static Double ConvertToDouble(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Real:
                    return BitConverter.ToDouble(data, startIndex);
                case NumericDataType.Float:
                    return BitConverter.ToSingle(data, startIndex);
                case NumericDataType.Int:
                    return BitConverter.ToInt16(data, startIndex);
                case NumericDataType.Dint:
                    return BitConverter.ToInt32(data, startIndex);
                // Integers beyond 2^53 in magnitude lose precision as doubles.
                case NumericDataType.Lint:
                    return BitConverter.ToInt64(data, startIndex);
                case NumericDataType.Uint:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.Udint:
                    return BitConverter.ToUInt32(data, startIndex);
                case NumericDataType.Ulint:
                    return BitConverter.ToUInt64(data, startIndex);
                // The cast keeps the sign: byte 0xFF gives -1 here but 255 as Usint.
                case NumericDataType.Sint:
                    return (sbyte)data[startIndex];
                case NumericDataType.Usint:
                case NumericDataType.Byte:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Real is not accepted because a double cannot narrow to a float without loss. Integers
        /// above 2^24 still round.
        /// </summary>
        public static Single ConvertToFloat(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Float:
                    return BitConverter.ToSingle(data, startIndex);
                case NumericDataType.Int:
                    return BitConverter.ToInt16(data, startIndex);
                case NumericDataType.Dint:
                    return BitConverter.ToInt32(data, startIndex);
                case NumericDataType.Lint:
                    return BitConverter.ToInt64(data, startIndex);
                case NumericDataType.Uint:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.Udint:
                    return BitConverter.ToUInt32(data, startIndex);
                case NumericDataType.Ulint:
                    return BitConverter.ToUInt64(data, startIndex);
                case NumericDataType.Sint:
                    return (sbyte)data[startIndex];
                case NumericDataType.Usint:
                case NumericDataType.Byte:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Udint and the 64-bit types are rejected because they can exceed the Int32 range.
        /// </summary>
        public static Int32 ConvertToInt32(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Int:
                    return BitConverter.ToInt16(data, startIndex);
                case NumericDataType.Dint:
                    return BitConverter.ToInt32(data, startIndex);
                case NumericDataType.Uint:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.Sint:
                    return (sbyte)data[startIndex];
                case NumericDataType.Usint:
                case NumericDataType.Byte:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Ulint is rejected because values above Int64.MaxValue would not fit.
        /// </summary>
        public static Int64 ConvertToInt64(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Int:
                    return BitConverter.ToInt16(data, startIndex);
                case NumericDataType.Dint:
                    return BitConverter.ToInt32(data, startIndex);
                case NumericDataType.Lint:
                    return BitConverter.ToInt64(data, startIndex);
                case NumericDataType.Uint:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.Udint:
                    return BitConverter.ToUInt32(data, startIndex);
                case NumericDataType.Sint:
                    return (sbyte)data[startIndex];
                case NumericDataType.Usint:
                case NumericDataType.Byte:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only unsigned types are accepted, so the result can never come from a negative value.
        /// </summary>
        public static UInt64 ConvertToUInt64(Byte[] data, Int32 startIndex, NumericDataType actualType)
        {
            switch (actualType)
            {
                case NumericDataType.Uint:
                    return BitConverter.ToUInt16(data, startIndex);
                case NumericDataType.Udint:
                    return BitConverter.ToUInt32(data, startIndex);
                case NumericDataType.Ulint:
                    return BitConverter.ToUInt64(data, startIndex);
                case NumericDataType.Usint:
                case NumericDataType.Byte:
                    return data[startIndex];
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
