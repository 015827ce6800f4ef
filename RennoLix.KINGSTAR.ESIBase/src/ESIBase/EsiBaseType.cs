/*
 * Defines the value vocabularies for ESI data types, SDO value types and SDO array element kinds,
 * and attaches metadata to each member through attributes. Most EsiBaseType members carry an
 * EtherCAT type index. Each also carries one of three things: a bit width with a number category,
 * an array element width with an element kind, or a total length. SdoDataType numeric members
 * carry a bit length, an allowed range and a number category.
 */
using System;

namespace ESIBase {	
	/// <summary>
	/// Element kinds for SDO arrays; each ARRAY_OF_ member of EsiBaseType pairs one of these with
	/// an element width. No attribute in this file uses None.
	/// </summary>
	public enum SdoArrayElementType {
		BYTE,
		INT,
		UINT,
		SINT,
		USINT,
		DINT,
		UDINT,
		None
	}
	
	public enum EsiBaseType {
		/// <summary>
		/// BOOL and BOOLEAN share type index 0x0001 and width 1, so a lookup from type index back
		/// to a member cannot tell them apart.
		/// </summary>
		[EtherCatTypeIndex(+0x0001), NumericTypeInfo(1, NumberType.UnsignedInt)]             BOOL,
		[EtherCatTypeIndex(+0x0001), NumericTypeInfo(1, NumberType.UnsignedInt)]             BOOLEAN,
		[EtherCatTypeIndex(+0x001E), NumericTypeInfo(8, NumberType.UnsignedInt)]             BYTE,
		[EtherCatTypeIndex(+0x001F), NumericTypeInfo(16, NumberType.UnsignedInt)]            WORD,
		[EtherCatTypeIndex(+0x0020), NumericTypeInfo(32, NumberType.UnsignedInt)]            DWORD,
		/// <summary>
		/// Each BITn member is n unsigned bits, so BIT3 is 3 bits with index 0x0032. BIT8 and
		/// BITARR8 both span 8 unsigned bits but have different indices.
		/// </summary>
		[EtherCatTypeIndex(+0x0030), NumericTypeInfo(1, NumberType.UnsignedInt)]             BIT1,
		[EtherCatTypeIndex(+0x0031), NumericTypeInfo(2, NumberType.UnsignedInt)]             BIT2,
		[EtherCatTypeIndex(+0x0032), NumericTypeInfo(3, NumberType.UnsignedInt)]             BIT3,
		[EtherCatTypeIndex(+0x0033), NumericTypeInfo(4, NumberType.UnsignedInt)]             BIT4,
		[EtherCatTypeIndex(+0x0034), NumericTypeInfo(5, NumberType.UnsignedInt)]             BIT5,
		[EtherCatTypeIndex(+0x0035), NumericTypeInfo(6, NumberType.UnsignedInt)]             BIT6,
		[EtherCatTypeIndex(+0x0036), NumericTypeInfo(7, NumberType.UnsignedInt)]             BIT7,
		[EtherCatTypeIndex(+0x0037), NumericTypeInfo(8, NumberType.UnsignedInt)]             BIT8,
		[EtherCatTypeIndex(+0x002D), NumericTypeInfo(8, NumberType.UnsignedInt)]             BITARR8,
		[EtherCatTypeIndex(+0x002E), NumericTypeInfo(16, NumberType.UnsignedInt)]            BITARR16,
		[EtherCatTypeIndex(+0x002F), NumericTypeInfo(32, NumberType.UnsignedInt)]            BITARR32,
		[EtherCatTypeIndex(+0x0002), NumericTypeInfo(8, NumberType.SignedInt)]               SINT,
		[EtherCatTypeIndex(+0x0003), NumericTypeInfo(16, NumberType.SignedInt)]              INT,
		[EtherCatTypeIndex(+0x0010), NumericTypeInfo(24, NumberType.SignedInt)]              INT24,
		[EtherCatTypeIndex(+0x0004), NumericTypeInfo(32, NumberType.SignedInt)]              DINT,
		[EtherCatTypeIndex(+0x0012), NumericTypeInfo(40, NumberType.SignedInt)]              INT40,
		[EtherCatTypeIndex(+0x0013), NumericTypeInfo(48, NumberType.SignedInt)]              INT48,
		[EtherCatTypeIndex(+0x0014), NumericTypeInfo(56, NumberType.SignedInt)]              INT56,
		[EtherCatTypeIndex(+0x0015), NumericTypeInfo(64, NumberType.SignedInt)]              LINT,
		[EtherCatTypeIndex(+0x0005), NumericTypeInfo(8, NumberType.UnsignedInt)]             USINT,
		[EtherCatTypeIndex(+0x0006), NumericTypeInfo(16, NumberType.UnsignedInt)]            UINT,
		[EtherCatTypeIndex(+0x0016), NumericTypeInfo(24, NumberType.UnsignedInt)]            UINT24,
		[EtherCatTypeIndex(+0x0007), NumericTypeInfo(32, NumberType.UnsignedInt)]            UDINT,
		[EtherCatTypeIndex(+0x0018), NumericTypeInfo(40, NumberType.UnsignedInt)]            UINT40,
		[EtherCatTypeIndex(+0x0019), NumericTypeInfo(48, NumberType.UnsignedInt)]            UINT48,
		[EtherCatTypeIndex(+0x001A), NumericTypeInfo(56, NumberType.UnsignedInt)]            UINT56,
		[EtherCatTypeIndex(+0x001B), NumericTypeInfo(64, NumberType.UnsignedInt)]            ULINT,
		[EtherCatTypeIndex(+0x0008), NumericTypeInfo(32, NumberType.Floating)]               REAL,
		[EtherCatTypeIndex(+0x0011), NumericTypeInfo(64, NumberType.Floating)]               LREAL,

		/// <summary>
		/// In ArrayElementInfo the first number is the element width in bits and the second the
		/// element kind, so ARRAY_OF_UINT holds 16-bit UINT elements.
		/// </summary>
		[EtherCatTypeIndex(+0x000A), ArrayElementInfo(8, SdoArrayElementType.BYTE)]          ARRAY_OF_BYTE, //can be interpreted as ARRAY[0..255] OF BYTE.
		[EtherCatTypeIndex(+0x000B), ArrayElementInfo(16, SdoArrayElementType.UINT)]         ARRAY_OF_UINT,
		[EtherCatTypeIndex(+0x0260), ArrayElementInfo(16, SdoArrayElementType.INT)]          ARRAY_OF_INT,
		[EtherCatTypeIndex(+0x0261), ArrayElementInfo(8, SdoArrayElementType.SINT)]          ARRAY_OF_SINT,
		[EtherCatTypeIndex(+0x0262), ArrayElementInfo(32, SdoArrayElementType.DINT)]         ARRAY_OF_DINT,
		[EtherCatTypeIndex(+0x0263), ArrayElementInfo(32, SdoArrayElementType.UDINT)]        ARRAY_OF_UDINT,
		/// <summary>
		/// ARRAY_OF_USINT is the only array member here without an EtherCatTypeIndex attribute.
		/// </summary>
		[ArrayElementInfo(8, SdoArrayElementType.USINT)]                                      ARRAY_OF_USINT,

		/// <summary>
		/// GUID has a fixed TypeLength of 128 bits, while STRING below has no length attribute, so
		/// this enum does not describe a string's size.
		/// </summary>
		[EtherCatTypeIndex(+0x001D), TypeLength(128)]                                        GUID,
		[EtherCatTypeIndex(+0x0009)]                                                         STRING,
	}

	/// <summary>
	/// For numeric members, TypeLength gives the width in bits and ValueRangeAttribute the
	/// inclusive bounds; for example, Int16 spans -32768..32767 in 16 bits. String and ByteArray
	/// carry no attributes.
	/// </summary>
	public enum SdoDataType {
		String,
		ByteArray,
		[TypeLength(8), ValueRangeAttribute(0, 255), NumberTypeAttribute(NumberType.UnsignedInt)]     Byte,
		[TypeLength(8), ValueRangeAttribute(-128, 127), NumberTypeAttribute(NumberType.SignedInt)]   SByte,
		[TypeLength(16), ValueRangeAttribute(0, 65535), NumberTypeAttribute(NumberType.UnsignedInt)]    UInt16,
		[TypeLength(16), ValueRangeAttribute(-32768, 32767), NumberTypeAttribute(NumberType.SignedInt)]    Int16,
		/// <summary>
		/// The UInt32 upper bound 0xFFFFFFFF is 4294967295, which exceeds int.MaxValue.
		/// </summary>
		[TypeLength(32), ValueRangeAttribute(0, 0xFFFFFFFF), NumberTypeAttribute(NumberType.UnsignedInt)]   UInt32,
		[TypeLength(32), ValueRangeAttribute(int.MinValue, int.MaxValue), NumberTypeAttribute(NumberType.SignedInt)] Int32,
		[TypeLength(32), ValueRangeAttribute(float.MinValue, float.MaxValue), NumberTypeAttribute(NumberType.Floating)] Single
		
	}

	public enum NumberType {
		SignedInt,
		UnsignedInt,
		Floating
	}
}
