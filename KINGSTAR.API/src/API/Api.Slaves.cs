using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api : IApi
    {

		/// <summary>
		/// Set the state of an EtherCAT slave
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="State">The new requested state for the slave</param>
		/// <returns>
		/// <para><see cref="KsError.errNoError"/> if the state is set; otherwise, the error that occurred</para>
		/// <para><see cref="KsError.errSubsystemNotRunning"/> if the kingstar subsystem is not running</para>
		/// </returns>
		public KsCommandStatus RequestSlaveState(
			Int32 SlaveId,
			EthercatState State)
        {
			// A fresh MemoryOffset is created per call and captured by both lambdas, so the writer
			// and the reader share one cursor; SetParam advances it and GetParam reads from where
			// the parameters ended.
			var MemOffset = new MemoryOffset();

			// LockExecute takes the command code, a parameter writer, a result reader and an error
			// mapper; the third lambda turns any KsError it reports into a status object instead
			// of throwing.
			return LockExecute<KsCommandStatus>(KsFunctions.fctRequestSlaveState,
			() =>
			{
				// The parameters are written in order, SlaveId then State as an Int32, each 4
				// bytes, so the order here is the order the real-time side expects.
				SetParam(MemOffset, BitConverter.GetBytes(SlaveId));
				SetParam(MemOffset, BitConverter.GetBytes((Int32)State));
			},
			() =>
			{
				// The result is read as 56 bytes starting at the offset left after the two
				// parameters.
				return new KsCommandStatus(GetParam(MemOffset, 56));
			},
			(KsError ksErr) =>
			{
				return new KsCommandStatus(ksErr);
			});
		}


		/// <summary>
		/// Retreives the current state and configuration for an EtherCAT slave by Index
		/// </summary>
		/// <param name="Index">The slave index (0 .. n), index of the current slave configured in the Xml file</param>
		/// <returns>
		/// <para><see cref="KsReturn{T}.GeretvalError"/> operation success status</para>
		/// <para><see cref="KsReturn{T}.Getretval1"/> slave status for the slave identified using the index if success</para>
		/// </returns>
		public KsReturn<SlaveStatus> GetSlaveById(Int32 Index)
        {
			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return new KsReturn<SlaveStatus>(KsError.errSubsystemNotRunning);

			// link busy?
			lock (CmdMemory)
			{
				// The process-wide lock only serialises threads of this process; the named mutex
				// is what keeps other processes off the shared command block. A wait over 1 second
				// is reported as errLinkBusy, not as a timeout.
				if (!CmdMutex.WaitOne(1000)) return new KsReturn<SlaveStatus>(KsError.errLinkBusy);

				// Every path out of this try releases the mutex exactly once: the timeout branch,
				// the normal return and the catch. A new return added here must do the same or the
				// link stays locked for every client.
				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctGetSlaveById); // 65583

					// clear the memory
					var empty = new Byte[APISMemSize];
					// The whole block is zeroed first so bytes left by an earlier, longer command
					// cannot be read as parameters of this one.
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					// Layout: bytes 0..3 hold the function code, 4..7 the result code written back
					// by the real-time side, and parameters start at byte 8.
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);
					// Index is the only parameter, 4 bytes at offset 8.
					cmd = BitConverter.GetBytes(Index);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<SlaveStatus>(KsError.errTimeout);
					}

					// get back the memory, event was signaled
					CmdMemory.Seek(12, SeekOrigin.Begin);

					// prepare the buffer to read the strings
					var buf = new Byte[64];
					// and the object to return
					var ss = new SlaveStatus();
					// instance the string 
					if (ss.Name == null) ss.Name = "";
					// read the name
					CmdMemory.Read(buf, 0, 64);
					// The name is a fixed 64-byte field from offset 12 to 75; trailing NULs are
					// trimmed, so a name filling all 64 bytes comes back without a terminator and
					// a shorter one loses its padding.
					ss.Name = new String(Encoding.ASCII.GetChars(buf)).Trim('\x0');
					// Each field is re-seeked to its absolute offset rather than relying on the
					// stream position, so the offsets below define the reply layout. Name ends at
					// 76, then 4-byte fields run up to 100.
					CmdMemory.Seek(76, SeekOrigin.Begin);

					// read the VendorID (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					// The 4-byte fields are decoded in the machine's byte order through
					// BitConverter, which must match the order the real-time side writes.
					ss.VendorId = BitConverter.ToUInt32(buf, 0);
					CmdMemory.Seek(80, SeekOrigin.Begin);

					// read the ProductCode (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					ss.ProductCode = BitConverter.ToUInt32(buf, 0);
					CmdMemory.Seek(84, SeekOrigin.Begin);

					// read the RevisionNumber (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					ss.RevisionNumber = BitConverter.ToUInt32(buf, 0);
					CmdMemory.Seek(88, SeekOrigin.Begin);

					// read the SerialNumber (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					ss.SerialNumber = BitConverter.ToUInt32(buf, 0);
					CmdMemory.Seek(92, SeekOrigin.Begin);

					// read the Slave Id (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					// SlaveId and SlotId are signed, unlike the identity fields before them.
					ss.SlaveId = BitConverter.ToInt32(buf, 0);
					CmdMemory.Seek(96, SeekOrigin.Begin);

					// read the SlotId (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					ss.SlotId = BitConverter.ToInt32(buf, 0);
					CmdMemory.Seek(100, SeekOrigin.Begin);

					// read the PhysAddress (2 bytes)
					CmdMemory.Read(buf, 0, 2);
					// From offset 100 the fields are 2 bytes wide: PhysAddress at 100,
					// AliasAddress at 102, ExplicitId at 104.
					ss.PhysAddress = BitConverter.ToUInt16(buf, 0);
					CmdMemory.Seek(102, SeekOrigin.Begin);

					// read the AliasAddress (2 bytes)
					CmdMemory.Read(buf, 0, 2);
					ss.AliasAddress = BitConverter.ToUInt16(buf, 0);
					CmdMemory.Seek(104, SeekOrigin.Begin);

					// read the ExplicitId (2 bytes)
					CmdMemory.Read(buf, 0, 2);
					ss.ExplicitId = BitConverter.ToUInt16(buf, 0);
					// Bytes 106 and 107 are skipped; State starts at 108 to keep the 4-byte fields
					// aligned.
					CmdMemory.Seek(108, SeekOrigin.Begin);

					// read the State (4 bytes, Int32 enum)
					CmdMemory.Read(buf, 0, 4);
					// The raw Int32 is cast without a range check, so a value outside
					// EthercatState is kept as an unnamed enum value.
					ss.State = (EthercatState)BitConverter.ToInt32(buf, 0);
					CmdMemory.Seek(112, SeekOrigin.Begin);

					// read the RequestedState (4 bytes, Int32 enum)
					CmdMemory.Read(buf, 0, 4);
					ss.RequestedState = (EthercatState)BitConverter.ToInt32(buf, 0);
					CmdMemory.Seek(116, SeekOrigin.Begin);

					// read the InputLength (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					ss.InputLength = BitConverter.ToUInt32(buf, 0);
					CmdMemory.Seek(120, SeekOrigin.Begin);

					// read the OutputLength (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					ss.OutputLength = BitConverter.ToUInt32(buf, 0);
					CmdMemory.Seek(124, SeekOrigin.Begin);

					// read the CycleTime (4 bytes)
					CmdMemory.Read(buf, 0, 4);
					ss.CycleTime = BitConverter.ToUInt32(buf, 0);
					CmdMemory.Seek(128, SeekOrigin.Begin);

					// read the VariableIndexOffset (2 bytes)
					CmdMemory.Read(buf, 0, 2);
					// VariableIndexOffset is the last field, 2 bytes at 128.
					ss.VariableIndexOffset = BitConverter.ToUInt16(buf, 0);

					// ok, get the result
					CmdMemory.Seek(4, SeekOrigin.Begin);
					// The result code is read after the fields, so a failed command still returns
					// a SlaveStatus filled from whatever is in the block.
					CmdMemory.Read(buf, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					// The stream is rewound before the mutex is released so the next user starts
					// at offset 0.
					CmdMutex.ReleaseMutex();
					return new KsReturn<SlaveStatus>((KsError)BitConverter.ToInt32(buf, 0), ss);
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<SlaveStatus>(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Low level register read.
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="Offset">The register address</param>
		/// <param name="Length">Length of data to read</param>
		/// <returns>
		/// <para><see cref="KsCommandStatus{T}.Error"/> operation success status</para>
		/// <para><see cref="KsCommandStatus{T}.retval"/> data read if success</para>
		/// </returns>
		public KsCommandStatus<Byte[]> ReadSlaveRegister(
			Int32 SlaveId,
			Int32 Offset,
			Int32 Length)
		{
			var MemOffset = new MemoryOffset();

			return LockExecute<KsCommandStatus<Byte[]>>(KsFunctions.fctReadSlaveRegister,
			() =>
			{
				SetParam(MemOffset, BitConverter.GetBytes(SlaveId));
				// Offset and Length are already Int32; the casts do not change their 4-byte
				// encoding.
				SetParam(MemOffset, BitConverter.GetBytes((Int32)Offset));
				SetParam(MemOffset, BitConverter.GetBytes((Int32)Length));
			},
			() =>
			{
				// The reply is read as 56 bytes after the three parameters; a read that is done
				// has its Length bytes of register data after them, at 76.
				var ret = new KsCommandStatus<Byte[]>(GetParam(MemOffset, 56));
				if (ret.Done)
					ret.Value = GetParam(MemOffset, Length);
				return ret;
			},
			(KsError ksErr) =>
			{
				return new KsCommandStatus<Byte[]>(ksErr);
			});
		}
		

		/// <summary>
		/// Low level register write
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="Offset">The register address</param>
		/// <param name="Data">Data to write, its lenght is used as the length to write</param>
		/// <returns>
		/// <see cref="KsError.errNoError"/> if the data is written; otherwise, the error that occurred
		/// </returns>
		public KsCommandStatus WriteSlaveRegister(
			Int32 SlaveId,
			Int32 Offset,
			Byte[] Data)
        {
			var MemOffset = new MemoryOffset();

			return LockExecute<KsCommandStatus<Byte[]>>(KsFunctions.fctWriteSlaveRegister,
			() =>
			{
				SetParam(MemOffset, BitConverter.GetBytes(SlaveId));
				SetParam(MemOffset, BitConverter.GetBytes((Int32)Offset));
				// Only the length is taken from Data; a null Data throws here, before any command
				// is sent.
				SetParam(MemOffset, BitConverter.GetBytes(Data.Length));
				// The payload is placed at a fixed offset 76, leaving a gap after the 12 bytes of
				// header parameters at 8..19.
				MemOffset.Offset = 76;
				SetParam(MemOffset, Data);
			},
			() =>
			{
				// The cursor is moved back to 20, just past the three header parameters, so the
				// reply is read from there and not from the end of the payload.
				MemOffset.Offset = 20;
				return new KsCommandStatus<Byte[]>(GetParam(MemOffset, 56));
			},
			(KsError ksErr) =>
			{
				return new KsCommandStatus<Byte[]>(ksErr);
			});
		}


		/// <summary>
		/// Read one EEprom location (4 bytes)
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="Offset">The EEprom address</param>
		/// <returns>
		/// <para><see cref="KsCommandStatus{T}.Error"/> operation success status</para>
		/// <para><see cref="KsCommandStatus{T}.retval"/> data read</para>
		/// </returns>
		public KsCommandStatus<UInt32> ReadSlaveEEprom(
			Int32 SlaveId,
			Int32 Offset)
        {
			var MemOffset = new MemoryOffset();

			return LockExecute<KsCommandStatus<UInt32>>(KsFunctions.fctReadSlaveEEprom,
			() =>
			{
				SetParam(MemOffset, BitConverter.GetBytes(SlaveId));
				SetParam(MemOffset, BitConverter.GetBytes(Offset));
			},
			() =>
			{
				// The first 4 bytes after the parameters are read into Data and the 56-byte status
				// is read after them, so the cursor moves past both.
				var Data = GetParam(MemOffset, 4);
				var ret = new KsCommandStatus<UInt32>(GetParam(MemOffset, 56));
				ret.Value = BitConverter.ToUInt32(Data, 0);
				return ret;
			},
			(KsError ksErr) =>
			{
				return new KsCommandStatus<UInt32>(ksErr);
			});				
		}
			

		/// <summary>
		/// Write to slave EEprom
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="Offset">The EEprom address</param>
		/// <param name="Data">The data to write</param>
		/// <returns>
		/// <param name="KsCommandStatus.Error">Operation success status</param>
		/// </returns>
		public KsCommandStatus WriteSlaveEEprom(
			Int32 SlaveId,
			Int32 Offset,
			UInt32 Data)
		{
			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return new KsCommandStatus(KsError.errSubsystemNotRunning);

			// link busy?
			lock (CmdMemory)
			{
				// Same lock order as the other commands: the process lock first, then the named
				// mutex with a 1 second limit.
				if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctWriteSlaveEEprom); // 65587

					// clear the memory
					var empty = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);

					// Parameters are SlaveId at 8, Offset at 12 and the UInt32 value at 16, each 4
					// bytes.
					cmd = BitConverter.GetBytes(SlaveId);
					CmdMemory.Write(cmd, 0, cmd.Length);

					CmdMemory.Seek(12, SeekOrigin.Begin);
					cmd = BitConverter.GetBytes(Offset);
					CmdMemory.Write(cmd, 0, cmd.Length);

					CmdMemory.Seek(16, SeekOrigin.Begin);
					cmd = BitConverter.GetBytes(Data);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// ok, get the result
					KsCommandStatus ret = new KsCommandStatus(CmdMemory, 20);
					CmdMutex.ReleaseMutex();
					return ret;
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Reads the slave alias
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <returns>
		/// <para><see cref="KsCommandStatus{T}.Error"/> operation success status</para>
		/// <para><see cref="KsCommandStatus{T}.retval"/> Read alias</para>
		/// </returns>
		public KsCommandStatus<ushort> ReadSlaveAlias(Int32 SlaveId)
		{
			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return new KsCommandStatus<ushort>(KsError.errSubsystemNotRunning);

			// link busy?
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus<ushort>(KsError.errLinkBusy);

				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctReadSlaveAlias); // 65588

					// clear the memory
					var empty = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);

					cmd = BitConverter.GetBytes(SlaveId);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsCommandStatus<ushort>(KsError.errTimeout);
					}

					// ok, get the result
					KsCommandStatus<ushort> ret = new KsCommandStatus<ushort>(CmdMemory, 16);
					// The alias is read only on success; otherwise Value is forced to 0 with a
					// length of 2, so a caller must check Done before using Value.
					if (ret.Done)
					{
						CmdMemory.Seek(12, SeekOrigin.Begin);
						cmd = new byte[2];
						CmdMemory.Read(cmd, 0, 2);
						ret.Value = BitConverter.ToUInt16(cmd, 0);
					}
					else
                    {
						ret.Value = 0;
						ret.ValueLength = 2;
                    }
					CmdMutex.ReleaseMutex();
					return ret;
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return new KsCommandStatus<ushort>(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Writes a new slave alias
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="Alias">The Alias  to write</param>
		/// <returns>
		/// <param name="KsCommandStatus.Error">Operation success status</param>
		/// </returns>
		public KsCommandStatus WriteSlaveAlias(Int32 SlaveId, ushort Alias)
		{
			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return new KsCommandStatus(KsError.errSubsystemNotRunning);

			// link busy?
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctWriteSlaveAlias); // 65589

					// clear the memory
					var empty = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);

					cmd = BitConverter.GetBytes(SlaveId);
					CmdMemory.Write(cmd, 0, cmd.Length);

					CmdMemory.Seek(12, SeekOrigin.Begin);
					// The alias is written as 2 bytes at 12, so bytes 14..15 stay zero from the
					// clear.
					cmd = BitConverter.GetBytes(Alias);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// ok, get the result
					KsCommandStatus ret = new KsCommandStatus(CmdMemory, 16);
					CmdMutex.ReleaseMutex();
					return ret;
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Rests the slave's ESC
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <returns>
		/// <param name="KsCommandStatus.Error">Operation success status</param>
		/// </returns>
		public KsCommandStatus ResetSlaveEsc(Int32 SlaveId)
		{
			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return new KsCommandStatus(KsError.errSubsystemNotRunning);

			// link busy?
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctResetSlaveEsc); // 65671

					// clear the memory
					var empty = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);

					cmd = BitConverter.GetBytes(SlaveId);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// ok, get the result
					KsCommandStatus ret = new KsCommandStatus(CmdMemory, 12);
					CmdMutex.ReleaseMutex();
					return ret;
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Asks the slave to reload its slave EEprom again
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <returns>
		/// <param name="KsCommandStatus.Error">Operation success status</param>
		/// </returns>
		public KsCommandStatus ReloadSlaveEEprom(Int32 SlaveId)
		{
			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return new KsCommandStatus(KsError.errSubsystemNotRunning);

			// link busy?
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctReloadSlaveEEprom); // 65672

					// clear the memory
					var empty = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);

					cmd = BitConverter.GetBytes(SlaveId);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// ok, get the result
					KsCommandStatus ret = new KsCommandStatus(CmdMemory, 12);
					CmdMutex.ReleaseMutex();
					return ret;
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Asks the RTSS process to load all EEprom from slave
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="File">Path File where to put the datas</param>
		/// <returns>
		/// <param name="KsCommandStatus.Error">Operation success status</param>
		/// </returns>
		public KsCommandStatus ReadAllSlaveEEprom(Int32 SlaveId, String File)
		{
			// null param?
			if (File == null) return new KsCommandStatus(KsError.errNullParameter);

			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return new KsCommandStatus(KsError.errSubsystemNotRunning);

			// link busy?
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctReadAllSlaveEEprom); // 65673

					// clear the memory
					var empty = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);

					cmd = BitConverter.GetBytes(SlaveId);
					CmdMemory.Write(cmd, 0, cmd.Length);

					CmdMemory.Seek(68, SeekOrigin.Begin);
					// The path is written as ASCII at offset 68 with no terminator and no length;
					// the earlier clear supplies the trailing NUL. Non-ASCII characters become
					// '?', and a path longer than the rest of the block overflows the shared area.
					cmd = Encoding.ASCII.GetBytes(File);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// ok, get the result
					KsCommandStatus ret = new KsCommandStatus(CmdMemory, 12);
					CmdMutex.ReleaseMutex();
					return ret;
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Asks the RTSS to load all EEprom Content into the Slave.
		/// <para>It is necessary to Disable Slave and to Stop Platform before this function.</para>
		/// <para>It is then needed to Enable the Platform and the Slave (WARNING : The Slave will be reset).</para>
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="File">File Path where to get the data from</param>
		/// <returns>
		/// <param name="KsCommandStatus.Error">Operation success status</param>
		/// </returns>
		public KsCommandStatus WriteAllSlaveEEprom(Int32 SlaveId, String File)
		{
			// null param?
			if (File == null) return new KsCommandStatus(KsError.errNullParameter);

			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return new KsCommandStatus(KsError.errSubsystemNotRunning);

			// link busy?
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctWriteAllSlaveEEprom); // 65674

					// clear the memory
					var empty = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);

					cmd = BitConverter.GetBytes(SlaveId);
					CmdMemory.Write(cmd, 0, cmd.Length);

					CmdMemory.Seek(68, SeekOrigin.Begin);
					// Same path encoding as the read, ASCII at offset 68 relying on the cleared
					// block for its terminator.
					cmd = Encoding.ASCII.GetBytes(File);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// ok, get the result
					KsCommandStatus ret = new KsCommandStatus(CmdMemory, 12);
					CmdMutex.ReleaseMutex();
					return ret;
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Asks the RTSS to override the Slave PDO mapping
		/// <para>This configuration will be lost on next platform start</para>
		/// <para>This function requires Platform to be stopped</para>
		/// </summary>
		/// <param name="SlaveId">The interval Alias of the Slave</param>
		/// <param name="InputLength">New Input size in number of bytes</param>
		/// <param name="OutputLength">New Output size in number of bytes</param>
		/// <returns><see cref="KsError.errNoError"/> if success</returns>
		public KsError OverrideSlavePdoConfiguration(Int32 SlaveId, Int32 InputLength, Int32 OutputLength)
        {
			// subustem running?
			if (!SubsystemIsRunningInt(false).Value)
				return KsError.errSubsystemNotRunning;

			// link busy?
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;
				try
				{
					// prepare the command
					var cmd = BitConverter.GetBytes((Int32)KsFunctions.fctOverrideSlavePdoConfiguration); // 65708

					// clear the memory
					var empty = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(empty, 0, APISMemSize);

					// build the command
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// so far the parameters
					CmdMemory.Seek(8, SeekOrigin.Begin);
					// SlaveId, InputLength and OutputLength go at 8, 12 and 16; the lengths are
					// byte counts and are sent as signed values without a range check.
					cmd = BitConverter.GetBytes(SlaveId);
					CmdMemory.Write(cmd, 0, cmd.Length);

					CmdMemory.Seek(12, SeekOrigin.Begin);
					cmd = BitConverter.GetBytes(InputLength);
					CmdMemory.Write(cmd, 0, cmd.Length);

					CmdMemory.Seek(16, SeekOrigin.Begin);
					cmd = BitConverter.GetBytes(OutputLength);
					CmdMemory.Write(cmd, 0, cmd.Length);

					// back to the beginning
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// set the request to the RTSS process
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// wait up to 10 sec. the second is enough (event signeled)
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					// ok, get the result
					var buf = new Byte[4];
					CmdMemory.Seek(4, SeekOrigin.Begin);
					CmdMemory.Read(buf, 0, 4);

					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(buf, 0);
				}
				catch (Exception)
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}
    }
}
