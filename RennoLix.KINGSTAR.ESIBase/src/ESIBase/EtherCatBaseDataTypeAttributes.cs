/*
 * Attribute types that attach bit length, value range, array element info and number kind to enum
 * values. The helper's static constructor reads NumericTypeInfoAttribute and
 * ArrayElementInfoAttribute from each EsiBaseType value into lookup tables keyed by that value.
 * Enum values without an attribute get no entry in those tables.
 */
using RennoLix.KINGSTAR.AppCore;
using System;

namespace ESIBase
{
    public sealed class TypeLengthAttribute : Attribute
    {
        public TypeLengthAttribute(int lengthInBit)
        {
            BitLength = lengthInBit;
        }

        public int BitLength { get; }
        /// <summary>
        /// Rounds up: 12 bits gives 2 bytes, and 1 bit gives 1 byte.
        /// </summary>
        public int ByteLength { get { return (int)Math.Ceiling(BitLength / 8d); } }
    }

    public sealed class ValueRangeAttribute : Attribute
    {
        public ValueRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }
        public double Max { get; }
    }

    public sealed class ArrayElementInfoAttribute : Attribute
    {
        public ArrayElementInfoAttribute(int lengthInBit, SdoArrayElementType arrayElementType)
        {
            Length = lengthInBit;
            // GetArrayElementType returns this value, and returns None for a base type that has no
            // such attribute.
            ArrayElementType = arrayElementType;
        }

        /// <summary>
        /// The element size in bits.
        /// </summary>
        public int Length { get; }
        public SdoArrayElementType ArrayElementType { get; }
    }

    public sealed class NumberTypeAttribute : Attribute
    {
        public NumberTypeAttribute(NumberType type)
        {
            this.NumberType = type;
        }

        public NumberType NumberType { get; }
    }

    /// <summary>
    /// The bit size and number kind of an EtherCAT base data type.
    /// </summary>
    public sealed class NumericTypeInfoAttribute : Attribute
    {
        /// <summary>
        /// bitLength and numberType decide the I/O and SDO type choice in EsiBaseTypeHelper. For
        /// example, 12 with UnsignedInt gives IoDataType.UInt16 and SdoDataType.UInt16.
        /// </summary>
        public NumericTypeInfoAttribute(int bitLength, NumberType numberType)
        {
            BitLength = bitLength;
            NumberType = numberType;
        }

        public int BitLength { get; }
        public NumberType NumberType { get; }
    }
}
