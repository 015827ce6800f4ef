namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Device identity and packet-loss counters for the subsystem, with one SlaveDiagnostics entry
	/// for each slave.
	/// </summary>
	public class SubsystemDiagnostics
	{
		/// <summary>
		/// Gets the first slave vendor Id.
		/// </summary>
		public uint VendorId { get; internal set; }
		/// <summary>
		/// Gets the first slave product code.
		/// </summary>
		public uint ProductCode { get; internal set; }
		/// <summary>
		/// Gets the first slave revision number.
		/// </summary>
		public uint RevisionNo { get; internal set; }
		/// <summary>
		/// Gets the serial number written in the first slave ESC.
		/// </summary>
		public uint SerialNo { get; internal set; }
		/// <summary>
		/// Gets the cyclic packet lost counter value.
		/// </summary>
		public uint CyclicPacketLost { get; internal set; }
		/// <summary>
		/// Gets the acyclic packet value.
		/// </summary>
		public uint AcyclicPacketLost { get; internal set; }
		/// <summary>
		/// Gets the <see cref="SlaveDiagnostics"/> array.
		/// </summary>
		public SlaveDiagnostics[] Slaves { get; internal set; }
	}
}
