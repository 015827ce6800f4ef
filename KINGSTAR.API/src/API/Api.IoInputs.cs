using System;
using System.IO;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
	public partial class Api : IApi
	{
		#region User API

		/// <summary>
		/// Read one process data from output process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="ByteOffset">Byte offset, return error if Byte offset does not reach.</param>
		/// <returns>Value or Error.</returns>
		public KsReturn<uint> ReadOutputDWord(int Index, int ByteOffset)
		{
			// Every request checks the subsystem first, so no shared memory or sync object is
			// touched while it is down, and the caller gets errSubsystemNotRunning instead of a
			// wait that would run out.
			if (!SubsystemIsRunningInt(false).Value)
				return new KsReturn<uint>(KsError.errSubsystemNotRunning);

			// The lock on CmdMemory orders the threads of this process; CmdMutex below orders
			// every process that shares the command block. Both must be held while the block is
			// written and read back, or two requests could mix their fields.
			lock (CmdMemory)
			{
				// If the mutex is not free within 1000 ms, the call returns errLinkBusy without
				// touching the block, and there is nothing to release.
				if (!CmdMutex.WaitOne(1000))
					return new KsReturn<uint>(KsError.errLinkBusy);

				try
				{
					Byte[] bytes;
					// The command block is laid out as: offset 0 the command code, 4 the returned
					// status, 8 the index, 12 the bit or byte offset, and 16 the value, which is
					// input for force calls and output for reads. Every field is a 4-byte
					// little-endian integer except where noted.
					Byte[] Inbytes = new byte[this.APISMemSize];
					bytes = BitConverter.GetBytes((int)KsFunctions.fctReadOutputDWord);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					// Zeroing the whole block first means fields this command leaves unset read as
					// 0 and not as values left over from the previous command. This is why only
					// the used offsets are written afterwards.
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)ByteOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					// The request event is set only after every field is written, so the other
					// side never sees a half-built command.
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					// The wait for the acknowledge is capped at 10000 ms. After a timeout the
					// status and value are not read, and the mutex is released before returning
					// errTimeout.
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<uint>(KsError.errTimeout);
					}

					// After the acknowledge, offset 16 holds the result value and offset 4 the
					// status. The 4-byte array from the last GetBytes(int) is reused as the read
					// buffer.
					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] Ret = new byte[4];
					CmdMemory.Read(Ret, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					// Each path that got past WaitOne releases the mutex exactly once: on success,
					// on timeout, or in the catch block. Adding a return without a release would
					// leave the link busy for every later caller.
					CmdMutex.ReleaseMutex();

					// The status is passed through as read, so a nonzero KsError from the other
					// side comes back with whatever value was left at offset 16.
					return new KsReturn<uint>((KsError)BitConverter.ToInt32(Ret, 0), BitConverter.ToUInt32(bytes, 0));
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<uint>(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Force one bit of process data to input process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="BitOffset">bit offset, return error if Byte offset and bit offset does not reach.</param>
		/// <param name="Value">Value, true or false.</param>
		/// <returns>Error.</returns>
		public KsError ForceInputBit(int Index, int BitOffset, bool Value)
		{
			if (!SubsystemIsRunningInt(false).Value)
				return KsError.errSubsystemNotRunning;

			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				try
				{
					Byte[] bytes;
					Byte[] Inbytes = new byte[this.APISMemSize];
					int Val = 0;

					// The bit is sent as a full 32-bit integer: true becomes 1 and false becomes
					// 0.
					if (Value) Val = 1;

					bytes = BitConverter.GetBytes((int)KsFunctions.fctForceInputBit);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)BitOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes(Val);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					CmdMemory.Seek(4, SeekOrigin.Begin);
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(bytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}


		/// <summary>
		/// Force one byte of process data to input process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="ByteOffset">Byte offset, return error if Byte offset does not reach.</param>
		/// <param name="Value">Value.</param>
		/// <returns>Error.</returns>
		public KsError ForceInputByte(int Index, int ByteOffset, byte Value)
		{
			if (!SubsystemIsRunningInt(false).Value)
				return KsError.errSubsystemNotRunning;

			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				try
				{
					Byte[] bytes;
					Byte[] Inbytes = new byte[this.APISMemSize];

					bytes = BitConverter.GetBytes((int)KsFunctions.fctForceInputByte);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)ByteOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					// The byte is widened to a 16-bit value, so only the bytes at offsets 16 and
					// 17 are written. For example, 0xAB is stored as AB 00, and the rest of the
					// field stays 0 from the earlier zeroing.
					bytes = BitConverter.GetBytes((short)Value);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					CmdMemory.Seek(4, SeekOrigin.Begin);
					// A fresh 4-byte buffer is needed here because the last GetBytes call gave
					// only 2 bytes, which is too short for the 4-byte status read.
					bytes = new byte[4];
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(bytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}


		/// <summary>
		/// Force two byte of process data to input process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="ByteOffset">Byte offset, return error if Byte offset does not reach.</param>
		/// <param name="Value">Value.</param>
		/// <returns>Error.</returns>
		public KsError ForceInputWord(int Index, int ByteOffset, ushort Value)
		{
			if (!SubsystemIsRunningInt(false).Value)
				return KsError.errSubsystemNotRunning;

			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				try
				{
					Byte[] bytes;
					Byte[] Inbytes = new byte[this.APISMemSize];

					bytes = BitConverter.GetBytes((int)KsFunctions.fctForceInputWord);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)ByteOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					// The ushort overload of GetBytes writes 2 bytes at offset 16. For example,
					// 0x1234 is stored as 34 12.
					bytes = BitConverter.GetBytes(Value);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					CmdMemory.Seek(4, SeekOrigin.Begin);
					// A fresh buffer is needed for the same reason: the ushort value bytes are
					// only 2 long.
					bytes = new byte[4];
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(bytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}


		/// <summary>
		/// Force four byte of process data to input process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="ByteOffset">Byte offset, return error if Byte offset does not reach.</param>
		/// <param name="Value">Value.</param>
		/// <returns>Error.</returns>
		public KsError ForceInputDWord(int Index, int ByteOffset, uint Value)
		{
			if (!SubsystemIsRunningInt(false).Value)
				return KsError.errSubsystemNotRunning;

			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				try
				{
					Byte[] bytes;
					Byte[] Inbytes = new byte[this.APISMemSize];

					bytes = BitConverter.GetBytes((int)KsFunctions.fctForceInputDWord);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)ByteOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					// The uint overload writes all 4 bytes at offset 16.
					bytes = BitConverter.GetBytes(Value);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					CmdMemory.Seek(4, SeekOrigin.Begin);
					// This reuses the 4-byte array from the value write as the buffer for the
					// status at offset 4.
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(bytes, 0);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}


		/// <summary>
		/// Read one process data from input process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="BitOffset">bit offset, return error if Byte offset and bit offset does not reach.</param>
		/// <returns>Value or Error.</returns>
		public KsReturn<bool> ReadInputBit(int Index, int BitOffset)
		{
			if (!SubsystemIsRunningInt(false).Value)
				return new KsReturn<bool>(KsError.errSubsystemNotRunning);

			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
					return new KsReturn<bool>(KsError.errLinkBusy);

				try
				{
					Byte[] bytes;
					Byte[] Inbytes = new byte[this.APISMemSize];

					bytes = BitConverter.GetBytes((int)KsFunctions.fctReadInputBit);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)BitOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<bool>(KsError.errTimeout);
					}

					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] Ret = new byte[4];
					CmdMemory.Read(Ret, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();

					// Only a returned value of exactly 1 counts as true. Any other value,
					// including a nonzero one, gives false.
					if (BitConverter.ToInt32(bytes, 0) == 1)
					{
						return new KsReturn<bool>((KsError)BitConverter.ToInt32(Ret, 0), true);
					}
					else
					{
						return new KsReturn<bool>((KsError)BitConverter.ToInt32(Ret, 0), false);
					}
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<bool>(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Read one process data from input process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="ByteOffset">Byte offset, return error if Byte offset does not reach.</param>
		/// <returns>Value or Error.</returns>
		public KsReturn<byte> ReadInputByte(int Index, int ByteOffset)
		{
			if (!SubsystemIsRunningInt(false).Value)
				return new KsReturn<byte>(KsError.errSubsystemNotRunning);

			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
					return new KsReturn<byte>(KsError.errLinkBusy);

				try
				{
					Byte[] bytes;
					Byte[] Inbytes = new byte[this.APISMemSize];

					bytes = BitConverter.GetBytes((int)KsFunctions.fctReadInputByte);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)ByteOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<byte>(KsError.errTimeout);
					}

					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] Ret = new byte[4];
					CmdMemory.Read(Ret, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();

					// Only the low byte of the 4-byte result is returned. For example, a result
					// field of AB 00 00 00 gives 0xAB.
					return new KsReturn<byte>((KsError)BitConverter.ToInt32(Ret, 0), bytes[0]);
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<byte>(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Read two process data from input process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="ByteOffset">Byte offset, return error if Byte offset does not reach.</param>
		/// <returns>Value or Error.</returns>
		public KsReturn<ushort> ReadInputWord(int Index, int ByteOffset)
		{
			if (!SubsystemIsRunningInt(false).Value)
				return new KsReturn<ushort>(KsError.errSubsystemNotRunning);

			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
					return new KsReturn<ushort>(KsError.errLinkBusy);

				try
				{
					Byte[] bytes;
					Byte[] Inbytes = new byte[this.APISMemSize];

					bytes = BitConverter.GetBytes((int)KsFunctions.fctReadInputWord);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)ByteOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<ushort>(KsError.errTimeout);
					}

					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] Ret = new byte[4];
					CmdMemory.Read(Ret, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();

					// The low 2 bytes of the result field are used. For example, 34 12 00 00 gives
					// 0x1234.
					return new KsReturn<ushort>((KsError)BitConverter.ToInt32(Ret, 0), BitConverter.ToUInt16(bytes, 0));
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<ushort>(KsError.errFailed);
				}
			}
		}


		/// <summary>
		/// Read Four process data from input process image.
		/// </summary>
		/// <param name="Index">index.
		/// master: start from 0, return error if the request index does not reach. 
		/// slave: start from 0, return error if Slave index not found.
		/// </param>
		/// <param name="ByteOffset">Byte offset, return error if Byte offset does not reach.</param>
		/// <returns>Value or Error.</returns>
		public KsReturn<uint> ReadInputDWord(int Index, int ByteOffset)
		{
			if (!SubsystemIsRunningInt(false).Value)
				return new KsReturn<uint>(KsError.errSubsystemNotRunning);

			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
					return new KsReturn<uint>(KsError.errLinkBusy);

				try
				{
					Byte[] bytes;
					Byte[] Inbytes = new byte[this.APISMemSize];

					bytes = BitConverter.GetBytes((int)KsFunctions.fctReadInputDWord);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(Inbytes, 0, this.APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)Index);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bytes = BitConverter.GetBytes((int)ByteOffset);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();

					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<uint>(KsError.errTimeout);
					}

					CmdMemory.Seek(16, SeekOrigin.Begin);
					CmdMemory.Read(bytes, 0, 4);
					CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] Ret = new byte[4];
					CmdMemory.Read(Ret, 0, 4);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();

					// All 4 bytes of the result field are read as unsigned, so FF FF FF FF gives
					// 4294967295 and not -1.
					return new KsReturn<uint>((KsError)BitConverter.ToInt32(Ret, 0), BitConverter.ToUInt32(bytes, 0));
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					return new KsReturn<uint>(KsError.errFailed);
				}
			}
		}

		#endregion
	}
}
