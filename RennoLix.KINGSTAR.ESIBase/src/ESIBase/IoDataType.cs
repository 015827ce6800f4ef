/*
 * Lists the I/O value types, each tagged with its bit width, inclusive value range and number
 * category. Widths run from 1 bit for Boolean to 64 bits. The 24-bit members use literal bounds
 * because no built-in .NET type has that width.
 */
using System;

namespace ESIBase {
	public enum IoDataType {
		/// <summary>
		/// Boolean is one bit with the range 0..1 and is treated as unsigned.
		/// </summary>
		[TypeLength(1), ValueRangeAttribute(0, 1), NumberTypeAttribute(NumberType.UnsignedInt)]    Boolean,
		[TypeLength(32), ValueRangeAttribute(float.MinValue, float.MaxValue), NumberTypeAttribute(NumberType.Floating)] Single,
		[TypeLength(64), ValueRangeAttribute(double.MinValue, double.MaxValue), NumberTypeAttribute(NumberType.Floating)] Double,

		[TypeLength(8), ValueRangeAttribute(sbyte.MinValue, sbyte.MaxValue), NumberTypeAttribute(NumberType.SignedInt)]    Int8,
		[TypeLength(16), ValueRangeAttribute(short.MinValue, short.MaxValue), NumberTypeAttribute(NumberType.SignedInt)]    Int16,
		/// <summary>
		/// -8388608..8388607 is -2^23 to 2^23-1, the two's-complement range of 24 bits.
		/// </summary>
		[TypeLength(24), ValueRangeAttribute(-8388608, 8388607), NumberTypeAttribute(NumberType.SignedInt)]    Int24,
		[TypeLength(32), ValueRangeAttribute(int.MinValue, int.MaxValue), NumberTypeAttribute(NumberType.SignedInt)]    Int32,
		[TypeLength(64), ValueRangeAttribute(long.MinValue, long.MaxValue), NumberTypeAttribute(NumberType.SignedInt)]    Int64,

		[TypeLength(8), ValueRangeAttribute(byte.MinValue, byte.MaxValue), NumberTypeAttribute(NumberType.UnsignedInt)]    UInt8,
		[TypeLength(16), ValueRangeAttribute(ushort.MinValue, ushort.MaxValue), NumberTypeAttribute(NumberType.UnsignedInt)]    UInt16,
		/// <summary>
		/// 16777215 is 2^24-1, the largest value 24 unsigned bits can hold.
		/// </summary>
		[TypeLength(24), ValueRangeAttribute(0, 16777215), NumberTypeAttribute(NumberType.UnsignedInt)]    UInt24,
		[TypeLength(32), ValueRangeAttribute(uint.MinValue, uint.MaxValue), NumberTypeAttribute(NumberType.UnsignedInt)]    UInt32,
		[TypeLength(64), ValueRangeAttribute(ulong.MinValue, ulong.MaxValue), NumberTypeAttribute(NumberType.UnsignedInt)]    UInt64
	}
}
