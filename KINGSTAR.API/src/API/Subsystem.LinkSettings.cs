/*
 * Sends link settings to a back end through a shared memory block, then returns the back end's
 * answer. Every method here runs the same exchange under MemoryLock and hAPIMutex: it checks
 * CheckLinkStatus, zeroes APISMemSize bytes at APIOffset, writes a 32-bit function code at
 * APIOffset and 32-bit arguments from APIOffset + 8, resets hAPIAckEvt and sets hAPICmdEvt. It
 * then waits up to ten seconds for the acknowledgement and reads a 32-bit result at APIOffset + 4
 * as a ReturnCode. KSMSharedMem's position, the offsets and the events are state shared by all the
 * methods, so only one exchange may be in flight at a time.
 */
using System;
using System.IO;
using System.Text;

using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
	public partial class Subsystem:IApiSubsystem
	{
		public partial class EtherCATLink:IEtherCATLink
		{
			/// <summary>
			/// Sends eKSSetNIC with two 32-bit arguments, Driver at APIOffset + 8 and Inst at
			/// APIOffset + 12; it is the only method here that fills the second slot. It returns
			/// LinkBusy if the mutex is not obtained within one second, WrongEnv if the link check
			/// fails, Failed on an ack timeout or an exception, and otherwise the back end's own
			/// code.
			/// </summary>
			private ReturnCode SetNIC(int Driver, int Inst)
			{
				// MemoryLock queues threads of this process before the one-second mutex wait,
				// because interleaved Seek and Write calls on the shared stream position would mix
				// two commands in one block.
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					// There is no finally block, so each exit after a successful WaitOne releases
					// hAPIMutex by hand; any return added inside this try must do the same, or the
					// mutex stays held after the method returns.
					try
					{
						// A failed link check returns WrongEnv before anything is written to
						// shared memory.
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSSetNIC));
						// Zeroing the whole block first makes any argument slot this command does
						// not write read as 0 rather than as a leftover. For example, after SetNIC
						// has put Inst at APIOffset + 12, a later one-argument command still sees
						// 0 there. The zeroing also clears the result slot at APIOffset + 4.
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						// The function code fills bytes APIOffset to APIOffset + 3; the next four
						// bytes stay zero for the back end's result.
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						// Arguments start at APIOffset + 8, past the function code and the result
						// slot.
						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						k = BitConverter.GetBytes(Driver);
						KSMSharedMem.Write(k, 0, k.Length);

						// BitConverter.GetBytes(int) yields exactly 4 bytes, so Inst goes in the
						// next slot at APIOffset + 12.
						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);

						k = BitConverter.GetBytes(Inst);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						// The ack is reset before the command event is raised, so an ack still
						// signalled from an earlier exchange cannot pass for this answer. With the
						// two calls swapped, the back end could acknowledge before the Reset and
						// the fresh ack would be wiped, ending in a 10-second timeout.
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							// No ack within 10 000 ms reports Failed; the result slot is not read
							// in that case.
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						// k still holds the 4 bytes from the last GetBytes(int), so it serves as
						// the receive buffer for the back end's result word.
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						// The int is cast to ReturnCode without validation, so a number with no
						// named member comes back as that raw value.
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						// Any exception from the stream or the events ends here with the mutex
						// released and Failed returned; the lock statement releases MemoryLock on
						// every path.
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}
			/// <summary>
			/// This method and each one after it return WrongEnv at once when hAPIMutex is null,
			/// before taking MemoryLock or waiting. It sends eKSSetInterpolation with the CycleTime
			/// value as its only argument.
			/// </summary>
			public ReturnCode SetInterpolation(CycleTime Cycle)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}
						
						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSSetInterpolation));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						// The back end receives the enum's underlying integer, so renumbering
						// CycleTime changes what is sent.
						k = BitConverter.GetBytes((int)Cycle);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						// The result is read only after the ack arrives; read any earlier, the
						// slot would still hold the 0 left by the zeroing write.
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}

			/// <summary>
			/// Same exchange with eKSSetAccessMode and the AccessMode value as the single argument
			/// at APIOffset + 8; bytes from APIOffset + 12 on stay zero from the clearing write.
			/// </summary>
			public ReturnCode SetAccessMode(AccessMode Mode)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSSetAccessMode));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						// An AccessMode value outside the named members is still cast and sent
						// unchanged as its 4-byte integer.
						k = BitConverter.GetBytes((int)Mode);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}

			/// <summary>
			/// Sends eKSSetVerbosity with the flag turned into a 32-bit level; the result comes
			/// back the same way as in the other methods.
			/// </summary>
			public ReturnCode EnableVerbosity(bool Active)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// 0 = disabled
						// else = enabled
						int Level = 0;
						// Example: Active true gives Level 1, written by GetBytes as 01 00 00 00
						// on a little-endian machine; false leaves 0, the same bytes as the zeroed
						// slot.
						if (Active == true)
							Level = 1;

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSSetVerbosity));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						k = BitConverter.GetBytes((int)Level);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							// A timeout here returns Failed; the back end is sent no cancel and
							// the block keeps the command as written.
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}
			/// <summary>
			/// Same flag-to-level exchange as EnableVerbosity, with function code
			/// eKSEnableFeatureServoInput.
			/// </summary>
			public ReturnCode EnableServoInputAccess(bool Active)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// 0 = disabled
						// else = enabled
						int Level = 0;
						if (Active == true)
							Level = 1;

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSEnableFeatureServoInput));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						// Level is already an int, so the cast has no effect; the slot receives 0
						// or 1.
						k = BitConverter.GetBytes((int)Level);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}

			/// <summary>
			/// Flag-to-level exchange with eKSEnableFeatureServoOutput; its return codes are the
			/// same as in the methods above.
			/// </summary>
			public ReturnCode EnableServoOutputAccess(bool Active)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// 0 = disabled
						// else = enabled
						int Level = 0;
						if (Active == true)
							Level = 1;

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSEnableFeatureServoOutput));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						k = BitConverter.GetBytes((int)Level);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}

			/// <summary>
			/// Flag-to-level exchange with eKSEnableFeatureInternalPos; only the 4 bytes at
			/// APIOffset + 8 carry the choice.
			/// </summary>
			public ReturnCode EnableInternalPositionAccess(bool Active)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// 0 = disabled
						// else = enabled
						int Level = 0;
						if (Active == true)
							Level = 1;

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSEnableFeatureInternalPos));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						k = BitConverter.GetBytes((int)Level);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}

			/// <summary>
			/// Flag-to-level exchange with eKSEnableFeatureTorqueCtrl, returning the back end's
			/// code or LinkBusy, WrongEnv or Failed as above.
			/// </summary>
			public ReturnCode EnableTorqueControl(bool Active)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// 0 = disabled
						// else = enabled
						int Level = 0;
						if (Active == true)
							Level = 1;

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSEnableFeatureTorqueCtrl));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						k = BitConverter.GetBytes((int)Level);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}
			/// <summary>
			/// Flag-to-level exchange with eKSEnableFeatureSynchronizedMop.
			/// </summary>
			public ReturnCode EnableSynchronizedControlMode(bool Active)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// 0 = disabled
						// else = enabled
						int Level = 0; // 0 = disabled
						if (Active == true)
							Level = 1; // 1 = enabled

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSEnableFeatureSynchronizedMop));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						k = BitConverter.GetBytes((int)Level);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}

			/// <summary>
			/// Flag-to-level exchange with eKSEnableAutoRestart; the caller learns the outcome only
			/// from the returned code.
			/// </summary>
			public ReturnCode EnableAutoRestart(bool Active)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// 0 = disabled
						// else = enabled
						int Level = 0;
						if (Active == true)
							Level = 1;

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSEnableAutoRestart));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						k = BitConverter.GetBytes((int)Level);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						// The 4-byte read overwrites the level bytes in k, which are no longer
						// needed once the command has been sent.
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}
			/// <summary>
			/// Flag-to-level exchange with eKSEnableAutoRepair, the last command of this
			/// shared-memory pattern here.
			/// </summary>
			public ReturnCode EnableAutoRepair(bool Active)
			{
				if (hAPIMutex == null)
					return ReturnCode.WrongEnv;
				lock (MemoryLock)
				{
					// wait for the mutex to be available otherwise exit
					if (!hAPIMutex.WaitOne(1000))
						return ReturnCode.LinkBusy;

					try
					{
						if (!CheckLinkStatus())
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.WrongEnv;
						}

						// 0 = disabled
						// else = enabled
						int Level = 0;
						if (Active == true)
							Level = 1;

						// build and issue the command to the back end
						byte[] k = BitConverter.GetBytes((int)(KSFunctions.eKSEnableAutoRepair));
						byte[] clrbytes = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(clrbytes, 0, (int)APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);

						k = BitConverter.GetBytes((int)Level);
						KSMSharedMem.Write(k, 0, k.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						// trigger the command
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// wait for the answer
						if (!hAPIAckEvt.WaitOne(1000 * 10))
						{
							hAPIMutex.ReleaseMutex();
							return ReturnCode.Failed;
						}

						// gather the results
						KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
						KSMSharedMem.Read(k, 0, 4);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();
						return (ReturnCode)BitConverter.ToInt32(k, 0);
					}
					catch
					{
						// Releasing in the catch keeps the mutex free for the next caller even
						// when a stream call throws midway.
						hAPIMutex.ReleaseMutex();
						return ReturnCode.Failed;
					}
				}
			}
		}
	}
}
