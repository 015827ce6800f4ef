/*
 * Sends helical moves in absolute, relative and additive forms to the motion subsystem through one
 * shared command memory block. Each method first checks that the subsystem is running and that the
 * auxiliary and end point arrays are present and of equal length. It then takes the CmdMemory lock
 * and the command mutex, zero-fills the block, writes a command code and the parameters at fixed
 * byte offsets, and sets the request event. It waits for the acknowledgement event and reads the
 * result status from offset 132 of the same block. The three methods use one layout and differ
 * only in the command code, so a layout change must be made in all three.
 */
using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
	/// <summary>
	/// Functions for executing motions.
	/// </summary>
	/// <remarks>
	/// The APIS supports multi-axis coordination, motion buffering, motion blending, and coordinate transformation.
	/// </remarks>
	public partial class Motion : IMotion
	{
		#region - Helical motion

		/// <inheritdoc />
		public KsCommandStatus MoveHelicalAbsolute(
			int Index,
			McCircMode CircMode,
			double[] AuxPoint,
			double[] EndPoint,
			McCircPathChoice PathChoice,
			double Depth,
			double Pitch,
			double Velocity,
			double Acceleration,
			double Deceleration,
			double Jerk,
			McCoordSystem CoordSystem,
			McBufferMode BufferMode,
			McTransitionMode TransitionMode,
			double[] TransitionParameter)
		{
			// A stopped subsystem is reported before any argument is checked, so a null point
			// array on a stopped subsystem returns errSubsystemNotRunning, not errNullParameter.
			var subsystemStatus = _api.SubsystemIsRunning();
			if (!subsystemStatus.Value)
			{
				return new KsCommandStatus(KsError.errSubsystemNotRunning);
			}

			if ((AuxPoint == null) || (EndPoint == null))
			{
				return new KsCommandStatus(KsError.errNullParameter);
			}

			// Empty arrays of equal length pass this check; the axis count is then written as 0
			// and every coordinate slot stays zero from the fill.
			if (AuxPoint.Length != EndPoint.Length)
			{
				return new KsCommandStatus(KsError.errWrongParameter);
			}

			// The lock serialises callers in this process around the shared stream position. The
			// mutex below is a second gate that gives up after 1000 ms and returns errLinkBusy,
			// before the try block, so there is nothing to release on that path.
			lock (_api.CmdMemory)
			{
				if (!_api.CmdMutex.WaitOne(1000))
				{
					return new KsCommandStatus(KsError.errLinkBusy);
				}

				try
				{
					// Command code that selects this move; the relative and additive methods write
					// their own codes into the same first four bytes.
					Int32 cmd = 196632;
					Byte[] cmdBytes = BitConverter.GetBytes(cmd);

					// Clearing the whole block first means every field not written below, such as
					// unused axis slots, bytes 4 to 7 or a missing transition parameter, reads as
					// zero rather than as a leftover from the previous command.
					Byte[] cmdMemFill = new Byte[_api.APISMemSize];
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Write(cmdMemFill, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Write(cmdBytes, 0, cmdBytes.Length);

					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					Byte[] param = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)CircMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					// The count written here is the full AuxPoint length, while the loop below
					// writes at most three axes.
					_api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(AuxPoint.Length);
					_api.CmdMemory.Write(param, 0, param.Length);

					// Each coordinate is an 8-byte double. Auxiliary points go to (5 + 2 * Axis) *
					// 4, which is 20, 28 and 36 for axes 0 to 2, so they fill bytes 20 to 43. End
					// points go to (11 + 2 * Axis) * 4, which is 44, 52 and 60, filling bytes 44
					// to 67, just before PathChoice at 68.
					for (Int32 Axis = 0; (Axis < AuxPoint.Length) && (Axis < 3); Axis++)
					{
						_api.CmdMemory.Seek((5 + 2 * Axis) * 4, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(AuxPoint[Axis]);
						_api.CmdMemory.Write(param, 0, param.Length);

						_api.CmdMemory.Seek((11 + 2 * Axis) * 4, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(EndPoint[Axis]);
						_api.CmdMemory.Write(param, 0, param.Length);
					}

					_api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)PathChoice);
					_api.CmdMemory.Write(param, 0, param.Length);

					// Depth, Pitch and the four dynamics values are doubles at 8-byte steps from
					// 72 to 112. CoordSystem, BufferMode and TransitionMode follow as 4-byte
					// integers at 120, 124 and 128, which ends the request fields at byte 131,
					// before the status area at 132.
					_api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Depth);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Pitch);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Velocity);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Acceleration);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Deceleration);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Jerk);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(120, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)CoordSystem);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(124, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)BufferMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(128, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)TransitionMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					// Only the first transition parameter is sent; a null or empty array leaves
					// the slot at 188 as zero from the fill.
					if ((TransitionParameter != null) && (TransitionParameter.Length >= 1))
					{
						_api.CmdMemory.Seek(188, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(TransitionParameter[0]);
						_api.CmdMemory.Write(param, 0, param.Length);
					}

					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					// The acknowledgement is reset before the request is set, so an
					// acknowledgement left signalled by an earlier command cannot end the wait
					// below early.
					_api.CmdAckEvt.Reset();
					_api.CmdReqEvt.Set();

					// The wait lasts up to 10000 ms. On timeout the mutex is released here because
					// the return skips the normal release further down.
					if (!_api.CmdAckEvt.WaitOne(10000))
					{
						_api.CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// The reply is read from the same block, from offset 132 onward, after the
					// other side has signalled the acknowledgement.
					KsCommandStatus cStatus = new KsCommandStatus(_api.CmdMemory, 132);

					// The stream position goes back to 0, the same state each method sets before
					// it signals a request.
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdMutex.ReleaseMutex();

					return cStatus;
				}
				catch
				{
					// The mutex was taken before the try block, so any exception from the writes
					// or the status read releases it here and is reported as errFailed rather than
					// rethrown.
					_api.CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}

		/// <inheritdoc />
		public KsCommandStatus MoveHelicalRelative(
			int Index,
			McCircMode CircMode,
			double[] AuxPoint,
			double[] EndPoint,
			McCircPathChoice PathChoice,
			double Depth,
			double Pitch,
			double Velocity,
			double Acceleration,
			double Deceleration,
			double Jerk,
			McCoordSystem CoordSystem,
			McBufferMode BufferMode,
			McTransitionMode TransitionMode,
			double[] TransitionParameter)
		{
			// Same checks and order as the absolute method: subsystem state first, then null
			// arrays, then unequal lengths.
			var subsystemStatus = _api.SubsystemIsRunning();
			if (!subsystemStatus.Value)
			{
				return new KsCommandStatus(KsError.errSubsystemNotRunning);
			}

			if ((AuxPoint == null) || (EndPoint == null))
			{
				return new KsCommandStatus(KsError.errNullParameter);
			}

			if (AuxPoint.Length != EndPoint.Length)
			{
				return new KsCommandStatus(KsError.errWrongParameter);
			}

			lock (_api.CmdMemory)
			{
				// Same two-level guard as the absolute method, with the lock held for the whole
				// exchange and the mutex wait limited to 1000 ms.
				if (!_api.CmdMutex.WaitOne(1000))
				{
					return new KsCommandStatus(KsError.errLinkBusy);
				}

				try
				{
					// Only this code differs from the absolute method; every offset below must
					// stay the same as there.
					Int32 cmd = 196633;
					Byte[] cmdBytes = BitConverter.GetBytes(cmd);

					// Zero-filling again keeps unused slots at zero for this command.
					Byte[] cmdMemFill = new Byte[_api.APISMemSize];
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Write(cmdMemFill, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Write(cmdBytes, 0, cmdBytes.Length);

					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					Byte[] param = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)CircMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(AuxPoint.Length);
					_api.CmdMemory.Write(param, 0, param.Length);

					// Same limit of three axes and the same offsets: aux points at 20, 28 and 36,
					// end points at 44, 52 and 60.
					for (Int32 Axis = 0; (Axis < AuxPoint.Length) && (Axis < 3); Axis++)
					{
						_api.CmdMemory.Seek((5 + 2 * Axis) * 4, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(AuxPoint[Axis]);
						_api.CmdMemory.Write(param, 0, param.Length);

						_api.CmdMemory.Seek((11 + 2 * Axis) * 4, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(EndPoint[Axis]);
						_api.CmdMemory.Write(param, 0, param.Length);
					}

					_api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)PathChoice);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Depth);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Pitch);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Velocity);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Acceleration);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Deceleration);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Jerk);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(120, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)CoordSystem);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(124, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)BufferMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(128, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)TransitionMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					// A null or empty transition array leaves byte 188 onward at zero.
					if ((TransitionParameter != null) && (TransitionParameter.Length >= 1))
					{
						_api.CmdMemory.Seek(188, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(TransitionParameter[0]);
						_api.CmdMemory.Write(param, 0, param.Length);
					}

					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					// Resetting before signalling keeps a stale acknowledgement from being taken
					// as the reply to this request.
					_api.CmdAckEvt.Reset();
					_api.CmdReqEvt.Set();

					if (!_api.CmdAckEvt.WaitOne(10000))
					{
						_api.CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// The status is parsed from offset 132 only after the acknowledgement arrives.
					KsCommandStatus cStatus = new KsCommandStatus(_api.CmdMemory, 132);

					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdMutex.ReleaseMutex();

					return cStatus;
				}
				catch
				{
					// Releases the mutex taken before the try block and maps any exception to
					// errFailed.
					_api.CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}

		/// <inheritdoc />
		public KsCommandStatus MoveHelicalAdditive(
			int Index,
			McCircMode CircMode,
			double[] AuxPoint,
			double[] EndPoint,
			McCircPathChoice PathChoice,
			double Depth,
			double Pitch,
			double Velocity,
			double Acceleration,
			double Deceleration,
			double Jerk,
			McCoordSystem CoordSystem,
			McBufferMode BufferMode,
			McTransitionMode TransitionMode,
			double[] TransitionParameter)
		{
			// Checks run in the same order as in the other two methods, so each failure case gives
			// the same error code.
			var subsystemStatus = _api.SubsystemIsRunning();
			if (!subsystemStatus.Value)
			{
				return new KsCommandStatus(KsError.errSubsystemNotRunning);
			}

			if ((AuxPoint == null) || (EndPoint == null))
			{
				return new KsCommandStatus(KsError.errNullParameter);
			}

			if (AuxPoint.Length != EndPoint.Length)
			{
				return new KsCommandStatus(KsError.errWrongParameter);
			}

			lock (_api.CmdMemory)
			{
				// The mutex wait is limited to 1000 ms; on failure nothing has been written to the
				// block yet.
				if (!_api.CmdMutex.WaitOne(1000))
				{
					return new KsCommandStatus(KsError.errLinkBusy);
				}

				try
				{
					// The command code is the only difference from the absolute and relative
					// methods.
					Int32 cmd = 196634;
					Byte[] cmdBytes = BitConverter.GetBytes(cmd);

					Byte[] cmdMemFill = new Byte[_api.APISMemSize];
					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Write(cmdMemFill, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdMemory.Write(cmdBytes, 0, cmdBytes.Length);

					_api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
					Byte[] param = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)CircMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(AuxPoint.Length);
					_api.CmdMemory.Write(param, 0, param.Length);

					// At most three axes are written, and slots for absent axes keep the zeros
					// from the fill.
					for (Int32 Axis = 0; (Axis < AuxPoint.Length) && (Axis < 3); Axis++)
					{
						_api.CmdMemory.Seek((5 + 2 * Axis) * 4, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(AuxPoint[Axis]);
						_api.CmdMemory.Write(param, 0, param.Length);

						_api.CmdMemory.Seek((11 + 2 * Axis) * 4, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(EndPoint[Axis]);
						_api.CmdMemory.Write(param, 0, param.Length);
					}

					_api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)PathChoice);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Depth);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Pitch);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Velocity);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Acceleration);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Deceleration);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes(Jerk);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(120, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)CoordSystem);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(124, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)BufferMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					_api.CmdMemory.Seek(128, System.IO.SeekOrigin.Begin);
					param = BitConverter.GetBytes((Int32)TransitionMode);
					_api.CmdMemory.Write(param, 0, param.Length);

					// Only element 0 of the transition array is sent; any further elements are
					// ignored.
					if ((TransitionParameter != null) && (TransitionParameter.Length >= 1))
					{
						_api.CmdMemory.Seek(188, System.IO.SeekOrigin.Begin);
						param = BitConverter.GetBytes(TransitionParameter[0]);
						_api.CmdMemory.Write(param, 0, param.Length);
					}

					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
					_api.CmdAckEvt.Reset();
					_api.CmdReqEvt.Set();

					// On timeout the request fields stay in the block, and the mutex is released
					// before errTimeout is returned.
					if (!_api.CmdAckEvt.WaitOne(10000))
					{
						_api.CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// The reply status begins at offset 132, right after the last request field at
					// 128 to 131.
					KsCommandStatus cStatus = new KsCommandStatus(_api.CmdMemory, 132);

					_api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

					_api.CmdMutex.ReleaseMutex();

					return cStatus;
				}
				catch
				{
					// Any exception after the mutex was taken ends here, so the mutex is not left
					// held.
					_api.CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}

		#endregion
	}
}
