/*
 * Declares enums for how a number is displayed and for the width and signedness of an I/O value.
 */
using System;

namespace RennoLix.KINGSTAR.ProjectLoader
{
#pragma warning disable CS1591
    public enum NumberFormat
	{
		Decimal,
		Hexadecimal
    }

	public enum IoDataType
	{
		Boolean,
		Single,
		Double,
		Int8,
		Int16,
		Int24,
		Int32,
		Int64,
		UInt8,
		UInt16,
		UInt24,
		UInt32,
		UInt64
	}
#pragma warning restore
}
