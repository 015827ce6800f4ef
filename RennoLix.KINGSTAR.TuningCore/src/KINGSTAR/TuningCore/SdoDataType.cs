/*
 * Lists the types for SDO values, using the same length, range and number-category attributes as
 * the process-data types, plus a String entry with none.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Implicit values run from String as 0 to Single as 7, so inserting or reordering members
    /// changes them.
    /// </summary>
    public enum SdoDataType
    {
        /// <summary>
        /// String has no length, range or number type attributes, so code reading those attributes
        /// must deal with their absence.
        /// </summary>
        String,
        [TypeLengthAttribute(8)][ValueRangeAttribute(byte.MinValue, byte.MaxValue)][NumberTypeAttribute(NumberType.UnsignedInt)]Byte,
        [TypeLengthAttribute(8)][ValueRangeAttribute(sbyte.MinValue, sbyte.MaxValue)][NumberTypeAttribute(NumberType.SignedInt)]SByte,
        [TypeLengthAttribute(16)][ValueRangeAttribute(ushort.MinValue, ushort.MaxValue)][NumberTypeAttribute(NumberType.UnsignedInt)]UInt16,
        [TypeLengthAttribute(16)][ValueRangeAttribute(short.MinValue, short.MaxValue)][NumberTypeAttribute(NumberType.SignedInt)] Int16,
        [TypeLengthAttribute(32)][ValueRangeAttribute(uint.MinValue, uint.MaxValue)][NumberTypeAttribute(NumberType.UnsignedInt)]UInt32,
        [TypeLengthAttribute(32)][ValueRangeAttribute(int.MinValue, int.MaxValue)][NumberTypeAttribute(NumberType.SignedInt)]Int32,
        /// <summary>
        /// The largest type here is 32 bits wide, and there are no 64-bit or double entries.
        /// </summary>
        [TypeLengthAttribute(32)][ValueRangeAttribute(float.MinValue, float.MaxValue)][NumberTypeAttribute(NumberType.Floating)]Single
    }
}
