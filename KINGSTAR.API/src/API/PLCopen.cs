using System;
using System.IO;
using System.Runtime.InteropServices;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
	public partial class Subsystem
	{
		public partial class PLCopen : IPLCopen
		{
			/// <summary>
			/// Move the axis until the desired displacement is achieved based on the setpoint conditions
			/// <para>Flags</para>
			/// <para>QueueIndex	:	[In/Out] Index of the queue to be used for this request</para>
			/// <para>ContinuousUpdate	:	[In] Allows positions to be modified in realtime as the move is ongoing without requiring the action to be re-issued</para>
			/// <para>Done	:	[Out] Set to true if a command has been completed and new command can then be accepted</para>
			/// <para>Busy	:	[Out] Set to true if axis movement is ongoing, set to false if move is finished</para>
			/// <para>Active	:	[Out] Set to true if command is being used on axis movement</para>
			/// <para>CommandAborted	:	[Out] Set to true if interrupted by a higher priority command</para>
			/// <para>Error	:	[Out] Set to true if command fails</para>
			/// <para>ErrorID	:	[Out] Command Error Code if command fails</para>
			/// </summary>
			public void MoveAdditive(Int32 Index, ref Int32 QueueIndex, Boolean ContinuousUpdate, Double Distance, Double Velocity, 
						Double Acceleration, Double Deceleration, Double Jerk, MC_BufferMode BufferMode, ref Boolean Done,
						ref Boolean Busy, ref Boolean Active, ref Boolean CommandAborted, ref Boolean Error, ref UInt16 ErrorID)
			{
				// Only Done is reset here. Busy, Active, CommandAborted, Error and ErrorID keep
				// the caller's values until the reply is read, so an early return leaves them as
				// they were except for Error and ErrorID.
				Done = false;	///Performs reset of flags at beginning of command

				// MemoryLock serialises threads in this process. hAPIMutex below serialises every
				// client of the shared command area, so both are held while the area is written,
				// the controller is signalled and the reply is read.
				lock (MemoryLock)
				{
					if (!CheckLinkStatus())	///Link to the realtime subsystem is down
					{
						Error = true;
						ErrorID = 3;
						return;
					}
					// If the shared mutex is not acquired within 1000 ms, the call fails with
					// ErrorID 4 and nothing is written. There is no release on this path because
					// the mutex was never taken.
					if (!((RTWaitHandle)hAPIMutex).WaitOne(1000))
					{
						Error = true;
						ErrorID = 4;
						return;
					}
					try
					{
						byte[] byCommand = BitConverter.GetBytes(148);
						byte[] byInt = new byte[4];
						byte[] byDouble = new byte[8];
						byte[] byClear = new byte[APISMemSize];
						Stream sharedMem = KSMSharedMem;
						long baseOffset = APIOffset;

						///Clear the command area, then write the command code and its arguments
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);
						// The whole command area is zeroed first so that bytes left from a longer
						// earlier command cannot be read as arguments of this one. Every unused
						// gap, such as bytes 4 to 7, reads as zero.
						sharedMem.Write(byClear, 0, APISMemSize);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);
						sharedMem.Write(byCommand, 0, byCommand.Length);

						// Layout of this command: command code at +0, Index at +8, QueueIndex at
						// +12, ContinuousUpdate at +16, then five 8-byte doubles at +20 through
						// +52, and BufferMode at +60. For example, Jerk occupies bytes 52 to 59,
						// so BufferMode starts at 52 + 8 = 60.
						sharedMem.Seek(baseOffset + 8, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(Index);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 12, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(QueueIndex);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 16, SeekOrigin.Begin);
						// Booleans travel as 4-byte integers, 1 or 0. The reply flags are likewise
						// true only when they equal exactly 1.
						byInt = BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 20, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Distance);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 28, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Velocity);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 36, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Acceleration);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 44, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Deceleration);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 52, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Jerk);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 60, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes((int)BufferMode);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);

						// The command event must be set only after every argument is written,
						// because the controller may read the area as soon as it is signalled.
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						// After 10 seconds without an acknowledgement the call returns ErrorID 10.
						// The mutex is released here because this return bypasses the release at
						// the end of the try block.
						if (!((RTWaitHandle)hAPIAckEvt).WaitOne(10000))	///No acknowledgement from the realtime subsystem
						{
							Error = true;
							ErrorID = 10;
							hAPIMutex.ReleaseMutex();
							return;
						}

						// The controller writes its reply into the same area. QueueIndex is read
						// back from +12, the same slot it was sent in, so the caller receives the
						// queue the controller actually assigned.
						sharedMem.Seek(baseOffset + 12, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						QueueIndex = BitConverter.ToInt32(byInt, 0);
						// Reply flags begin at +64, right after the last argument, and run in
						// 4-byte steps. For this command Done is at +64 and ErrorID is at +84.
						sharedMem.Seek(baseOffset + 64, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Done = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 68, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Busy = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 72, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Active = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 76, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						CommandAborted = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 80, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Error = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 84, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						// The code is read as a 32-bit value and truncated to 16 bits, so only the
						// low two bytes reach the caller.
						ErrorID = (UInt16)BitConverter.ToInt32(byInt, 0);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);

						// The mutex is released only after the reply has been read, so another
						// client cannot overwrite the area before the results are copied out.
						hAPIMutex.ReleaseMutex();
					}
					catch
					{
						// Any exception raised while the mutex is held is reported as ErrorID 4,
						// and the mutex is released so that other clients are not blocked.
						Error = true;
						ErrorID = 4;
						hAPIMutex.ReleaseMutex();
					}
				}
			} //Move Additive

			/// <summary>
			/// Move the motor at the given velocity until a halt command is sent.
			/// <para>Flags</para>
			/// <para>QueueIndex	:	[In/Out] Index of the queue to be used for this request</para>
			/// <para>ContinuousUpdate	:	[In] Allows positions to be modified in realtime as the move is ongoing without requiring the action to be re-issued</para>
			/// <para>InVelocity	:	[Out] Set to true if the axis is in velocity mode after the last motion command</para>
			/// <para>Busy	:	[Out] Set to true if axis movement is ongoing, set to false if move is finished</para>
			/// <para>Active	:	[Out] Set to true if command is being used on axis movement</para>
			/// <para>CommandAborted	:	[Out] Set to true if interrupted by a higher priority command</para>
			/// <para>Error	:	[Out] Set to true if command fails</para>
			/// <para>ErrorID	:	[Out] Command Error Code if command fails</para>
			/// </summary>
			public void MoveVelocity(Int32 Index, ref Int32 QueueIndex, Boolean ContinuousUpdate, Double Velocity, Double Acceleration, 
						Double Deceleration, Double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref Boolean InVelocity, ref Boolean Busy, 
						ref Boolean Active, ref Boolean CommandAborted, ref Boolean Error, ref UInt16 ErrorID)
			{
				// This method resets InVelocity rather than Done, because it has no Done output.
				InVelocity = false;	///Performs reset of the flags at the beginning of each new command

				lock (MemoryLock)
				{
					if (!CheckLinkStatus())	///Link to the realtime subsystem is down
					{
						Error = true;
						ErrorID = 3;
						return;
					}
					if (!((RTWaitHandle)hAPIMutex).WaitOne(1000))
					{
						Error = true;
						ErrorID = 4;
						return;
					}
					try
					{
						// The argument layout differs from MoveAdditive because there is no
						// Distance. The doubles sit at +20 through +44, Direction at +52 and
						// BufferMode at +56, so each offset here is shifted 8 bytes earlier.
						byte[] byCommand = BitConverter.GetBytes(151);
						byte[] byInt = new byte[4];
						byte[] byDouble = new byte[8];
						byte[] byClear = new byte[APISMemSize];
						Stream sharedMem = KSMSharedMem;
						long baseOffset = APIOffset;

						///Clear the command area, then write the command code and its arguments
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);
						sharedMem.Write(byClear, 0, APISMemSize);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);
						sharedMem.Write(byCommand, 0, byCommand.Length);

						sharedMem.Seek(baseOffset + 8, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(Index);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 12, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(QueueIndex);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 16, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 20, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Velocity);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 28, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Acceleration);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 36, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Deceleration);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 44, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Jerk);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 52, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes((int)Direction);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 56, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes((int)BufferMode);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);

						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						if (!((RTWaitHandle)hAPIAckEvt).WaitOne(10000))	///No acknowledgement from the realtime subsystem
						{
							Error = true;
							ErrorID = 10;
							hAPIMutex.ReleaseMutex();
							return;
						}

						sharedMem.Seek(baseOffset + 12, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						QueueIndex = BitConverter.ToInt32(byInt, 0);
						// Reply flags start at +60 for this command: InVelocity, Busy, Active,
						// CommandAborted, Error, then ErrorID at +80.
						sharedMem.Seek(baseOffset + 60, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						InVelocity = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 64, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Busy = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 68, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Active = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 72, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						CommandAborted = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 76, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Error = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 80, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						ErrorID = (UInt16)BitConverter.ToInt32(byInt, 0);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
					}
					catch
					{
						Error = true;
						ErrorID = 4;
						hAPIMutex.ReleaseMutex();
					}
				}
			} //Move Velocity

			/// <summary>
			/// Jog the axis until halt or signal command is sent. Uses ramp-up, ramp-down, and setpoint parameters to move the axis.
			/// <para>Flags</para>
			/// <para>QueueIndex	:	[In/Out] Index of the queue to be used for this request</para>
			/// <para>JogForward	:	[In] Jog in the positive direction</para>
			/// <para>JogBackward	:	[In] Jog in the negative direction</para>
			/// <para>InVelocity	:	[Out] Set to true if the axis is in velocity mode after the last motion command</para>
			/// <para>Done	:	[Out] Set to true if a command has been completed and new command can then be accepted</para>
			/// <para>Busy	:	[Out] Set to true if axis movement is ongoing, set to false if move is finished</para>
			/// <para>CommandAborted	:	[Out] Set to true if interrupted by a higher priority command</para>
			/// <para>Error	:	[Out] Set to true if command fails</para>
			/// <para>ErrorID	:	[Out] Command Error Code if command fails</para>
			/// </summary>
			public void Jog(Int32 Index, ref Int32 QueueIndex, Boolean JogForward, Boolean JogBackward, Double Velocity, 
						Double Acceleration, Double Deceleration, Double Jerk,  ref Boolean InVelocity, ref Boolean Done, 
						ref Boolean Busy, ref Boolean CommandAborted, ref Boolean Error, ref UInt16 ErrorID)
			{
				Done = false;	///Performs reset of flags at beginning of command

				lock (MemoryLock)
				{
					if (!CheckLinkStatus())	///Link to the realtime subsystem is down
					{
						Error = true;
						ErrorID = 3;
						return;
					}
					if (!((RTWaitHandle)hAPIMutex).WaitOne(1000))
					{
						Error = true;
						ErrorID = 4;
						return;
					}
					try
					{
						// Jog sends two direction booleans, at +16 and +20, so its doubles begin
						// at +24, and it sends no BufferMode.
						byte[] byCommand = BitConverter.GetBytes(195);
						byte[] byInt = new byte[4];
						byte[] byDouble = new byte[8];
						byte[] byClear = new byte[APISMemSize];
						Stream sharedMem = KSMSharedMem;
						long baseOffset = APIOffset;

						///Clear the command area, then write the command code and its arguments
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);
						sharedMem.Write(byClear, 0, APISMemSize);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);
						sharedMem.Write(byCommand, 0, byCommand.Length);

						sharedMem.Seek(baseOffset + 8, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(Index);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 12, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(QueueIndex);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 16, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(JogForward ? 1 : 0);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 20, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(JogBackward ? 1 : 0);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 24, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Velocity);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 32, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Acceleration);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 40, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Deceleration);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 48, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Jerk);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);

						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						if (!((RTWaitHandle)hAPIAckEvt).WaitOne(10000))	///No acknowledgement from the realtime subsystem
						{
							Error = true;
							ErrorID = 10;
							hAPIMutex.ReleaseMutex();
							return;
						}

						sharedMem.Seek(baseOffset + 12, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						QueueIndex = BitConverter.ToInt32(byInt, 0);
						// The reply begins at +56, immediately after Jerk at +48 to +55. Its order
						// is InVelocity, Done, Busy, CommandAborted, Error, ErrorID. There is no
						// Active flag in this reply.
						sharedMem.Seek(baseOffset + 56, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						InVelocity = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 60, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Done = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 64, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Busy = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 68, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						CommandAborted = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 72, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Error = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 76, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						ErrorID = (UInt16)BitConverter.ToInt32(byInt, 0);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
					}
					catch
					{
						Error = true;
						ErrorID = 4;
						hAPIMutex.ReleaseMutex();
					}
				}
			} //Jog

			/// <summary>
			/// Move the actual position by a given distance. Uses ramp-up, ramp-down, and setpoint parameters to find the needed displacement.
			/// <para>Flags</para>
			/// <para>QueueIndex	:	[In/Out] Index of the queue to be used for this request</para>
			/// <para>InchForward	:	[In] Inch in the positive direction</para>
			/// <para>InchBackward	:	[In] Inch in the negative direction</para>
			/// <para>InVelocity	:	[Out] Set to true if the axis is in velocity mode after the last motion command</para>
			/// <para>Done	:	[Out] Set to true if a command has been completed and new command can then be accepted.</para>
			/// <para>Busy	:	[Out] Set to true if axis movement is ongoing, set to false if move is finished</para>
			/// <para>CommandAborted	:	[Out] Set to true if interrupted by a higher priority command</para>
			/// <para>Error	:	[Out] Set to true if command fails</para>
			/// <para>ErrorID	:	[Out] Command Error Code if command fails</para>
			/// </summary>
			public void Inch(Int32 Index, ref Int32 QueueIndex, Boolean InchForward, Boolean InchBackward, Double Distance, 
						Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, ref Boolean InVelocity, 
						ref Boolean Done, ref Boolean Busy, ref Boolean CommandAborted, ref Boolean Error, ref UInt16 ErrorID)
			{
				Done = false;	///Performs reset of flags at beginning of command

				lock (MemoryLock)
				{
					if (!CheckLinkStatus())	///Link to the realtime subsystem is down
					{
						Error = true;
						ErrorID = 3;
						return;
					}
					if (!((RTWaitHandle)hAPIMutex).WaitOne(1000))
					{
						Error = true;
						ErrorID = 4;
						return;
					}
					try
					{
						// Inch uses the same header as Jog, but adds Distance at +24, which moves
						// the remaining doubles 8 bytes later, so Jerk is at +56.
						byte[] byCommand = BitConverter.GetBytes(196);
						byte[] byInt = new byte[4];
						byte[] byDouble = new byte[8];
						byte[] byClear = new byte[APISMemSize];
						Stream sharedMem = KSMSharedMem;
						long baseOffset = APIOffset;

						///Clear the command area, then write the command code and its arguments
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);
						sharedMem.Write(byClear, 0, APISMemSize);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);
						sharedMem.Write(byCommand, 0, byCommand.Length);

						sharedMem.Seek(baseOffset + 8, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(Index);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 12, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(QueueIndex);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 16, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(InchForward ? 1 : 0);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 20, SeekOrigin.Begin);
						byInt = BitConverter.GetBytes(InchBackward ? 1 : 0);
						sharedMem.Write(byInt, 0, byInt.Length);
						sharedMem.Seek(baseOffset + 24, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Distance);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 32, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Velocity);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 40, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Acceleration);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 48, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Deceleration);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset + 56, SeekOrigin.Begin);
						byDouble = BitConverter.GetBytes(Jerk);
						sharedMem.Write(byDouble, 0, byDouble.Length);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);

						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						if (!((RTWaitHandle)hAPIAckEvt).WaitOne(10000))	///No acknowledgement from the realtime subsystem
						{
							Error = true;
							ErrorID = 10;
							hAPIMutex.ReleaseMutex();
							return;
						}

						sharedMem.Seek(baseOffset + 12, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						QueueIndex = BitConverter.ToInt32(byInt, 0);
						// The reply begins at +64, after Jerk ends at byte 63. Its order is the
						// same as Jog's, with ErrorID at +84.
						sharedMem.Seek(baseOffset + 64, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						InVelocity = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 68, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Done = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 72, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Busy = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 76, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						CommandAborted = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 80, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						Error = BitConverter.ToInt32(byInt, 0) == 1;
						sharedMem.Seek(baseOffset + 84, SeekOrigin.Begin);
						sharedMem.Read(byInt, 0, 4);
						ErrorID = (UInt16)BitConverter.ToInt32(byInt, 0);
						sharedMem.Seek(baseOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
					}
					catch
					{
						Error = true;
						ErrorID = 4;
						hAPIMutex.ReleaseMutex();
					}
				}
			} //Inch
		} //PLCopen class
	} //Subsystem partial class
} //Namespace
