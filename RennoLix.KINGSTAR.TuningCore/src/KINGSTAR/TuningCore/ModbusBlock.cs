namespace RennoLix.KINGSTAR.TuningCore {
	/// <summary>
	/// MODBUS register list.
	/// Block numbers defined in ETG.2300
	/// </summary>
	public enum ModbusBlock {
		/// <summary>
		/// Numbers are explicit and 2 is skipped, so values match the block numbers and cannot be
		/// taken as a dense index.
		/// </summary>
		B0 = 0,
		B1 = 1,
		B3 = 3,
		B4 = 4
	}
}
