/*
 * Declares enums for an SDO value's type, how it is displayed and which text encoding a string SDO
 * uses, including big-endian UTF-16 and ISO-8859-1.
 */
using System;

namespace RennoLix.KINGSTAR.ProjectLoader
{
	#region SdoDataType

#pragma warning disable CS1591
	public enum SdoDataType
	{
		Byte,
		SByte,
		UInt16,
		Int16,
		UInt32,
		Int32,
		Single,
		String
	}

	#endregion

	#region SdoDataFormat

	public enum SdoDataFormat
	{
		Decimal,
		Hexadecimal,
		Text
	}

	#endregion

	#region SdoStringEncoding

	public enum SdoStringEncoding
	{
		ASCII,
		UTF8,
		UTF16,
		UTF16_BigEndian,
		ISO_8859_1,
	}

	#endregion

#pragma warning restore
}
