/*
 * Sends two linear motion commands and one circular one through a shared memory block, then waits
 * for the reply. Each method takes MemoryLock and then hAPIMutex, zeroes the APISMemSize bytes at
 * APIOffset, and writes a function code and its arguments at fixed byte offsets. It then resets
 * hAPIAckEvt, sets hAPICmdEvt and waits up to 10 seconds for the acknowledgement. Once it arrives,
 * the same block is read back for the updated QueueIndex and the status flags. After the mutex is
 * taken, every return releases it, and failures are reported through Error and ErrorID.
 */
using System;
using System.IO;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class PLCopen : IPLCopen
        {
			/// <summary>
			/// Arguments use the linear layout: code at 0, Index at 8, QueueIndex at 12,
			/// ContinuousUpdate at 16, Length at 20, and Distance from 24. Velocity, Acceleration,
			/// Deceleration and Jerk follow at 536 to 560, then the three enums at 568 to 576 and
			/// TransitionParameter at 580. Status comes back at 588 to 608.
			/// </summary>
			public void MoveLinearRelativeEx(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
			{
				// Done is cleared before any check, so an early return never reports done. Busy,
				// Active and CommandAborted keep the caller's values on those early returns.
				Done = false;
				// MemoryLock serializes callers in this process, and the mutex below guards the
				// block itself. Both are held for the whole write, signal and read cycle.
				lock (MemoryLock)
				{
					// With no link, the method fails with mcWrongEnvironment before touching the
					// mutex or shared memory.
					if (!CheckLinkStatus())
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcWrongEnvironment;
						return;
					}
					// If the mutex is not acquired within one second, the method reports
					// mcLinkBusy and writes nothing.
					if (!hAPIMutex.WaitOne(1000))
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						return;
					}
					try
					{
						byte[] intValue = new byte[4];
						byte[] doubleValue = new byte[8];
						// The whole region is zeroed first, so any field left unwritten reads as
						// zero rather than as a leftover from the previous command. This covers
						// bytes 4 to 7, Distance slots beyond the copied elements, and the tail of
						// the TransitionParameter slot.
						byte[] clearBuf = new byte[APISMemSize];
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clearBuf, 0, APISMemSize);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// The function code at offset 0 tells the reader of the block which
						// command and layout follow.
						intValue = BitConverter.GetBytes(((int)KSFunctions.eMC_MoveLinearRelative));
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						// QueueIndex is sent at offset 12 and read back from the same place after
						// the acknowledgement, so the reply can change it.
						intValue = BitConverter.GetBytes(QueueIndex);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
						// Booleans travel as 32-bit integers, 1 for true and 0 for false.
						intValue = BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(Length);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						// Copies stop at the smaller of Length and Distance.Length, while Length
						// itself is sent unchanged. For example, Length 3 with two distances
						// writes Length as 3, and the third slot stays zero from the clear. If
						// Length is 0 or less, Distance is never dereferenced, so it may be null.
						// A null Distance with a positive Length throws and ends in the catch
						// below.
						for (int i = 0; i < Length && i < Distance.Length; i++)
						{
							// Element i lands at byte 24 + 8i, so i = 2 goes to 40. The space up
							// to Velocity at 536 holds 64 doubles.
							KSMSharedMem.Seek(APIOffset + (6 + i * 2) * 4, SeekOrigin.Begin);
							doubleValue = BitConverter.GetBytes(Distance[i]);
							KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						}
						KSMSharedMem.Seek(APIOffset + 536, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Velocity);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 544, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Acceleration);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 552, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Deceleration);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 560, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Jerk);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 568, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)CoordSystem);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 572, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)BufferMode);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 576, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)TransitionMode);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 580, SeekOrigin.Begin);
						// Only element 0 of TransitionParameter is sent. When the array is null,
						// the slot keeps the zero bytes from the clear.
						if (TransitionParameter != null)
						{
							doubleValue = BitConverter.GetBytes(TransitionParameter[0]);
						}
						else
						{
							doubleValue = BitConverter.GetBytes(0);
						}
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						// The stream is rewound to APIOffset before the signal, so the position
						// starts at the block's origin after the exchange.
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// The ack event is reset before the command event is set, so an
						// acknowledgement left over from an earlier exchange cannot be mistaken
						// for this one.
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						// After 10 seconds without an ack, the call gives up with mcTimeout, skips
						// the status read-back and releases the mutex.
						if (!hAPIAckEvt.WaitOne(10000))
						{
							Error = true;
							ErrorID = (ushort)MC_Error.mcTimeout;
							hAPIMutex.ReleaseMutex();
							return;
						}
						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						QueueIndex = BitConverter.ToInt32(intValue, 0);
						// Each status flag is a 32-bit integer, and only the value 1 counts as
						// true. Any other value, including 2, reads as false.
						KSMSharedMem.Seek(APIOffset + 588, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Done = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 592, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Busy = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 596, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Active = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 600, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						CommandAborted = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 604, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Error = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 608, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						// ErrorID keeps only the low 16 bits of the integer at 608.
						ErrorID = (ushort)BitConverter.ToInt32(intValue, 0);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						hAPIMutex.ReleaseMutex();
						return;
					}
					catch
					{
						// Any exception inside the try, whether from stream I/O, a null Distance
						// or an empty TransitionParameter, is reported as mcLinkBusy. The mutex is
						// still released.
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						hAPIMutex.ReleaseMutex();
						return;
					}
				}
			}
			/// <summary>
			/// This method writes the same byte layout and handshake as MoveLinearRelativeEx. Only
			/// the function code at offset 0 differs, so a layout change must be made in both
			/// methods.
			/// </summary>
			public void MoveLinearAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
			{
				Done = false;
				lock (MemoryLock)
				{
					if (!CheckLinkStatus())
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcWrongEnvironment;
						return;
					}
					if (!hAPIMutex.WaitOne(1000))
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						return;
					}
					try
					{
						byte[] intValue = new byte[4];
						byte[] doubleValue = new byte[8];
						byte[] clearBuf = new byte[APISMemSize];
						// The region is cleared here for the same reason as above: unwritten
						// fields must read as zero.
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clearBuf, 0, APISMemSize);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// This function code is the only part of the request that separates this
						// command from the relative linear move.
						intValue = BitConverter.GetBytes(((int)KSFunctions.eMC_MoveLinearAdditive));
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(QueueIndex);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(Length);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						// Distance element i goes to byte 24 + 8i, and copying stops at the
						// smaller of Length and Distance.Length.
						for (int i = 0; i < Length && i < Distance.Length; i++)
						{
							KSMSharedMem.Seek(APIOffset + (6 + i * 2) * 4, SeekOrigin.Begin);
							doubleValue = BitConverter.GetBytes(Distance[i]);
							KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						}
						KSMSharedMem.Seek(APIOffset + 536, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Velocity);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 544, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Acceleration);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 552, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Deceleration);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 560, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Jerk);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 568, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)CoordSystem);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 572, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)BufferMode);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 576, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)TransitionMode);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 580, SeekOrigin.Begin);
						if (TransitionParameter != null)
						{
							doubleValue = BitConverter.GetBytes(TransitionParameter[0]);
						}
						else
						{
							doubleValue = BitConverter.GetBytes(0);
						}
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Resetting the ack before raising the command has the same purpose here:
						// a stale acknowledgement must not be accepted.
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						if (!hAPIAckEvt.WaitOne(10000))
						{
							Error = true;
							ErrorID = (ushort)MC_Error.mcTimeout;
							hAPIMutex.ReleaseMutex();
							return;
						}
						// QueueIndex and the flags at 588 to 608 are read only after a successful
						// acknowledgement, never on a timeout.
						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						QueueIndex = BitConverter.ToInt32(intValue, 0);
						KSMSharedMem.Seek(APIOffset + 588, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Done = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 592, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Busy = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 596, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Active = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 600, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						CommandAborted = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 604, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Error = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 608, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						ErrorID = (ushort)BitConverter.ToInt32(intValue, 0);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						hAPIMutex.ReleaseMutex();
						return;
					}
					catch
					{
						// A caught exception reports mcLinkBusy, even when the cause is a bad
						// argument rather than a busy link.
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						hAPIMutex.ReleaseMutex();
						return;
					}
				}
			}
			/// <summary>
			/// Circular moves use a longer layout than the linear ones. There is an extra CircMode
			/// field at 20, Length moves to 24, and the two point arrays follow. The status fields
			/// start at 1108 instead of 588. Only the first TransitionParameter element is written,
			/// at 1100.
			/// </summary>
			public void MoveCircularAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
			{
				Done = false;
				lock (MemoryLock)
				{
					// The link check, one-second mutex wait and error codes match the linear
					// methods.
					if (!CheckLinkStatus())
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcWrongEnvironment;
						return;
					}
					if (!hAPIMutex.WaitOne(1000))
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						return;
					}
					try
					{
						byte[] intValue = new byte[4];
						byte[] doubleValue = new byte[8];
						byte[] clearBuf = new byte[APISMemSize];
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Zeroing matters more in this larger layout. Two 64-slot arrays are
						// usually only partly filled, and the unused slots must read as zero.
						KSMSharedMem.Write(clearBuf, 0, APISMemSize);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(((int)KSFunctions.eMC_MoveCircularAbsolute));
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(QueueIndex);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
						// Inserting CircMode at 20 shifts every later field relative to the linear
						// layout. For this reason the two layouts cannot share offset constants.
						intValue = BitConverter.GetBytes((int)CircMode);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes(Length);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						// AuxPoint element i lands at byte (7 + 2i) * 4 = 28 + 8i, so i = 1 goes
						// to 36. The area up to EndPoint at 540 holds 64 doubles.
						for (int i = 0; i < Length && i < AuxPoint.Length; i++)
						{
							KSMSharedMem.Seek(APIOffset + (7 + i * 2) * 4, SeekOrigin.Begin);
							doubleValue = BitConverter.GetBytes(AuxPoint[i]);
							KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						}
						// EndPoint element i lands at (135 + 2i) * 4 = 540 + 8i, so i = 0 goes to
						// 540 and i = 63 to 1044. Each array is limited separately by Length and
						// its own size, and Length is still sent unchanged.
						for (int i = 0; i < Length && i < EndPoint.Length; i++)
						{
							KSMSharedMem.Seek(APIOffset + (135 + i * 2) * 4, SeekOrigin.Begin);
							doubleValue = BitConverter.GetBytes(EndPoint[i]);
							KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						}
						// PathChoice sits at 1052, right after the last EndPoint slot, ahead of
						// the four doubles from 1056 to 1080.
						KSMSharedMem.Seek(APIOffset + 1052, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)PathChoice);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 1056, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Velocity);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 1064, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Acceleration);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 1072, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Deceleration);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 1080, SeekOrigin.Begin);
						doubleValue = BitConverter.GetBytes(Jerk);
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset + 1088, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)CoordSystem);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 1092, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)BufferMode);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 1096, SeekOrigin.Begin);
						intValue = BitConverter.GetBytes((int)TransitionMode);
						KSMSharedMem.Write(intValue, 0, intValue.Length);
						KSMSharedMem.Seek(APIOffset + 1100, SeekOrigin.Begin);
						// As in the linear methods, only element 0 of TransitionParameter is sent,
						// and a null array leaves the slot zeroed.
						if (TransitionParameter != null)
						{
							doubleValue = BitConverter.GetBytes(TransitionParameter[0]);
						}
						else
						{
							doubleValue = BitConverter.GetBytes(0);
						}
						KSMSharedMem.Write(doubleValue, 0, doubleValue.Length);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						// The ten-second acknowledgement wait and the mcTimeout result match the
						// linear methods.
						if (!hAPIAckEvt.WaitOne(10000))
						{
							Error = true;
							ErrorID = (ushort)MC_Error.mcTimeout;
							hAPIMutex.ReleaseMutex();
							return;
						}
						// QueueIndex is read back from offset 12 in every layout.
						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						QueueIndex = BitConverter.ToInt32(intValue, 0);
						// The six status integers are read from 1108 to 1128, and only the value 1
						// counts as true.
						KSMSharedMem.Seek(APIOffset + 1108, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Done = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 1112, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Busy = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 1116, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Active = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 1120, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						CommandAborted = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 1124, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						Error = (BitConverter.ToInt32(intValue, 0) == 1);
						KSMSharedMem.Seek(APIOffset + 1128, SeekOrigin.Begin);
						KSMSharedMem.Read(intValue, 0, ((sizeof(int))));
						// As in the linear methods, only the low 16 bits of the error integer are
						// kept.
						ErrorID = (ushort)BitConverter.ToInt32(intValue, 0);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						hAPIMutex.ReleaseMutex();
						return;
					}
					catch
					{
						// Null AuxPoint or EndPoint arrays with a positive Length end up here and
						// are reported as mcLinkBusy, with the mutex released.
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						hAPIMutex.ReleaseMutex();
						return;
					}
				}
			}
        }
	}
}
