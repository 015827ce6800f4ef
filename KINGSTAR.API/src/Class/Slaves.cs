/*
 * Describes one EtherCAT slave device: identity, process-data lengths, state control, raw register
 * and EEPROM access, and one group of calls per mailbox protocol (AoE, CoE, EoE, FoE, SoE, VoE).
 * Device operations return IKsCommand, or IKsCommand<T> when they yield data.
 * OverridePdoConfiguration and UpdateConfiguration return nothing. Incoming mailbox messages
 * arrive through the MailboxMessage event.
 */
using System;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
	public interface ISlave : INotifyPropertyChanged
	{
		#region Properties

		int Index {get;}
		string Name {get;}
		UInt32 VendorId {get;}
		UInt32 ProductCode {get;}
		UInt32 RevisionNumber {get;}
		UInt32 SerialNumber {get;}
		/// <summary>
		/// InputLength and OutputLength are UInt32 here, while OverridePdoConfiguration takes int
		/// lengths.
		/// </summary>
		UInt32 InputLength {get;}
		UInt32 OutputLength {get;}
		ushort Alias { get; }
		ushort ExplicitId { get; }
		EthercatState State { get; }
		void UpdateConfiguration();
		IKsCommand Restart();
		IKsCommand RequestState(EthercatState state);
		/// <summary>
		/// Handlers receive the sender and an IMailboxMessage, as MailboxMessageEventHandler
		/// defines.
		/// </summary>
		event MailboxMessageEventHandler MailboxMessage;
		#endregion

		#region Registers functions

		/// <summary>
		/// Register access is raw bytes: a read takes an offset and a length, and a write takes an
		/// offset and a data array.
		/// </summary>
		IKsCommand<byte[]> ReadRegister(Int32 offset, Int32 length);
		IKsCommand WriteRegister(Int32 offset, byte[] data);

		#endregion

		#region EEPROM functions

		/// <summary>
		/// EEPROM reads and writes move one UInt32 per call at the given offset; ReadAllEEprom and
		/// WriteAllEEprom take a file string instead.
		/// </summary>
		IKsCommand<UInt32> ReadEEprom(int offset);
		IKsCommand WriteEEprom(int offset, UInt32 data);
		IKsCommand<UInt16> ReadAlias();
		IKsCommand WriteAlias(UInt16 alias);
		IKsCommand ResetEsc();
		IKsCommand ReloadEEprom();
		IKsCommand ReadAllEEprom(string file);
		IKsCommand WriteAllEEprom(string file);
		#endregion

		#region AoE functions

		/// <summary>
		/// Every AoE call takes a port first; the read-write variant takes both a read length and a
		/// write buffer.
		/// </summary>
		IKsCommand<byte[]> AoeReadSdoObject(Int32 port, Int32 obIndex, Int32 obSubIndex, bool completeAccess, Int32 length);
		IKsCommand AoeWriteSdoObject(Int32 port, Int32 obIndex, Int32 obSubIndex, bool completeAccess, byte[] value);
		IKsCommand<byte[]> AoeReadCommand(Int32 port, Int32 indexGroup, Int32 indexOffset, Int32 length);
		IKsCommand AoeWriteCommand(Int32 port, Int32 indexGroup, Int32 indexOffset, byte[] value);
		IKsCommand AoeWriteControlCommand(Int32 port, UInt16 aoeState, UInt16 deviceState, byte[] value);
		IKsCommand<byte[]> AoeReadWriteCommand(Int32 port, Int32 indexGroup, Int32 indexOffset, Int32 readLength, byte[] writeValue);

		#endregion

		#region CoE functions
		/// <summary>
		/// CoE indices are int here, unlike the UInt16 index and byte sub-index of the IModule SDO
		/// calls.
		/// </summary>
		IKsCommand<byte[]> CoeReadSdoObject(int obIndex, int obSubIndex, bool completeAccess, int length);
		IKsCommand CoeWriteSdoObject(int obIndex, int obSubIndex, bool completeAccess, byte[] value);
		IKsCommand<UInt16[]> CoeReadSdoODList(int listType);
		IKsCommand<SdoObjectDescription> CoeReadSdoObjectDescription(int obIndex);
		IKsCommand<SdoEntryDescription> CoeReadSdoEntryDescription(int obIndex, int obSubIndex);

		#endregion

		#region EoE functions

		/// <summary>
		/// Network settings are passed as byte arrays, plus a DNS name string.
		/// </summary>
		IKsCommand EoeSetSlaveEoeIp(byte[] mac, byte[] ip, byte[] subnet, byte[] gateway, byte[] dns, string dnsName);

		#endregion

		#region FoE functions

		/// <summary>
		/// FoE reads and writes take a bootState flag, a name, a UInt32 password and a file string.
		/// </summary>
		IKsCommand FoeReadFile(bool bootState, string name, UInt32 password, string file);
		IKsCommand FoeWriteFile(bool bootState, string name, UInt32 password, string file);
		#endregion

		#region SoE functions

		IKsCommand<byte[]> SoeReadSsc(byte driveNo, byte elementFlags, UInt16 idn, Int32 length);
		IKsCommand SoeWriteSsc(byte driveNo, byte elementFlags, UInt16 idn, byte[] value);

		#endregion

		#region VoE functions

		IKsCommand VoeWrite(UInt32 vendorId, UInt16 vendorType, byte[] data);

		#endregion

		#region PDO functions

		/// <summary>
		/// Replaces the PDO configuration of the slave with artificial data.
		/// </summary>
		/// <param name="InputLength">Length of the slave input in bytes.</param>
		/// <param name="OutputLength">Length of the slave output in bytes.</param>
		void OverridePdoConfiguration(int InputLength, int OutputLength);

		#endregion
	}

	public delegate void MailboxMessageEventHandler(object sender, IMailboxMessage Message);
}
