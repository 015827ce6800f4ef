/*
 * Lists the value types used for process data, each tagged with three attributes: a length in
 * bits, a lowest and highest allowed value, and a number category of signed, unsigned or floating.
 * Code that reads these attributes can work out a value's size, range and conversion from the enum
 * member alone.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Members have implicit values counted from 0 in declared order, so Boolean is 0 and UInt64 is
    /// 12, and inserting or reordering members changes those numbers.
    /// </summary>
    public enum IoDataType
    {
        /// <summary>
        /// Boolean is a 1-bit unsigned value limited to 0 or 1.
        /// </summary>
        [TypeLengthAttribute(1)][ValueRangeAttribute(0, 1)][NumberTypeAttribute(NumberType.UnsignedInt)]Boolean,
        /// <summary>
        /// The floating ranges use the most negative and most positive finite values of the type,
        /// not infinities.
        /// </summary>
        [TypeLengthAttribute(32)][ValueRangeAttribute(float.MinValue, float.MaxValue)][NumberTypeAttribute(NumberType.Floating)]Single,
        [TypeLengthAttribute(64)][ValueRangeAttribute(double.MinValue, double.MaxValue)][NumberTypeAttribute(NumberType.Floating)]Double,
        /// <summary>
        /// TypeLength counts bits, so Int8 takes one byte and Int16 takes two bytes.
        /// </summary>
        [TypeLengthAttribute(8)][ValueRangeAttribute(SByte.MinValue, SByte.MaxValue)][NumberTypeAttribute(NumberType.SignedInt)]Int8,
        [TypeLengthAttribute(16)][ValueRangeAttribute(short.MinValue, short.MaxValue)][NumberTypeAttribute(NumberType.SignedInt)]Int16,
        /// <summary>
        /// These bounds come from 24 bits: signed -2^23 to 2^23-1, unsigned 0 to 2^24-1 (16777215).
        /// </summary>
        [TypeLengthAttribute(24)][ValueRangeAttribute(-8388608, 8388607)][NumberTypeAttribute(NumberType.SignedInt)]Int24,
        [TypeLengthAttribute(32)][ValueRangeAttribute(int.MinValue, int.MaxValue)][NumberTypeAttribute(NumberType.SignedInt)]Int32,
        /// <summary>
        /// A range given as double cannot represent every 64-bit integer exactly near the limits.
        /// </summary>
        [TypeLengthAttribute(64)][ValueRangeAttribute(long.MinValue, long.MaxValue)][NumberTypeAttribute(NumberType.SignedInt)]Int64,
        /// <summary>
        /// Unsigned members use their type's MinValue, which is 0.
        /// </summary>
        [TypeLengthAttribute(8)][ValueRangeAttribute(Byte.MinValue, Byte.MaxValue)][NumberTypeAttribute(NumberType.UnsignedInt)]UInt8,
        [TypeLengthAttribute(16)][ValueRangeAttribute(ushort.MinValue, ushort.MaxValue)][NumberTypeAttribute(NumberType.UnsignedInt)]UInt16,
        [TypeLengthAttribute(24)][ValueRangeAttribute(0, 16777215)][NumberTypeAttribute(NumberType.UnsignedInt)]UInt24,
        [TypeLengthAttribute(32)][ValueRangeAttribute(uint.MinValue, uint.MaxValue)][NumberTypeAttribute(NumberType.UnsignedInt)]UInt32,
        [TypeLengthAttribute(64)][ValueRangeAttribute(ulong.MinValue, ulong.MaxValue)][NumberTypeAttribute(NumberType.UnsignedInt)]UInt64

    }
}
