namespace KsTuning
{

	/// <summary>
	/// Number type
	/// </summary>
	public enum NumberType
	{
		/// <summary>
		/// Signed Integer
		/// </summary>
		SignedInt,

		/// <summary>
		/// Unsigned Integer
		/// </summary>
		UnsignedInt,

		/// <summary>
		/// Floating-point number
		/// </summary>
		Floating
	}

	/// <summary>
	/// IO data type
	/// </summary>
	public enum IoDataType
	{
		/// <summary>
		/// Boolean
		/// </summary>
		[TypeLength(1), DotNetType(typeof(bool)), NumberTypeAttribute(NumberType.UnsignedInt)]
		Boolean,

		/// <summary>
		/// Single 32-bit
		/// </summary>
		[TypeLength(32), DotNetType(typeof(float)), NumberTypeAttribute(NumberType.Floating)]
		Single,

		/// <summary>
		/// Double 64-bit
		/// </summary>
		[TypeLength(64), DotNetType(typeof(double)), NumberTypeAttribute(NumberType.Floating)]
		Double,

		/// <summary>
		/// Short 16-bit
		/// </summary>
		[TypeLength(16), DotNetType(typeof(short)), NumberTypeAttribute(NumberType.SignedInt)]
		Int16,

		/// <summary>
		/// Integer 32-bit
		/// </summary>
		[TypeLength(32), DotNetType(typeof(int)), NumberTypeAttribute(NumberType.SignedInt)]
		Int32,

		/// <summary>
		/// Long 64-bit
		/// </summary>
		[TypeLength(64), DotNetType(typeof(long)), NumberTypeAttribute(NumberType.SignedInt)]
		Int64,

		/// <summary>
		/// UShort 16-bit
		/// </summary>
		[TypeLength(16), DotNetType(typeof(ushort)), NumberTypeAttribute(NumberType.UnsignedInt)]
		UInt16,

		/// <summary>
		/// UInteger 32-bit
		/// </summary>
		[TypeLength(32), DotNetType(typeof(uint)), NumberTypeAttribute(NumberType.UnsignedInt)]
		UInt32,

		/// <summary>
		/// ULong 64-bit
		/// </summary>
		[TypeLength(64), DotNetType(typeof(ulong)), NumberTypeAttribute(NumberType.UnsignedInt)]
		UInt64
	}

	/// <summary>
	/// Number format, could be Decimal or Hexadecimal.
	/// </summary>
	public enum NumberFormat
	{
		/// <summary>
		/// Decimal number format
		/// </summary>
		Decimal,
		/// <summary>
		/// Hexadecimal number format
		/// </summary>
		Hexadecimal
	}

	/// <summary>
	/// What type of slave in the subsystem.
	/// </summary>
	public enum SlaveType
	{
		/// <summary>
		/// Unknown device. Not Axis or IO.
		/// </summary>
		Unknown,
		/// <summary>
		/// Axis
		/// </summary>
		Axis,
		/// <summary>
		/// IO
		/// </summary>
		IO
	}

	/// <summary>
	/// The control mode of axis.
	/// </summary>
	public enum SimpleControlMode
	{
		/// <summary>
		/// Position
		/// </summary>
		Position,
		/// <summary>
		/// Velocity
		/// </summary>
		Velocity,
		/// <summary>
		/// Torque
		/// </summary>
		Torque
	}
}
