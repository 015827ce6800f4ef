namespace KsTuning.RennoTo
{
	/// <summary>
	/// The direction of a variable: input or output.
	/// </summary>
	public enum IoType
	{
		/// <summary>
		/// This is input
		/// </summary>
		Input,
		/// <summary>
		/// This is output
		/// </summary>
		Output
	}
}

namespace KsTuning
{
	/// <summary>
	/// Offset unit
	/// </summary>
	public enum IoVarOffsetUnit
	{
		/// <summary>
		/// Bit as a unit
		/// </summary>
		[TypeLength(1)]
		Bit,
		/// <summary>
		/// Byte as a unit
		/// </summary>
		[TypeLength(8)]
		Byte
	}
}
