/*
 * Enumerates SDO display formats and data types, module type, main functions, previous-action
 * prompting and combinable device functions. Each numeric SDO type carries attributes for bit
 * length, .NET type and number kind.
 */
using System;

namespace KsTuning
{
	public enum SdoDataFormat
	{
		Decimal,
		Hexadecimal,
		Text,
	}

	public enum SdoDataType
	{
		[TypeLength(8), DotNetType(typeof(byte)), NumberTypeAttribute(NumberType.UnsignedInt)]
		Byte,

		[TypeLength(8), DotNetType(typeof(sbyte)), NumberTypeAttribute(NumberType.SignedInt)]
		SByte,

		[TypeLength(16), DotNetType(typeof(ushort)), NumberTypeAttribute(NumberType.UnsignedInt)]
		UInt16,

		[TypeLength(16), DotNetType(typeof(short)), NumberTypeAttribute(NumberType.SignedInt)]
		Int16,

		[TypeLength(32), DotNetType(typeof(uint)), NumberTypeAttribute(NumberType.UnsignedInt)]
		UInt32,

		[TypeLength(32), DotNetType(typeof(int)), NumberTypeAttribute(NumberType.SignedInt)]
		Int32,

		[TypeLength(32), DotNetType(typeof(float)), NumberTypeAttribute(NumberType.Floating)]
		Single,

		/// <summary>
		/// String carries only a .NET type, with no bit length or number kind.
		/// </summary>
		[DotNetType(typeof(string))]
		String,
	}

	public enum ModuleType
	{
		Axis,
		IO
	}

}

namespace KsTuning.ViewModel
{
	public enum MainFuntion
	{
		None,
		GeneralConfig,
		DeviceFunctions,
		ExportSettings,
		StartPage,
	}

	public enum ExecutePreviousAction
	{
		AskUser,
		DoNotAskUser
	}

	/// <summary>
	/// The values are powers of two so they can be combined; for example, Config | Tuning is 5.
	/// </summary>
	[Flags]
	public enum DeviceFunction
	{
		None = 0,
		Config = 1,
		Testing = 2,
		Tuning = 4,
		InputOutput = 8,
		SDO = 16,
	}
}
