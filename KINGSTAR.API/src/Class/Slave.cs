/*
 * Wraps one EtherCAT slave, addressed by its Index, over the container's aPI. Each command passes
 * Index to the matching aPI call. It throws if the returned status failed and otherwise wraps the
 * status in a KsCommand bound to the container. Identity data and process-data sizes are cached in
 * properties that UpdateConfiguration reloads from GetSlaveById; the constructor loads them once,
 * and UpdateStatus reloads them when the slave rises to SafeOP or above. A change of State raises
 * PropertyChanged, and SendMailboxMessage hands mailbox messages to MailboxMessage subscribers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
	internal class Slave : ISlave, INotifyPropertyChanged
	{
		/// <summary>
		/// Owning subsystem: every command goes through its aPI, and every returned KsCommand is
		/// bound to it.
		/// </summary>
		internal BaseSubsystem container;
		/// <summary>
		/// Backing field for State, so the setter can compare the new value against the current
		/// one.
		/// </summary>
		private EthercatState _state;
		public event PropertyChangedEventHandler PropertyChanged;
		public event MailboxMessageEventHandler MailboxMessage;
		/// <summary>
		/// Stamp passed to the last UpdateConfiguration call. The public overload and the
		/// constructor set it to 0, and it is written even when the reload fails.
		/// </summary>
		internal ulong ConfigurationStamp { get; set; }
		public string Name { get; internal set; }
		public uint VendorId { get; internal set; }
		public uint ProductCode { get; internal set; }
		public uint RevisionNumber { get; internal set; }
		public uint SerialNumber { get; internal set; }
		public ushort Alias { get; internal set; }
		public ushort ExplicitId { get; internal set; }
		public EthercatState State
		{
			get
			{
				return this._state;
			}
			internal set
			{
				// Only a real change stores the value and raises PropertyChanged for "State", so
				// setting the same state again notifies no one.
				bool flag = value != this._state;
				if (flag)
				{
					this._state = value;
					this.OnPropertyChanged("State");
				}
			}
		}
		/// <summary>
		/// Cached process-data lengths as reported by GetSlaveById. OverridePdoConfiguration does
		/// not touch them, so they change only on a later successful reload.
		/// </summary>
		public uint InputLength { get; private set; }
		public uint OutputLength { get; private set; }
		/// <summary>
		/// Slave position passed to every aPI call; it is set once, in the constructor.
		/// </summary>
		public int Index { get; private set; }
		/// <summary>
		/// Stores the container and index before calling UpdateConfiguration, because the reload
		/// reads both. If the lookup fails, the cached properties stay at their defaults.
		/// </summary>
		internal Slave(BaseSubsystem kingstar, int slaveIndex)
		{
			this.container = kingstar;
			this.Index = slaveIndex;
			this.ConfigurationStamp = 0UL;
			this.UpdateConfiguration();
		}
		internal void UpdateStatus(EthercatState state)
		{
			// The previous state must be captured before the assignment, because the setter
			// overwrites it.
			EthercatState state2 = this.State;
			this.State = state;
			// Reloads only on an upward crossing of the SafeOP boundary, which depends on the enum
			// order. A move from any state below SafeOP to SafeOP or higher reloads; SafeOP to a
			// higher state, or any move downward, does not. The reload then sets State from the
			// driver's report, which can differ from the argument.
			bool flag = state2 < EthercatState.ecatSafeOP && state >= EthercatState.ecatSafeOP;
			if (flag)
			{
				this.UpdateConfiguration();
			}
		}
		/// <summary>
		/// Public reload; it records stamp 0.
		/// </summary>
		public void UpdateConfiguration()
		{
			this.UpdateConfiguration(0UL);
		}
		internal void UpdateConfiguration(ulong stamp)
		{
			// Queries the driver by slave index. When the call reports an error, every cached
			// property keeps its old value, but the stamp below is still written.
			KsReturn<SlaveStatus> ks = this.container.aPI.GetSlaveById(this.Index);
			bool flag = ks.ErrorId == KsError.errNoError;
			if (flag)
			{
				this.Name = ks.Value.Name;
				this.VendorId = ks.Value.VendorId;
				this.ProductCode = ks.Value.ProductCode;
				this.RevisionNumber = ks.Value.RevisionNumber;
				this.SerialNumber = ks.Value.SerialNumber;
				this.Alias = ks.Value.AliasAddress;
				this.ExplicitId = ks.Value.ExplicitId;
				// Goes through the State setter, so a changed state raises PropertyChanged here as
				// well.
				this.State = ks.Value.State;
				this.InputLength = ks.Value.InputLength;
				this.OutputLength = ks.Value.OutputLength;
			}
			this.ConfigurationStamp = stamp;
		}
		/// <summary>
		/// The command methods share one shape: call the aPI with Index, then on failure throw
		/// KsException carrying the calling method's name (here "Restart") and the ErrorId;
		/// otherwise wrap the status in a KsCommand. Restart, RequestState, ResetEsc, ReloadEEprom
		/// and the two whole-EEPROM methods test ErrorId against errNoError, while most others test
		/// the status's Error flag.
		/// </summary>
		public IKsCommand Restart()
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.RestartSlave(this.Index);
			bool flag = ksCommandStatus.ErrorId != KsError.errNoError;
			if (flag)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Only asks the driver for the transition. This method does not change the cached State.
		/// </summary>
		public IKsCommand RequestState(EthercatState state)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.RequestSlaveState(this.Index, state);
			bool flag = ksCommandStatus.ErrorId != KsError.errNoError;
			if (flag)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Offset and length are passed to the driver unchecked; the returned command carries the
		/// bytes that were read.
		/// </summary>
		public IKsCommand<byte[]> ReadRegister(int offset, int length)
		{
			KsCommandStatus<byte[]> ksCommandStatus = this.container.aPI.ReadSlaveRegister(this.Index, offset, length);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<byte[]>(this.container, ksCommandStatus);
		}
		public IKsCommand WriteRegister(int offset, byte[] data)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.WriteSlaveRegister(this.Index, offset, data);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Reads one uint value at the given EEPROM offset.
		/// </summary>
		public IKsCommand<uint> ReadEEprom(int offset)
		{
			KsCommandStatus<uint> ksCommandStatus = this.container.aPI.ReadSlaveEEprom(this.Index, offset);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<uint>(this.container, ksCommandStatus);
		}
		public IKsCommand WriteEEprom(int offset, uint data)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.WriteSlaveEEprom(this.Index, offset, data);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Reads the alias from the device but does not refresh the cached Alias property.
		/// WriteAlias likewise leaves that property as it is until the next reload.
		/// </summary>
		public IKsCommand<ushort> ReadAlias()
		{
			KsCommandStatus<ushort> ksCommandStatus = this.container.aPI.ReadSlaveAlias(this.Index);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<ushort>(this.container, ksCommandStatus);
		}
		public IKsCommand WriteAlias(ushort alias)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.WriteSlaveAlias(this.Index, alias);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		public IKsCommand ResetEsc()
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.ResetSlaveEsc(this.Index);
			bool flag = ksCommandStatus.ErrorId != KsError.errNoError;
			if (flag)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		public IKsCommand ReloadEEprom()
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.ReloadSlaveEEprom(this.Index);
			bool flag = ksCommandStatus.ErrorId != KsError.errNoError;
			if (flag)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Moves the whole EEPROM between the slave and the named file; the path is passed straight
		/// to the driver.
		/// </summary>
		public IKsCommand ReadAllEEprom(string file)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.ReadAllSlaveEEprom(this.Index, file);
			bool flag = ksCommandStatus.ErrorId != KsError.errNoError;
			if (flag)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		public IKsCommand WriteAllEEprom(string file)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.WriteAllSlaveEEprom(this.Index, file);
			bool flag = ksCommandStatus.ErrorId != KsError.errNoError;
			if (flag)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// A failure with errSlaveRejected is turned into AoeException, with the status's
		/// InSyncLatch value cast to AoeError as the code. Every other failure becomes a
		/// KsException. The other AoE, CoE, FoE and SoE methods repeat this split, each with its
		/// own error enum.
		/// </summary>
		public IKsCommand<byte[]> AoeReadSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, int length)
		{
			KsCommandStatus<byte[]> ksCommandStatus = this.container.aPI.AoeReadSdoObject(this.Index, port, obIndex, obSubIndex, completeAccess, length);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<byte[]>(this.container, ksCommandStatus);
		}
		public IKsCommand AoeWriteSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, byte[] value)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.AoeWriteSdoObject(this.Index, port, obIndex, obSubIndex, completeAccess, value);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		public IKsCommand<byte[]> AoeReadCommand(int port, int indexGroup, int indexOffset, int length)
		{
			KsCommandStatus<byte[]> ksCommandStatus = this.container.aPI.AoeReadCommand(this.Index, port, indexGroup, indexOffset, length);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<byte[]>(this.container, ksCommandStatus);
		}
		public IKsCommand AoeWriteCommand(int port, int indexGroup, int indexOffset, byte[] value)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.AoeWriteCommand(this.Index, port, indexGroup, indexOffset, value);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// aoeState and deviceState go to the driver unchanged, together with the payload.
		/// </summary>
		public IKsCommand AoeWriteControlCommand(int port, UInt16 aoeState, UInt16 deviceState, byte[] value)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.AoeWriteControlCommand(this.Index, port, aoeState, deviceState, value);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Combines a write of writeValue and a read of readLength bytes in one driver call.
		/// </summary>
		public IKsCommand<byte[]> AoeReadWriteCommand(int port, int indexGroup, int indexOffset, int readLength, byte[] writeValue)
		{
			KsCommandStatus<byte[]> ksCommandStatus = this.container.aPI.AoeReadWriteCommand(this.Index, port, indexGroup, indexOffset, readLength, writeValue);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<byte[]>(this.container, ksCommandStatus);
		}
		/// <summary>
		/// CoE variant of the rejection split, where the code is cast to CoeError; unlike the AoE
		/// calls, it takes no port argument.
		/// </summary>
		public IKsCommand<byte[]> CoeReadSdoObject(int obIndex, int obSubIndex, bool completeAccess, int length)
		{
			KsCommandStatus<byte[]> ksCommandStatus = this.container.aPI.CoeReadSdoObject(this.Index, obIndex, obSubIndex, completeAccess, length);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<byte[]>(this.container, ksCommandStatus);
		}
		public IKsCommand CoeWriteSdoObject(int obIndex, int obSubIndex, bool completeAccess, byte[] value)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.CoeWriteSdoObject(this.Index, obIndex, obSubIndex, completeAccess, value);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// listType is forwarded as given; the command's value is the ushort array the driver
		/// returns.
		/// </summary>
		public IKsCommand<ushort[]> CoeReadSdoODList(int listType)
		{
			KsCommandStatus<ushort[]> ksCommandStatus = this.container.aPI.CoeReadSdoODList(this.Index, listType);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<ushort[]>(this.container, ksCommandStatus);
		}
		public IKsCommand<SdoObjectDescription> CoeReadSdoObjectDescription(int obIndex)
		{
			KsCommandStatus<SdoObjectDescription> ksCommandStatus = this.container.aPI.CoeReadSdoObjectDescription(this.Index, obIndex);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<SdoObjectDescription>(this.container, ksCommandStatus);
		}
		public IKsCommand<SdoEntryDescription> CoeReadSdoEntryDescription(int obIndex, int obSubIndex)
		{
			KsCommandStatus<SdoEntryDescription> ksCommandStatus = this.container.aPI.CoeReadSdoEntryDescription(this.Index, obIndex, obSubIndex);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<SdoEntryDescription>(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Throws only a generic KsException, with no protocol-specific exception for a rejection.
		/// The address arrays and dnsName are passed on unvalidated.
		/// </summary>
		public IKsCommand EoeSetSlaveEoeIp(byte[] mac, byte[] ip, byte[] subnet, byte[] gateway, byte[] dns, string dnsName)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.EoeSetSlaveEoeIp(this.Index, mac, ip, subnet, gateway, dns, dnsName);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Copies the slave's file into the local file; bootState, name and password go to the
		/// driver with it, and a rejection becomes a FoeException.
		/// </summary>
		public IKsCommand FoeReadFile(bool bootState, string name, uint password, string file)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.FoeReadFileToFile(this.Index, bootState, name, password, file);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new FoeException(MethodBase.GetCurrentMethod().Name, (FoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Reverse direction: sends the local file to the slave under the given name.
		/// </summary>
		public IKsCommand FoeWriteFile(bool bootState, string name, uint password, string file)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.FoeWriteFileFromFile(this.Index, bootState, name, password, file);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new FoeException(MethodBase.GetCurrentMethod().Name, (FoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// driveNo, elementFlags and idn select the element to read; a rejection code is cast to
		/// SoeError.
		/// </summary>
		public IKsCommand<byte[]> SoeReadSsc(byte driveNo, byte elementFlags, UInt16 idn, int length)
		{
			KsCommandStatus<byte[]> ksCommandStatus = this.container.aPI.SoeReadSsc(this.Index, driveNo, elementFlags, idn, length);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new SoeException(MethodBase.GetCurrentMethod().Name, (SoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand<byte[]>(this.container, ksCommandStatus);
		}
		public IKsCommand SoeWriteSsc(byte driveNo, byte elementFlags, UInt16 idn, byte[] value)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.SoeWriteSsc(this.Index, driveNo, elementFlags, idn, value);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				bool flag = ksCommandStatus.ErrorId == KsError.errSlaveRejected;
				if (flag)
				{
					throw new SoeException(MethodBase.GetCurrentMethod().Name, (SoeError)ksCommandStatus.InSyncLatch);
				}
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Like EoE, a VoE write throws only KsException on failure.
		/// </summary>
		public IKsCommand VoeWrite(uint vendorId, UInt16 vendorType, byte[] data)
		{
			KsCommandStatus ksCommandStatus = this.container.aPI.VoeWrite(this.Index, vendorId, vendorType, data);
			bool error = ksCommandStatus.Error;
			if (error)
			{
				throw new KsException(MethodBase.GetCurrentMethod().Name, ksCommandStatus.ErrorId, null);
			}
			return new KsCommand(this.container, ksCommandStatus);
		}
		/// <summary>
		/// Unlike the command methods, this returns nothing and throws with the fixed name
		/// "OverrideSlavePdoConfiguration". The parameters shadow the InputLength and OutputLength
		/// properties, which this call leaves unchanged.
		/// </summary>
		public void OverridePdoConfiguration(int InputLength, int OutputLength)
		{
			KsError ksError = this.container.aPI.OverrideSlavePdoConfiguration(this.Index, InputLength, OutputLength);
			bool flag = ksError != KsError.errNoError;
			if (flag)
			{
				throw new KsException("OverrideSlavePdoConfiguration", ksError, null);
			}
		}
		/// <summary>
		/// Copies the delegate to a local before the null check, so a handler removed on another
		/// thread between the check and the call cannot cause a null invocation. CallerMemberName
		/// fills in the property name when it is omitted.
		/// </summary>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			bool flag = propertyChanged != null;
			if (flag)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		/// <summary>
		/// Raises MailboxMessage with this slave as the sender; if there are no subscribers, the
		/// message is dropped.
		/// </summary>
		internal virtual void SendMailboxMessage(IMailboxMessage message)
		{
			MailboxMessageEventHandler mailboxMessage = this.MailboxMessage;
			if (mailboxMessage != null) mailboxMessage(this, message);
		}
	}
}
