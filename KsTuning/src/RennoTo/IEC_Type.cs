/*
 * Lists IEC type names; IPlcVar.GetIecType returns one of these or null.
 */
namespace KsTuning.RennoTo
{
	public enum IEC_Type
	{
		BOOL,
		SINT,
		USINT,
		INT,
		UINT,
		DINT,
		UDINT,
		BYTE,
		WORD,
		DWORD,
		REAL,
		LREAL,
		STRING
	}
}
