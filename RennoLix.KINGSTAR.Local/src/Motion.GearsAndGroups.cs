/*
 * Sends gearing and axis-group commands to a separate motion subsystem by packing each call into a
 * shared command memory and handshaking through a mutex and two events. Every method follows the
 * same order: check the subsystem is running, take the in-process lock, then take CmdMutex, zero
 * the whole command area, and write the function code at offset 0 and the arguments from offset 8.
 * Each method then raises the request event and waits for the acknowledge event. Replies are read
 * back from the same memory, with the error code at offset 4 and any result placed after the
 * arguments. Once CmdMutex is held, every return path releases it, and exceptions inside the
 * exchange become errFailed.
 */
using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Local.Api {

    /// <summary>
    /// This is the Motion class for the KINGSTAR product line's api, see IMotion for documentation.
    /// </summary>
	public partial class Motion : IMotion, IMotionInternal {

		/// <summary>
		/// Links a slave axis to a master. The fields are packed with no padding: Master at 8,
		/// Slave at 12, Permanent at 16, Ratio at 20, MasterValueSource at 28, Acceleration at 32,
		/// Deceleration at 40, Jerk at 48 and BufferMode at 56. Any change to an offset must be
		/// matched by whatever reads the command area.
		/// </summary>
		public KsCommandStatus SetAxisGear(int Master, int Slave, bool Permanent, double Ratio,
			McSource MasterValueSource, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode) {
			// Checked before any locking, so a stopped subsystem returns at once without touching
			// the shared memory or the mutex.
			if (!_api.SubsystemIsRunning().Value)
				return new KsCommandStatus(KsError.errSubsystemNotRunning);
			// The lock serialises this process's threads on the shared stream and its position.
			// CmdMutex then guards the command area against anyone else holding that mutex.
			lock (_api.CmdMemory) {
				// Waits at most one second; if the mutex stays held, the call gives up with
				// errLinkBusy instead of blocking.
				if (!_api.CmdMutex.WaitOne(1000))
					return new KsCommandStatus(KsError.errLinkBusy);

				try {
					byte[] bytes;
                    // Clearing the whole APISMemSize area first makes any field this command does
                    // not write read as zero, rather than as bytes left by an earlier command.
                    byte[] emptyBytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The function code at offset 0 tells the subsystem how to read the rest.
                    // Offsets 4 to 7 are not written, and the other methods read the reply's error
                    // code from there.
                    bytes = System.BitConverter.GetBytes((int)KsFunctions.fctSetAxisGear);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Master);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Slave);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					// The bool travels as a 4-byte int, 1 or 0, because
					// BitConverter.GetBytes(bool) would produce only one byte.
					int PermanentTemp = 0;
					if (Permanent)
						PermanentTemp = 1;
					_api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(PermanentTemp);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
					// Ratio is an 8-byte double, so it fills offsets 20 to 27 and the next field
					// starts at 28.
					bytes = System.BitConverter.GetBytes(Ratio);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes((int)MasterValueSource);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(32, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Acceleration);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(40, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Deceleration);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(48, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Jerk);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(56, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes((int)BufferMode);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					// A zero-timeout wait on the acknowledge event comes before the request. For
					// an event that resets when waited on, this means a signal left over from an
					// earlier command cannot be taken as this command's reply.
					_api.CmdAckEvt.WaitOne(0);
					// Raising the request event hands the filled command area to the subsystem.
					// The memory must not be touched again until the acknowledge arrives.
					_api.CmdReqEvt.Set();
					// Ten seconds is the reply limit. On timeout the mutex is freed and errTimeout
					// is returned, with the command area left as written.
					if (!_api.CmdAckEvt.WaitOne(10000)) {
						_api.CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}
					// The status is built from the memory at offset 60, the first byte after
					// BufferMode (56 + 4), so the reply follows the last argument.
					KsCommandStatus aKsCommandStatus = new KsCommandStatus(_api.CmdMemory, 60);
					_api.CmdMutex.ReleaseMutex();
					return aKsCommandStatus;
				} catch {
					_api.CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Uses the same handshake as SetAxisGear, with added sync positions and a start distance.
		/// SyncMode is a 4-byte int at 48, which pushes MasterStartDistance to 52 and the remaining
		/// doubles to 60, 68, 76 and 84. BufferMode then ends at 96, where the status is read.
		/// </summary>
		public KsCommandStatus SetAxisGearInPos(int Master, int Slave, bool Permanent, double Ratio,
			McSource MasterValueSource, double MasterSyncPosition, double SlaveSyncPosition, McSyncMode SyncMode,
			double MasterStartDistance, double Velocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode) {
			if (!_api.SubsystemIsRunning().Value)
				return new KsCommandStatus(KsError.errSubsystemNotRunning);
			lock (_api.CmdMemory) {
				if (!_api.CmdMutex.WaitOne(1000))
					return new KsCommandStatus(KsError.errLinkBusy);

				try {
					byte[] bytes;
                    byte[] emptyBytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    bytes = System.BitConverter.GetBytes((int)KsFunctions.fctSetAxisGearInPos);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Master);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Slave);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					int PermanentTemp = 0;
					if (Permanent)
						PermanentTemp = 1;
					_api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(PermanentTemp);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Ratio);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes((int)MasterValueSource);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(32, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(MasterSyncPosition);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(40, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(SlaveSyncPosition);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(48, System.IO.SeekOrigin.Begin);
					// Enum values are cast to int so each takes exactly four bytes in the packed
					// layout.
					bytes = System.BitConverter.GetBytes((int)SyncMode);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(MasterStartDistance);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(60, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Velocity);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Acceleration);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(76, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Deceleration);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(84, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Jerk);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(92, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes((int)BufferMode);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();
					if (!_api.CmdAckEvt.WaitOne(10000)) {
						_api.CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}
					// Offset 96 is BufferMode's start (92) plus 4, keeping the reply directly
					// after the arguments, as in SetAxisGear.
					KsCommandStatus aKsCommandStatus = new KsCommandStatus(_api.CmdMemory, 96);
					_api.CmdMutex.ReleaseMutex();
					return aKsCommandStatus;
				} catch {
					_api.CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Places an axis into a group at a given slot. The arguments go at 8, 12 and 16, and only
		/// the KsError read back from offset 4 is returned.
		/// </summary>
		public KsError AddAxisToGroup(int Index, int AxisIndex, int IndexInGroup) {
			if (!_api.SubsystemIsRunning().Value)
				return KsError.errSubsystemNotRunning;
			lock (_api.CmdMemory) {
				if (!_api.CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				try {
					byte[] bytes;
                    byte[] emptyBytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    bytes = System.BitConverter.GetBytes((int)KsFunctions.fctAddAxisToGroup);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(AxisIndex);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(IndexInGroup);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();
					if (!_api.CmdAckEvt.WaitOne(10000)) {
						_api.CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}
					// The reused buffer is 4 bytes long, left over from the last int converted, so
					// reading 4 bytes into it fills exactly the error code.
					_api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Read(bytes, 0, 4);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMutex.ReleaseMutex();
					// The raw int is cast straight to KsError, so a code with no named member is
					// passed through unchanged.
					return (KsError)System.BitConverter.ToInt32(bytes, 0);
				} catch {
					_api.CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Takes the group index and the slot to clear at offsets 8 and 12, then returns the
		/// subsystem's error code from offset 4.
		/// </summary>
		public KsError RemoveAxisFromGroup(int Index, int IndexInGroup) {
			if (!_api.SubsystemIsRunning().Value)
				return KsError.errSubsystemNotRunning;
			lock (_api.CmdMemory) {
				if (!_api.CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				try {
					byte[] bytes;
                    byte[] emptyBytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    bytes = System.BitConverter.GetBytes((int)KsFunctions.fctRemoveAxisFromGroup);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(IndexInGroup);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();
					if (!_api.CmdAckEvt.WaitOne(10000)) {
						_api.CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}
					_api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Read(bytes, 0, 4);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMutex.ReleaseMutex();
					return (KsError)System.BitConverter.ToInt32(bytes, 0);
				} catch {
					_api.CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Sends only the group index at offset 8. The rest of the cleared area stays zero, and the
		/// reply is the error code at offset 4.
		/// </summary>
		public KsError UngroupAllAxes(int Index) {
			if (!_api.SubsystemIsRunning().Value)
				return KsError.errSubsystemNotRunning;
			lock (_api.CmdMemory) {
				if (!_api.CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				try {
					byte[] bytes;
                    byte[] emptyBytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    bytes = System.BitConverter.GetBytes((int)KsFunctions.fctUngroupAllAxes);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();
					if (!_api.CmdAckEvt.WaitOne(10000)) {
						_api.CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}
					_api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Read(bytes, 0, 4);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMutex.ReleaseMutex();
					return (KsError)System.BitConverter.ToInt32(bytes, 0);
				} catch {
					_api.CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Writes Index, IndexInGroup and CoordSystem at 8, 12 and 16. The reply puts the
		/// configuration int at 20, right after the arguments, and the error code at 4.
		/// </summary>
		public KsReturn<int> GetGroupConfiguration(int Index, int IndexInGroup, McCoordSystem CoordSystem) {
			if (!_api.SubsystemIsRunning().Value)
				return new KsReturn<int>(KsError.errSubsystemNotRunning);
			lock (_api.CmdMemory) {
				if (!_api.CmdMutex.WaitOne(1000))
					return new KsReturn<int>(KsError.errLinkBusy);

				try {
					byte[] bytes;
                    byte[] emptyBytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    bytes = System.BitConverter.GetBytes((int)KsFunctions.fctGetGroupConfiguration);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(IndexInGroup);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes((int)CoordSystem);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();
					if (!_api.CmdAckEvt.WaitOne(10000)) {
						_api.CmdMutex.ReleaseMutex();
						return new KsReturn<int>(KsError.errTimeout);
					}
					// The result is read before the error code, into the 4-byte buffer left from
					// converting CoordSystem.
					_api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Read(bytes, 0, 4);
					// A separate buffer keeps the error code from overwriting the result already
					// held in bytes.
					byte[] extBytes = new byte[4];
					_api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Read(extBytes, 0, 4);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMutex.ReleaseMutex();
					// The value is returned together with whatever error code came back, so
					// callers must check the error before trusting the int.
					return new KsReturn<int>((KsError)System.BitConverter.ToInt32(extBytes, 0), System.BitConverter.ToInt32(bytes, 0));
				} catch {
					_api.CmdMutex.ReleaseMutex();
					return new KsReturn<int>(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Requests one position value per group member. Besides Index, CoordSystem and Source at
		/// 8, 12 and 16, it writes at offset 20 how many doubles the subsystem should return.
		/// </summary>
		public KsReturn<double[]> GetGroupPosition(int Index, McCoordSystem CoordSystem, McSource Source) {
			if (!_api.SubsystemIsRunning().Value)
				return new KsReturn<double[]>(KsError.errSubsystemNotRunning);
			lock (_api.CmdMemory) {
				if (!_api.CmdMutex.WaitOne(1000))
					return new KsReturn<double[]>(KsError.errLinkBusy);

				try {
					byte[] bytes;
                    byte[] emptyBytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    bytes = System.BitConverter.GetBytes((int)KsFunctions.fctGetGroupPosition);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes((int)CoordSystem);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
					bytes = System.BitConverter.GetBytes((int)Source);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
					// 64 values are requested for mcAxisCoordSystem and 14 for any other
					// coordinate system. The same count limits how many doubles are read back
					// below.
					int count = 64;
					if (CoordSystem != McCoordSystem.mcAxisCoordSystem)
						count = 14;
					bytes = System.BitConverter.GetBytes(count);
					_api.CmdMemory.Write(bytes, 0, bytes.Length);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();
					if (!_api.CmdAckEvt.WaitOne(10000)) {
						_api.CmdMutex.ReleaseMutex();
						return new KsReturn<double[]>(KsError.errTimeout);
					}
					// The array always has 64 entries; indices from count upward are set to 0. For
					// example, with a non-axis system, entries 14 to 63 are zero even if the
					// memory holds other bytes there.
					double[] arPosition = new double[64];
					for (int i = 0; i < 64; i++) {
						if (i < count) {
							byte[] dBytes = new byte[8];
							// The doubles begin at offset 24, where the count field written at 20
							// ends, and lie 8 bytes apart: ((2 * i) + 6) * 4 = 24 + 8i. So i = 0
							// reads bytes 24 to 31, i = 13 reads 128 to 135, and i = 63 reads 528
							// to 535.
							_api.CmdMemory.Seek(((2 * i) + 6) * 4, System.IO.SeekOrigin.Begin);
							_api.CmdMemory.Read(dBytes, 0, 8);
							arPosition[i] = System.BitConverter.ToDouble(dBytes, 0);
						} else
							arPosition[i] = 0;
					}
					// The error code at offset 4 is read after the positions and returned
					// alongside the array, whatever its value.
					_api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Read(bytes, 0, 4);
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMutex.ReleaseMutex();
					return new KsReturn<double[]>((KsError)System.BitConverter.ToInt32(bytes, 0), arPosition);
				} catch {
					_api.CmdMutex.ReleaseMutex();
					return new KsReturn<double[]>(KsError.errFailed);
				}
			}
		}
	}
}
