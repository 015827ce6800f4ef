using RennoLix.RTX64.RTAPI;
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
		/// Sends the slave-status command for the slave at Index and decodes the reply block. The
		/// request uses offset 0 for the command ID and offset 8 for the index; the reply puts the
		/// error code at offset 4 and the status fields from offset 12 on. The status is returned
		/// together with whatever error code the server wrote, so callers must check the error
		/// before trusting the fields.
		/// </summary>
		public KsReturn<SlaveStatus> GetIOByIndex(int Index)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return new KsReturn<SlaveStatus>(KsError.errSubsystemNotRunning);
			}
			// Two locks are held in this order: the monitor on CmdMemory keeps threads in this
			// process apart, and CmdMutex guards the shared buffer itself. Every exit path after a
			// successful WaitOne releases CmdMutex by hand because there is no finally block, so
			// any new early return must do the same.
			lock (CmdMemory)
			{
				// Waits at most 1000 ms for the buffer and reports errLinkBusy instead of blocking
				// the caller.
				if (!CmdMutex.WaitOne(1000))
				{
					return new KsReturn<SlaveStatus>(KsError.errLinkBusy);
				}

				try
				{
					// Ask the real-time server to return information about the slave specified by Index
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctGetIOByIndex);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					// The whole APISMemSize buffer is cleared so that fields a command does not
					// write reach the server as zero, and no reply data from an earlier command
					// can be read back as this command's result.
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					// The server signals CmdAckEvt once the reply is in shared memory. Nothing may
					// be read from the buffer before this; after 10000 ms the call gives up with
					// errTimeout.
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<SlaveStatus>(KsError.errTimeout);
					}

					// seek to start of slave status data
					CmdMemory.Seek(12, SeekOrigin.Begin);

					byte[] tempBuff = new byte[64];
					SlaveStatus status = new SlaveStatus();
					if (status.Name == null) status.Name = "";

					// Slave name
					CmdMemory.Read(tempBuff, 0, 64);
					// The name is a fixed 64-byte ASCII field at offsets 12 to 75, padded with
					// NUL. Trim removes NULs at both ends; a name that fills all 64 bytes comes
					// back with no padding at all.
					status.Name = new string(Encoding.ASCII.GetChars(tempBuff)).Trim(new char[] { '\0' });

					// VendorId
					CmdMemory.Seek(76, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					// Every field is read at its fixed offset, so a change in field order or size
					// on the server side must be matched here. BitConverter uses the machine byte
					// order, which on Windows x64 is little-endian; the bytes 01 00 00 00 give 1.
					status.VendorId = BitConverter.ToUInt32(tempBuff, 0);

					// ProductCode
					CmdMemory.Seek(80, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.ProductCode = BitConverter.ToUInt32(tempBuff, 0);

					// RevisionNumber
					CmdMemory.Seek(84, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.RevisionNumber = BitConverter.ToUInt32(tempBuff, 0);

					// SerialNumber
					CmdMemory.Seek(88, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.SerialNumber = BitConverter.ToUInt32(tempBuff, 0);

					// SlaveId
					CmdMemory.Seek(92, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.SlaveId = BitConverter.ToInt32(tempBuff, 0);

					// SlotId
					CmdMemory.Seek(96, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.SlotId = BitConverter.ToInt32(tempBuff, 0);

					// PhysAddress
					CmdMemory.Seek(100, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 2);
					// PhysAddress and AliasAddress are 2-byte fields at 100 and 102, and
					// ExplicitId is at 104. Offsets 106 and 107 are skipped, and State starts at
					// the 4-byte boundary 108.
					status.PhysAddress = BitConverter.ToUInt16(tempBuff, 0);

					// AliasAddress
					CmdMemory.Seek(102, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 2);
					status.AliasAddress = BitConverter.ToUInt16(tempBuff, 0);

					// ExplicitId
					CmdMemory.Seek(104, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 2);
					status.ExplicitId = BitConverter.ToUInt16(tempBuff, 0);

					// State
					CmdMemory.Seek(108, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.State = (EthercatState)BitConverter.ToInt32(tempBuff, 0);

					// RequestedState
					CmdMemory.Seek(112, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.RequestedState = (EthercatState)BitConverter.ToInt32(tempBuff, 0);

					// InputLength
					CmdMemory.Seek(116, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.InputLength = BitConverter.ToUInt32(tempBuff, 0);

					// OutputLength
					CmdMemory.Seek(120, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.OutputLength = BitConverter.ToUInt32(tempBuff, 0);

					// CycleTime
					CmdMemory.Seek(124, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 4);
					status.CycleTime = BitConverter.ToUInt32(tempBuff, 0);

					// VariableIndexOffset
					CmdMemory.Seek(128, SeekOrigin.Begin);
					CmdMemory.Read(tempBuff, 0, 2);
					status.VariableIndexOffset = BitConverter.ToUInt16(tempBuff, 0);

					// Seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					// The error code is read last, after all data fields, and is the value handed
					// back to the caller.
					CmdMemory.Read(tempBuff, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();

					return new KsReturn<SlaveStatus>((KsError)BitConverter.ToInt32(tempBuff, 0), status);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					// An exception anywhere in the exchange becomes errFailed, and no status is
					// returned.
					return new KsReturn<SlaveStatus>(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Reads the alias of the slave at Index. The reply places the alias as a 4-byte int at
		/// offset 12, the same slot the write command uses for it.
		/// </summary>
		public KsReturn<int> ReadIOAlias(int Index)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return new KsReturn<int>(KsError.errSubsystemNotRunning);
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return new KsReturn<int>(KsError.errLinkBusy);
				}

				try
				{
					// Reads IO alias of specified IO
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctReadIOAlias);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<int>(KsError.errTimeout);
					}

					int Alias = 0;

					// seek to field for Alias value and read alias
					CmdMemory.Seek(12, SeekOrigin.Begin);
					// This reuses CmdBytes, which still holds the 4-byte Index, so it has exactly
					// room for the alias.
					CmdMemory.Read(CmdBytes, 0, 4);

					// copy alias into 'return value' param
					Alias = BitConverter.ToInt32(CmdBytes, 0);

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] tempBuff = new byte[4];
					CmdMemory.Read(tempBuff, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					return new KsReturn<int>((KsError)BitConverter.ToInt32(tempBuff, 0), Alias);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<int>(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Sets the alias of the slave at Index. Only the error code comes back, read from offset
		/// 4.
		/// </summary>
		public KsError WriteIOAlias(int Index, int Alias)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return KsError.errSubsystemNotRunning;
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return KsError.errLinkBusy;
				}

				try
				{
					// Writes IO alias on specified IO
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctWriteIOAlias);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Alias
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Alias);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					CmdMemory.Read(CmdBytes, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(CmdBytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// This is never supported in this build and always returns errWrongEnvironment without
		/// touching shared memory.
		/// </summary>
		public KsError GetIOBuffers(int Index)
		{
			return KsError.errWrongEnvironment;
		}

		/// <summary>
		/// Writes one output bit. The layout is index at 8, bit offset at 12, and value at 16 as a
		/// 4-byte int.
		/// </summary>
		public KsError WriteOutputBit(int Index, int BitOffset, bool Value)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return KsError.errSubsystemNotRunning;
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return KsError.errLinkBusy;
				}

				try
				{
					// Writes IO Output Bit
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctWriteOutputBit);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					int Val = 0;
					// The bool is sent as the int 1 or 0, never as any other value.
					if (Value) Val = 1;
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Start Bit Offset
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(BitOffset);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Value
					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Val);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					CmdMemory.Read(CmdBytes, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(CmdBytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Writes one output byte, using the same layout as the bit command with a byte offset at
		/// 12.
		/// </summary>
		public KsError WriteOutputByte(int Index, int ByteOffset, byte Value)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return KsError.errSubsystemNotRunning;
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return KsError.errLinkBusy;
				}

				try
				{
					// Writes IO Output Byte
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctWriteOutputByte);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Start Byte Offset
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(ByteOffset);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Value
					CmdMemory.Seek(16, SeekOrigin.Begin);
					// The byte is widened to a 2-byte short, so offsets 16 and 17 get the value
					// and a zero. For example, 0xAB is written as AB 00. The remaining bytes of
					// the field stay zero from the clearing step.
					CmdBytes = BitConverter.GetBytes((short)Value);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					// A fresh 4-byte buffer is needed because CmdBytes is only 2 bytes long after
					// the short was written.
					CmdBytes = new byte[4];
					CmdMemory.Read(CmdBytes, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(CmdBytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Writes a 16-bit output word at ByteOffset. The 2-byte value lands at offsets 16 and 17,
		/// and 18 and 19 stay zero.
		/// </summary>
		public KsError WriteOutputWord(int Index, int ByteOffset, ushort Value)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return KsError.errSubsystemNotRunning;
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return KsError.errLinkBusy;
				}

				try
				{
					// Writes IO Output Word
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctWriteOutputWord);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Start Byte Offset
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(ByteOffset);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Value
					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Value);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					// A fresh 4-byte buffer is needed because CmdBytes holds the 2-byte word and
					// could not take the 4-byte error code.
					CmdBytes = new byte[4];
					CmdMemory.Read(CmdBytes, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(CmdBytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Writes a 32-bit output at ByteOffset, with the full 4-byte value at offset 16.
		/// </summary>
		public KsError WriteOutputDWord(int Index, int ByteOffset, uint Value)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return KsError.errSubsystemNotRunning;
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return KsError.errLinkBusy;
				}

				try
				{
					// Writes IO Output DWord
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctWriteOutputDWord);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Start Byte Offset
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(ByteOffset);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Value
					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Value);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					// CmdBytes is 4 bytes here, the size of a uint, so it can hold the error code
					// directly.
					CmdMemory.Read(CmdBytes, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(CmdBytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Reads one output bit. The server returns it as a 4-byte int at offset 16.
		/// </summary>
		public KsReturn<bool> ReadOutputBit(int Index, int BitOffset)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return new KsReturn<bool>(KsError.errSubsystemNotRunning);
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return new KsReturn<bool>(KsError.errLinkBusy);
				}

				try
				{
					// Reads IO Output Bit
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctReadOutputBit);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Start Bit Offset
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(BitOffset);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<bool>(KsError.errTimeout);
					}

					byte[] Value = new byte[4];

					// seek to field for Value and read it
					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdMemory.Read(Value, 0, 4);

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] tempBuff = new byte[4];
					CmdMemory.Read(tempBuff, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					// The result is true only when the int is exactly 1; any other nonzero value
					// reads as false. The value is returned alongside the server's error code and
					// is meaningful only when that code reports success.
					return new KsReturn<bool>((KsError)BitConverter.ToInt32(tempBuff, 0), BitConverter.ToInt32(Value, 0) == 1);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<bool>(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Reads one output byte from the 4-byte reply field at offset 16.
		/// </summary>
		public KsReturn<byte> ReadOutputByte(int Index, int ByteOffset)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return new KsReturn<byte>(KsError.errSubsystemNotRunning);
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return new KsReturn<byte>(KsError.errLinkBusy);
				}

				try
				{
					// Reads IO Output Byte
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctReadOutputByte);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Start Byte Offset
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(ByteOffset);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<byte>(KsError.errTimeout);
					}

					byte Value = 0;

					// seek to field for Value and read it
					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdMemory.Read(CmdBytes, 0, 4);
					// The low-order byte comes first in little-endian order, so byte 0 holds the
					// value. For example, AB 00 00 00 gives 0xAB.
					Value = CmdBytes[0];

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] tempBuff = new byte[4];
					CmdMemory.Read(tempBuff, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					return new KsReturn<byte>((KsError)BitConverter.ToInt32(tempBuff, 0), Value);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<byte>(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Reads a 16-bit output word. Only the first two bytes of the 4-byte field at offset 16
		/// are used; for example, 34 12 00 00 gives 0x1234.
		/// </summary>
		public KsReturn<ushort> ReadOutputWord(int Index, int ByteOffset)
		{
			if (!SubsystemIsRunningInt(false).Value)
			{
				return new KsReturn<ushort>(KsError.errSubsystemNotRunning);
			}
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return new KsReturn<ushort>(KsError.errLinkBusy);
				}

				try
				{
					// Reads IO Output Word
					// Command ID
					byte[] CmdBytes = BitConverter.GetBytes((int)KsFunctions.fctReadOutputWord);

					// Zero the allocated shared memory before storing command data
					byte[] EmptyBytes = new byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(EmptyBytes, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Copy command ID into shared memory
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Slave Index
					CmdMemory.Seek(8, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(Index);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Start Byte Offset
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdBytes = BitConverter.GetBytes(ByteOffset);
					CmdMemory.Write(CmdBytes, 0, CmdBytes.Length);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					// Request transaction and wait for response
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<ushort>(KsError.errTimeout);
					}

					byte[] Value = new byte[4];

					// seek to field for Value and read it
					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdMemory.Read(Value, 0, 4);

					// seek to first reserved field for error code and read it
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] tempBuff = new byte[4];
					CmdMemory.Read(tempBuff, 0, 4);

					// Reset stream to beginning of shared memory
					CmdMemory.Seek(0, SeekOrigin.Begin);

					//Release ownership of API calling thread mutex
					CmdMutex.ReleaseMutex();
					return new KsReturn<ushort>((KsError)BitConverter.ToInt32(tempBuff, 0), BitConverter.ToUInt16(Value, 0));
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<ushort>(KsError.errFailed);
				}
			}
		}
	}
}
