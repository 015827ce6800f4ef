namespace KsTuning.RennoTo
{
	public enum PLCVARTYPES
	{
		FIXED,
		SAMESIZE,
		ALL
	}
	/// <summary>
	/// Values are powers of two, so flags can be combined with bitwise OR.
	/// </summary>
	public enum PLCVARASSIGN_FLAG
	{
		NO_FLAG = 0, /* no assign flags */
		ONLYAUTO = 1, /* show only auto variables in assign list */
		ONLYSIMPLE = 2, /* show only not arrays and structures in assign list */
		ALLOWARRAYS = 4, /* show only arrays in assign selection list */
		HIDEDIALOG = 8,   /* block user to assign complex PLC variable */
		ASKDELETEAUTO = 16 /* ask user if he wants to delete unused auto variable */
	}
	public enum PlcVarAttribute
	{
		None,
		Retain,
		/// <summary>
		/// Constant evaluates to 3, because it is Retain (1) OR 2.
		/// </summary>
		Constant = Retain | 2
	}
}
