/*
 * Passes servo PID settings to another party through a shared memory stream,
 * Subsystem.KSMSharedMem, and reads the velocity settings back. Each call takes the in-process
 * MemoryLock and then hAPIMutex, checks the link, and zeroes the block at APIOffset. It then
 * writes a 4-byte command code at offset 0, the axis Index at offset 8 and, for the Config calls,
 * the settings at fixed offsets from 12 to 124. It signals hAPICmdEvt and waits on hAPIAckEvt for
 * the reply, whose 4-byte status at offset 4 becomes the ReturnCode. The Config and Get methods
 * share one field layout, so an offset changed in one must be changed in the others.
 */
using System;
using System.Security.Principal;
using RennoLix.RTX64.RTAPI.Threading;
using System.IO;

namespace RennoLix.KINGSTAR.API
{
	public partial class Subsystem : IApiSubsystem
	{
		public partial class ServoAmplifier : IServoAmplifier
		{
			/// <summary>
			/// Writes the velocity loop settings for one axis and returns the status that the other
			/// side writes back. A LinkBusy, WrongEnv or Failed result comes from this code itself,
			/// not from the other side.
			/// </summary>
			public ReturnCode ConfigVelocityPid(
				int Index,
				PidSettings Settings)
			{
				// MemoryLock serialises threads in this process, and the same thread that takes
				// hAPIMutex later calls ReleaseMutex. ReleaseMutex has to run on the thread that
				// owns the mutex.
				lock (Subsystem.MemoryLock)
				{
					// Waits at most 1000 ms for the shared block. On timeout the mutex was never
					// acquired, so this path returns without releasing it.
					if (!Subsystem.hAPIMutex.WaitOne(1000))
					{
						return ReturnCode.LinkBusy;
					}

					try
					{
						// Every early return after the mutex is acquired releases it first. A
						// return that skips the release would leave later callers with LinkBusy.
						if (!Subsystem.CheckLinkStatus())
						{
							Subsystem.hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// The 4-byte array is replaced at once by GetBytes, so its only effect is
						// to declare the buffer type.
						byte[] Command = new byte[4];
						// Command code 72 goes in offset 0. The read request in this file uses 248
						// and the torque request uses 73, and the reply is read from the block by
						// the same layout.
						Command = BitConverter.GetBytes(72);
						byte[] ClearMem = new byte[Subsystem.APISMemSize];

						// Zeroing APISMemSize bytes first means any offset this request does not
						// write reads as zero, not as a value left by an earlier command.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Write(ClearMem, 0, Subsystem.APISMemSize);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						// Offsets 4 to 7 stay zero here, because the other side writes its status
						// word there.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Index);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						// From offset 12 each value takes an 8-byte slot: 12, 20, 28 and so on up
						// to 92. GetVelocityPid reads these slots back as doubles.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.FbDelay);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 20, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kp);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 28, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Ki);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 36, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.KILimitPercent);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 44, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kd);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 52, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kv);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 60, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kaa);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 68, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kad);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 76, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kj);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 84, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.RgDelay);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 92, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.RgFactor);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						// The two flags are 4-byte integers, 1 for true and 0 for false, at
						// offsets 100 and 104. This moves the next 8-byte slot to 108, not 100 + 8
						// = 108 by accident: 100 + 4 + 4 = 108.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 100, SeekOrigin.Begin);
						Command = BitConverter.GetBytes((Settings.KiRgOnly) ? 1 : 0);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 104, SeekOrigin.Begin);
						Command = BitConverter.GetBytes((Settings.KdUseIntPos) ? 1 : 0);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 108, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.MinError);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 116, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.MaxError);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						// The last slot runs from offset 124 to 131, so the request uses 132 bytes
						// past APIOffset.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 124, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.MaxOutput);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						// Puts the stream position back at the start of the block before handing
						// control to the other side.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

						// Clearing the ack event before setting the command event keeps a stale
						// ack from an earlier call from being taken as this call's reply.
						Subsystem.hAPIAckEvt.Reset();
						Subsystem.hAPICmdEvt.Set();

						// Waits up to 10000 ms for the reply. On timeout the result is Failed, and
						// the request stays in shared memory.
						if (!Subsystem.hAPIAckEvt.WaitOne(10000))
						{
							Subsystem.hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// Reads the 4-byte status from offset 4 into the buffer that still holds
						// the last 8-byte value. ToInt32 uses only its first 4 bytes, which this
						// read has just overwritten.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 4);
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

						Subsystem.hAPIMutex.ReleaseMutex();
						// The int is cast straight to ReturnCode, so a status with no named member
						// passes through as a bare number.
						return (ReturnCode)BitConverter.ToInt32(Command, 0);
					}
					catch
					{
						// Any exception from the stream calls maps to Failed, and the mutex is
						// still released.
						Subsystem.hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}

			/// <summary>
			/// Asks the other side for the velocity settings of one axis and copies the reply into
			/// Settings field by field. On LinkBusy, WrongEnv or timeout Settings is left
			/// untouched, while an exception part way through the reads can leave it partly
			/// updated.
			/// </summary>
			public ReturnCode GetVelocityPid(
				int Index,
				ref PidSettings Settings)
			{
				lock (Subsystem.MemoryLock)
				{
					if (!Subsystem.hAPIMutex.WaitOne(1000))
					{
						return ReturnCode.LinkBusy;
					}

					try
					{
						if (!Subsystem.CheckLinkStatus())
						{
							Subsystem.hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						byte[] Command = new byte[4];
						// Command code 248 marks a read. Only the code and the Index are written,
						// and the rest of the zeroed block is left for the reply.
						Command = BitConverter.GetBytes(248);
						byte[] ClearMem = new byte[Subsystem.APISMemSize];

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Write(ClearMem, 0, Subsystem.APISMemSize);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Index);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						// The stream is rewound before signalling, as in the write path, so the
						// offsets below are sought from the same base.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

						Subsystem.hAPIAckEvt.Reset();
						Subsystem.hAPICmdEvt.Set();

						if (!Subsystem.hAPIAckEvt.WaitOne(10000))
						{
							Subsystem.hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);

						// A new 8-byte buffer is needed because Command now holds the 4 bytes of
						// Index, too short for the double reads that follow.
						Command = new byte[8];
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						// Each double is read from the same offset ConfigVelocityPid writes it to.
						// For example, Kp is at APIOffset + 20 in both methods.
						Settings.FbDelay = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 20, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.Kp = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 28, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.Ki = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 36, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.KILimitPercent = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 44, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.Kd = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 52, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.Kv = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 60, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.Kaa = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 68, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.Kad = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 76, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.Kj = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 84, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.RgDelay = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 92, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.RgFactor = BitConverter.ToDouble(Command, 0);

						// The flag reads fill only the first 4 bytes of the 8-byte buffer, and
						// ToUInt32 looks at just those bytes.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 100, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 4);
						// Any nonzero value, not only 1, becomes true.
						if (BitConverter.ToUInt32(Command, 0) == 0)
						{
							Settings.KiRgOnly = false;
						}
						else
						{
							Settings.KiRgOnly = true;
						}

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 104, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 4);
						if (BitConverter.ToUInt32(Command, 0) == 0)
						{
							Settings.KdUseIntPos = false;
						}
						else
						{
							Settings.KdUseIntPos = true;
						}

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 108, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.MinError = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 116, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.MaxError = BitConverter.ToDouble(Command, 0);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 124, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 8);
						Settings.MaxOutput = BitConverter.ToDouble(Command, 0);

						// The status word at offset 4 is read last, after the data fields, and is
						// returned the same way as in the Config methods.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 4);
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

						Subsystem.hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(Command, 0);
					}
					catch
					{
						Subsystem.hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}

			/// <summary>
			/// Writes the torque loop settings using the same field offsets as ConfigVelocityPid.
			/// Only the command code, 73, differs, so changes to the layout must be made in both
			/// methods.
			/// </summary>
			public ReturnCode ConfigTorquePid(
				int Index,
				PidSettings Settings)
			{
				lock (Subsystem.MemoryLock)
				{
					if (!Subsystem.hAPIMutex.WaitOne(1000))
					{
						return ReturnCode.LinkBusy;
					}

					try
					{
						if (!Subsystem.CheckLinkStatus())
						{
							Subsystem.hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						byte[] Command = new byte[4];
						Command = BitConverter.GetBytes(73);
						byte[] ClearMem = new byte[Subsystem.APISMemSize];

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Write(ClearMem, 0, Subsystem.APISMemSize);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Index);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.FbDelay);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 20, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kp);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 28, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Ki);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 36, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.KILimitPercent);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 44, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kd);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 52, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kv);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 60, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kaa);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 68, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kad);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 76, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.Kj);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 84, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.RgDelay);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 92, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.RgFactor);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 100, SeekOrigin.Begin);
						Command = BitConverter.GetBytes((Settings.KiRgOnly) ? 1 : 0);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 104, SeekOrigin.Begin);
						Command = BitConverter.GetBytes((Settings.KdUseIntPos) ? 1 : 0);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 108, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.MinError);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 116, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.MaxError);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 124, SeekOrigin.Begin);
						Command = BitConverter.GetBytes(Settings.MaxOutput);
						Subsystem.KSMSharedMem.Write(Command, 0, Command.Length);

						// Rewinds to the block start before the command and ack events are used.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

						Subsystem.hAPIAckEvt.Reset();
						Subsystem.hAPICmdEvt.Set();

						// As in the velocity path, a missing ack within 10000 ms gives Failed
						// after the mutex is released.
						if (!Subsystem.hAPIAckEvt.WaitOne(10000))
						{
							Subsystem.hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// Reads the status word from offset 4. As above, only the first 4 bytes of
						// the 8-byte buffer are replaced and used.
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
						Subsystem.KSMSharedMem.Read(Command, 0, 4);
						Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

						Subsystem.hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(Command, 0);
					}
					catch
					{
						Subsystem.hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}
		}
	}
}
