namespace KsTuning
{
	/// <summary>
	/// Slave type
	/// </summary>
	public enum MoveSlaveType
	{
		/// <summary>
		/// Found on bus or loaded from ESI file
		/// </summary>
		Found,
		/// <summary>
		/// Saved as the project
		/// </summary>
		Saved
	}

	/// <summary>
	/// Directions to move
	/// </summary>
	public enum MoveDir
	{
		/// <summary>
		/// Move a module up
		/// </summary>
		Up,
		/// <summary>
		/// Move a module down
		/// </summary>
		Down
	}
}
