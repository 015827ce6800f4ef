/*
 * Lists validation severities, datablock kinds, read/write modes and element types.
 */
namespace KsTuning.RennoTo
{
	public enum ValidationErrorType
	{
		Error,
		Warning
	}

	public enum DatablockType
	{
		I,
		O,
		M
	}

	public enum DbReadWriteMode
	{
		Read = 1,
		Write = 2,
		/// <summary>
		/// The value 3 equals Read | Write.
		/// </summary>
		ReadWrite = 3
	}

	public enum DbElementType
	{
		X = 0,
		B = 1,
		W = 2,
		D = 3,
		L = 4
	}
}
