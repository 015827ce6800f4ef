using System;

namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure detailing the ecrhome slave informations; link status, device identification...
	/// </summary>
	public class SlaveDiagnostics
	{
		/// <summary>
		/// Gets the fixed bus address of a slave in the EtherCAT network.
		/// </summary>
		public ushort FixedAddress { get; internal set; }
		/// <summary>
		/// Gets the slave type.
		/// </summary>
		public string Type { get; internal set; }
		/// <summary>
		///Gets the name of the slave.
		/// </summary>
		public string Name { get; internal set; }
		/// <summary>
		/// Gets the device type as written in the ESC.
		/// </summary>
		public uint DeviceType { get; internal set; }
		/// <summary>
		/// Gets the slave vendor Id.
		/// </summary>
		public uint VendorId { get; internal set; }
		/// <summary>
		/// Gets the slave product code.
		/// </summary>
		public uint ProductCode { get; internal set; }
		/// <summary>
		/// Gets the slave revision number.
		/// </summary>
		public uint RevisionNo { get; internal set; }
		/// <summary>
		/// Gets the serial number written in the slave ESC.
		/// </summary>
		public uint SerialNo { get; internal set; }
		/// <summary>
		/// Gets the predefined slave mailbox input address defined in the slave ESC.
		/// </summary>
		public ushort MailboxIn { get; internal set; }
		/// <summary>
		/// Gets the predefined slave mailbox output address defined in the slave ESC.
		/// </summary>
		public ushort MailboxOut { get; internal set; }
		/// <summary>
		/// Gets the link status of the slave.
		/// </summary>
		public byte LinkStatus { get; internal set; }
		/// <summary>
		/// Gets the preset status of the slave.
		/// </summary>
		public byte LinkPreset { get; internal set; }
		/// <summary>
		/// Gets the slave flags.
		/// </summary>
		public byte Flags { get; internal set; }
		/// <summary>
		/// Gets the compatible station alias for the slave.
		/// </summary>
		public ushort StationAddress { get; internal set; }
		/// <summary>
		/// Gets the current state of the slave's DL.
		/// </summary>
		public ushort DlStatus { get; internal set; }
		/// <summary>
		/// Gets the current AL status of the slave.
		/// </summary>
		public ushort AlStatus { get; internal set; }
		/// <summary>
		/// Gets queried AL control state of the slave.
		/// </summary>
		public ushort AlControl { get; internal set; }
		/// <summary>
		/// Gets the AL status Code.
		/// </summary>
		public ushort AlStatusCode { get; internal set; }
		/// <summary>
		/// Gets the link status of the current slave connection.
		/// </summary>
		public byte LinkConnStatus { get; internal set; }
		/// <summary>
		/// Gets the control status of the current slave connection.
		/// </summary>
		public byte LinkConnControl { get; internal set; }
		/// <summary>
		/// Gets the array representing physical address of the slave on the four ports.
		/// </summary>
		public ushort[] PortAddress { get; internal set; }
		/// <summary>
		/// Gets the array representing the Frame CRC error counter on the four ports.
		/// </summary>
		public byte[] FrameCrc { get; internal set; }
		/// <summary>
		/// Gets the array representing the Physics CRC error counter on the four ports.
		/// </summary>
		public byte[] PhyCrc { get; internal set; }
		/// <summary>
		/// Gets the array representing the link lost error counter on the four ports.
		/// </summary>
		public byte[] LostLink { get; internal set; }
		/// <summary>
		/// Gets the Cyclic working counter value for the  slave.
		/// </summary>
		public uint CyclicWc { get; internal set; }
		/// <summary>
		/// Gets the Not Present error counter for the slave.
		/// </summary>
		public uint NotPresent { get; internal set; }
		/// <summary>
		/// Gets the Abnormal State error counter for the slave.
		/// </summary>
		public uint AbnormalState { get; internal set; }

	}
}
