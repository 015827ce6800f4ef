using System;
using System.IO;

using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.Diagnostics;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class IOModule : IIOModule
        {
			#region IIOModule write API

			/// <summary>
			/// Sends a force command for one 32-bit input value through the shared-memory mailbox
			/// and returns the code the runtime writes back. Mailbox layout used here: +0 command
			/// code, +4 return code, +8 module Index, +12 ByteOffset, +16 Value, each 4 bytes
			/// little-endian as BitConverter produces on this platform.
			/// </summary>
			public ReturnCode ForceInputDWord (int Index, int ByteOffset, uint Value)
			{
				// MemoryLock serialises threads of this process; hAPIMutex then guards the mailbox
				// against every other holder of that mutex. Both are needed because the whole
				// block is one shared buffer with a single command slot.
				lock (MemoryLock)
				{
					// Gives up after 1 s without touching the mailbox, so LinkBusy means nothing
					// was sent.
					if (!hAPIMutex.WaitOne (1000)) return ReturnCode.LinkBusy;

					try
					{
						// Every early return inside the try releases the mutex by hand, because
						// there is no finally block; any new exit path must do the same.
						if (!CheckLinkStatus ())
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.WrongEnv;
						}

						byte [] id;

						// Zero the whole block first so a field left by an earlier command, such
						// as a value at +16, cannot be read as part of this one.
						id = new byte [APISMemSize];
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, APISMemSize);

						// The command code goes in last among the zeroed fields' neighbours only
						// by position; all fields must be in place before hAPICmdEvt is set,
						// because the runtime may act as soon as it sees the event.
						id = BitConverter.GetBytes (120);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 8, SeekOrigin.Begin);
						id = BitConverter.GetBytes (Index);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 12, SeekOrigin.Begin);
						id = BitConverter.GetBytes (ByteOffset);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 16, SeekOrigin.Begin);
						id = BitConverter.GetBytes (Value);
						KSMSharedMem.Write (id, 0, id.Length);

						// Rewinds to the block start so the stream is left at a known position for
						// the next caller.
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set ();

						// Up to 10 s for the acknowledgement; on timeout the runtime is treated as
						// no longer answering and the block's contents are not read.
						if (!hAPIAckEvt.WaitOne (10000))
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.Failed;
						}
						// Reuses the 4-byte id array from the last GetBytes call as the read
						// buffer for the return code at +4.
						KSMSharedMem.Seek (APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex ();

						// The returned code is whatever integer the runtime placed at +4, cast
						// straight to ReturnCode.
						return (ReturnCode)BitConverter.ToInt32 (id, 0);
					}
					catch
					{
						// Any exception from the stream or the events ends here; the mutex is
						// released so later calls are not locked out.
						hAPIMutex.ReleaseMutex ();
						return ReturnCode.Failed;
					}
				}
			}
			#endregion

			#region IIOModule read API
			/// <summary>
			///  Reads an input bit state.
			/// </summary>
			/// <param name="Index">The zero-based index for the IO module in the RTSS project.</param>
			/// <param name="BitOffset">The zero-based index of the input bit to read in the IO module.</param>
			/// <param name="Value">Receives the status of the Input signal.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : The RTSS engine is not started. Start it with Engine API.<br/>
			/// ReturnCode.Failed : Core is not communicating anymore with the API.</returns>
			public ReturnCode ReadInputBit (int Index, int BitOffset, ref bool Value)
			{
				lock (MemoryLock)
				{
					if (!hAPIMutex.WaitOne (1000)) return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus ())
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.WrongEnv;
						}

						byte [] id;

						id = new byte [APISMemSize];
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, APISMemSize);

						// Same mailbox protocol as ForceInputDWord with a different command code;
						// +16 is left zero on request and holds the result after the
						// acknowledgement.
						id = BitConverter.GetBytes (121);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 8, SeekOrigin.Begin);
						id = BitConverter.GetBytes (Index);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 12, SeekOrigin.Begin);
						id = BitConverter.GetBytes (BitOffset);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set ();

						if (!hAPIAckEvt.WaitOne (10000))
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.Failed;
						}
						// id still holds 4 bytes from GetBytes(BitOffset), so it can take the
						// 4-byte result. Only the exact value 1 maps to true; any other value,
						// including 0, gives false.
						KSMSharedMem.Seek (APIOffset + 16, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						Value = false;
						if (BitConverter.ToInt32 (id, 0) == 1) Value = true;

						// The return code is read after the value, so Value is set even when the
						// code reports an error.
						KSMSharedMem.Seek (APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex ();

						return (ReturnCode)BitConverter.ToInt32 (id, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex ();
						return ReturnCode.Failed;
					}
				}
			}
			/// <summary>
			///  Reads an input word.
			/// </summary>
			/// <param name="Index">The zero-based index for the IO module in the RTSS project.</param>
			/// <param name="WordOffset">The zero-based index of the word to read in the IO module.</param>
			/// <param name="Value">Receives the 16-bit value.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : The RTSS engine is not started. Start it with Engine API.<br/>
			/// ReturnCode.Failed : Core is not communicating anymore with the API.</returns>
			public ReturnCode ReadInputWord (int Index, int WordOffset, ref ushort Value)
			{
				lock (MemoryLock)
				{
					if (!hAPIMutex.WaitOne (1000)) return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus ())
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.WrongEnv;
						}

						byte [] id;

						id = new byte [APISMemSize];
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, APISMemSize);

						// Word offset variant; +12 carries WordOffset, and the runtime decides how
						// it maps to bytes.
						id = BitConverter.GetBytes (122);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 8, SeekOrigin.Begin);
						id = BitConverter.GetBytes (Index);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 12, SeekOrigin.Begin);
						id = BitConverter.GetBytes (WordOffset);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set ();

						if (!hAPIAckEvt.WaitOne (10000))
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.Failed;
						}
						KSMSharedMem.Seek (APIOffset + 16, SeekOrigin.Begin);
						// Only the low 2 bytes at +16 are read, since the result is 16 bits.
						id = new byte [2];
						KSMSharedMem.Read (id, 0, 2);
						Value = BitConverter.ToUInt16 (id, 0);

						// A fresh 4-byte buffer is needed here because id was shrunk to 2 bytes
						// for the word read.
						id = new byte [4];
						KSMSharedMem.Seek (APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex ();

						return (ReturnCode)BitConverter.ToInt32 (id, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex ();
						return ReturnCode.Failed;
					}
				}
			}
			/// <summary>
			/// Reads an input word.
			/// </summary>
			/// <param name="Index">The zero-based index for the IO module in the RTSS project.</param>
			/// <param name="ByteOffset">The zero-based index of the byte to read in the IO module.</param>
			/// <param name="Value">Receives the 16-bit value.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : The RTSS engine is not started. Start it with Engine API.<br/>
			/// ReturnCode.Failed : Core is not communicating anymore with the API.</returns>
			public ReturnCode ReadInputWordB (int Index, int ByteOffset, ref ushort Value)
			{
				lock (MemoryLock)
				{
					if (!hAPIMutex.WaitOne (1000)) return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus ())
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.WrongEnv;
						}

						byte [] id;

						id = new byte [APISMemSize];
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, APISMemSize);

						// Byte-offset variant of the word read; +12 carries ByteOffset instead of
						// a word index.
						id = BitConverter.GetBytes (123);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 8, SeekOrigin.Begin);
						id = BitConverter.GetBytes (Index);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 12, SeekOrigin.Begin);
						id = BitConverter.GetBytes (ByteOffset);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set ();

						if (!hAPIAckEvt.WaitOne (10000))
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.Failed;
						}
						KSMSharedMem.Seek (APIOffset + 16, SeekOrigin.Begin);
						id = new byte [2];
						KSMSharedMem.Read (id, 0, 2);
						Value = BitConverter.ToUInt16 (id, 0);

						id = new byte [4];
						KSMSharedMem.Seek (APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex ();

						return (ReturnCode)BitConverter.ToInt32 (id, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex ();
						return ReturnCode.Failed;
					}
				}
			}
			/// <summary>
			/// Reads an input dword.
			/// </summary>
			/// <param name="Index">The zero-based index for the IO module in the RTSS project.</param>
			/// <param name="DWordOffset">The zero-based index of the dword to read in the IO module.</param>
			/// <param name="Value">Receives the 32-bit value.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : The RTSS engine is not started. Start it with Engine API.<br/>
			/// ReturnCode.Failed : Core is not communicating anymore with the API.</returns>
			public ReturnCode ReadInputDWord (int Index, int DWordOffset, ref uint Value)
			{
				lock (MemoryLock)
				{
					if (!hAPIMutex.WaitOne (1000)) return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus ())
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.WrongEnv;
						}

						byte [] id;

						id = new byte [APISMemSize];
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, APISMemSize);

						// Dword offset variant; +12 carries DWordOffset.
						id = BitConverter.GetBytes (124);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 8, SeekOrigin.Begin);
						id = BitConverter.GetBytes (Index);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 12, SeekOrigin.Begin);
						id = BitConverter.GetBytes (DWordOffset);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set ();

						if (!hAPIAckEvt.WaitOne (10000))
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.Failed;
						}
						KSMSharedMem.Seek (APIOffset + 16, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						Value = BitConverter.ToUInt32 (id, 0);

						KSMSharedMem.Seek (APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex ();

						return (ReturnCode)BitConverter.ToInt32 (id, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex ();
						return ReturnCode.Failed;
					}
				}
			}
			/// <summary>
			/// Reads an input dword.
			/// </summary>
			/// <param name="Index">The zero-based index for the IO module in the RTSS project.</param>
			/// <param name="ByteOffset">The zero-based index of the byte to read in the IO module.</param>
			/// <param name="Value">Receives the 32-bit value.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : The RTSS engine is not started. Start it with Engine API.<br/>
			/// ReturnCode.Failed : Core is not communicating anymore with the API.</returns>
			public ReturnCode ReadInputDWordB (int Index, int ByteOffset, ref uint Value)
			{
				lock (MemoryLock)
				{
					if (!hAPIMutex.WaitOne (1000)) return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus ())
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.WrongEnv;
						}

						byte [] id;

						id = new byte [APISMemSize];
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, APISMemSize);

						// Byte-offset variant of the dword read; +12 carries ByteOffset.
						id = BitConverter.GetBytes (125);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 8, SeekOrigin.Begin);
						id = BitConverter.GetBytes (Index);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset + 12, SeekOrigin.Begin);
						id = BitConverter.GetBytes (ByteOffset);
						KSMSharedMem.Write (id, 0, id.Length);

						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set ();

						if (!hAPIAckEvt.WaitOne (10000))
						{
							hAPIMutex.ReleaseMutex ();
							return ReturnCode.Failed;
						}

						// id is 4 bytes from GetBytes(ByteOffset), matching the 4-byte result at
						// +16.
						KSMSharedMem.Seek (APIOffset + 16, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						Value = BitConverter.ToUInt32 (id, 0);

						KSMSharedMem.Seek (APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read (id, 0, 4);
						KSMSharedMem.Seek (APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex ();

						return (ReturnCode)BitConverter.ToInt32 (id, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex ();
						return ReturnCode.Failed;
					}
				}
			}
			#endregion

			#region IIOModule PLC API

			/// <summary>
			///  Writes One Memory Tag Byte bit to the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="BitOffset">The bit Offset of the tag in Plc Memory (0 =&lt; Bitoffset =&lt; 7).</param>
			/// <param name="Value">Value to write.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode WriteMemoryBit (int Offset, int BitOffset, bool Value)
			{
				lock (MemoryLock)
				{
					// PLC memory access goes straight to KsmPlcMemory without the mailbox; a null
					// stream means no PLC memory is available.
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					// hPlcMutex guards PLC memory, separate from the mailbox mutex, for up to 1 s.
					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// BitOffset may exceed 7 and spills into following bytes. Example: Offset 10,
					// BitOffset 11 gives byte 11 and bit 3.
					int BitByte = Offset + (int)Math.Floor ((double)BitOffset / 8);
					int Bit = ((BitOffset % 8) + 8) % 8;

					// Read-modify-write of one byte: the other 7 bits are kept as read, and the
					// mutex must stay held across both seeks so no other holder changes the byte
					// in between.
					KsmPlcMemory.Seek (BitByte, SeekOrigin.Begin);
					byte [] id = new byte [1];
					KsmPlcMemory.Read (id, 0, 1);
					// Clear mask is 255 minus the bit; for bit 3 that is 255 - 8 = 247, which
					// keeps every other bit.
					if (Value)
						id [0] = (byte)(id [0] | (1 << Bit));
					else
						id [0] = (byte)(id [0] & (255 - (1 << Bit)));
					KsmPlcMemory.Seek (BitByte, SeekOrigin.Begin);
					KsmPlcMemory.Write (id, 0, 1);

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			/// <summary>
			/// Writes One Memory Tag Byte (8 bits) to the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="Value">Value to write.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode WriteMemoryByte (int Offset, byte Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// Offset is an absolute byte position in PLC memory, counted from the stream
					// start.
					KsmPlcMemory.Seek (Offset, SeekOrigin.Begin);
					byte [] id = new byte [1];
					id [0] = Value;
					KsmPlcMemory.Write (id, 0, 1);

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			/// <summary>
			/// Writes One Memory Tag Word (16 bits) to the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="Value">Value to write.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode WriteMemoryWord (int Offset, ushort Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// Writes 2 bytes in little-endian order, low byte at Offset.
					KsmPlcMemory.Seek (Offset, SeekOrigin.Begin);
					byte [] id = BitConverter.GetBytes (Value);
					KsmPlcMemory.Write (id, 0, 2);

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			/// <summary>
			/// Writes One Memory Tag DWord (32 bits) to the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="Value">Value to write.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode WriteMemoryDWord (int Offset, uint Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// Writes 4 bytes in little-endian order, low byte at Offset.
					KsmPlcMemory.Seek (Offset, SeekOrigin.Begin);
					byte [] id = BitConverter.GetBytes (Value);
					KsmPlcMemory.Write (id, 0, 4);

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			/// <summary>
			/// Writes One Memory Tag LWord (64 bits) to the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="Value">Value to write.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode WriteMemoryLWord (int Offset, ulong Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// Writes 8 bytes in little-endian order, low byte at Offset.
					KsmPlcMemory.Seek (Offset, SeekOrigin.Begin);
					byte [] id = BitConverter.GetBytes (Value);
					KsmPlcMemory.Write (id, 0, 8);

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}

			/// <summary>
			/// Reads One Memory Tag Bit from the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="BitOffset">The bit Offset of the tag in Plc Memory (0 =&lt; Bitoffset =&lt; 7).</param>
			/// <param name="Value">Receives the value read.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode ReadMemoryBit (int Offset, int BitOffset, ref bool Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// Same byte and bit split as WriteMemoryBit, so both address the same bit for
					// the same arguments.
					int BitByte = Offset + (int)Math.Floor ((double)BitOffset / 8);
					int Bit = ((BitOffset % 8) + 8) % 8;

					KsmPlcMemory.Seek (BitByte, SeekOrigin.Begin);
					byte [] id = new byte [1];
					KsmPlcMemory.Read (id, 0, 1);
					// Shifts the target bit down to bit 0; for bit 3 and byte 0x08 the result is
					// 1, so Value is true.
					if (((id [0] >> Bit) & 0x01) == 1)
						Value = true;
					else
						Value = false;

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			/// <summary>
			/// Reads One Memory Tag Byte (8 bits) from the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="Value">Receives the value read.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode ReadMemoryByte (int Offset, ref byte Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					KsmPlcMemory.Seek (Offset, SeekOrigin.Begin);
					byte [] id = new byte [1];
					KsmPlcMemory.Read (id, 0, 1);
					Value = id [0];

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			/// <summary>
			/// Reads One Memory Tag Word (16 Bits) from the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="Value">Receives the value read.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode ReadMemoryWord (int Offset, ref ushort Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// Reads 2 bytes from Offset as a little-endian value, the layout
					// WriteMemoryWord produces.
					KsmPlcMemory.Seek (Offset, SeekOrigin.Begin);
					byte [] id = new byte [2];
					KsmPlcMemory.Read (id, 0, 2);
					Value = BitConverter.ToUInt16 (id, 0);

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			/// <summary>
			/// Reads One Memory Tag DWord (32 Bits) from the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="Value">Receives the value read.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode ReadMemoryDWord (int Offset, ref uint Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// Reads 4 bytes from Offset as a little-endian value, the layout
					// WriteMemoryDWord produces.
					KsmPlcMemory.Seek (Offset, SeekOrigin.Begin);
					byte [] id = new byte [4];
					KsmPlcMemory.Read (id, 0, 4);
					Value = BitConverter.ToUInt32 (id, 0);

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			/// <summary>
			/// Reads One Memory Tag LWord (64 Bits) from the KINGSTAR's PLC.
			/// </summary>
			/// <param name="Offset">The byte Offset of the tag in Plc Memory.</param>
			/// <param name="Value">Receives the value read.</param>
			/// <returns>ReturnCode.NoError<br/>
			/// ReturnCode.LinkBusy : Synchronization error.<br/>
			/// ReturnCode.WrongEnv : API is not running or No PLC memory allocated.</returns>
			public ReturnCode ReadMemoryLWord (int Offset, ref ulong Value)
			{
				lock (MemoryLock)
				{
					if (KsmPlcMemory == null) return ReturnCode.WrongEnv;

					if (!hPlcMutex.WaitOne (1000))
						return ReturnCode.LinkBusy;

					// Reads 8 bytes from Offset as a little-endian value, the layout
					// WriteMemoryLWord produces.
					KsmPlcMemory.Seek (Offset, SeekOrigin.Begin);
					byte [] id = new byte [8];
					KsmPlcMemory.Read (id, 0, 8);
					Value = BitConverter.ToUInt64 (id, 0);

					hPlcMutex.ReleaseMutex ();
					return ReturnCode.NoError;
				}
			}
			#endregion
		}
	}
}
