/*
 * Sends group-level motion commands to a running subsystem through a shared command memory block,
 * and returns the reply each time. The methods all follow one exchange. They check that the
 * subsystem is running, lock the memory object and take CmdMutex within one second. Then they zero
 * APISMemSize bytes and write a function code at offset 0 and arguments at fixed byte offsets.
 * Finally they signal CmdReqEvt, wait up to ten seconds for CmdAckEvt, read the result from fixed
 * offsets and release the mutex. The memory layout written and read here has to match what the
 * subsystem side expects for each function code.
 */
using System;
using System.ServiceModel;
using System.Text;
using System.IO;

using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
	/// <summary>
	/// Provide access to KINGSTAR System Motion Function
	/// </summary>
	public partial class Motion : IMotion, IMotionInternal
	{
		#region IMotion Members
		/// <summary>
		/// Request layout: function code at offset 0, Index at 8, parameter number at 12, the
		/// 8-byte double Value at 16 to 23, and ExecutionMode at 24 to 27. The reply status is
		/// built from the command memory starting at offset 28, just past the last argument.
		/// </summary>
		public KsCommandStatus SetGroupParameter
	(
		/// <summary>
		/// Axis Index.
		/// </summary>
		Int32 Index,

		/// <summary>
		/// Group parameter number.
		/// </summary>
		McGroupParameter ParameterNumber,
		
		/// <summary>
		/// Parameter setting value.
		/// </summary>
		double Value,

		/// <summary>
		/// Command execution mode. See <see cref="McExecutionMode"/>
		/// </summary>
		McExecutionMode ExecutionMode
	)
		{
			// This check comes before any lock, so a stopped subsystem returns at once without
			// touching the shared memory or the mutex.
			if (!_api.SubsystemIsRunning().Value)
			{
				return new KsCommandStatus(KsError.errSubsystemNotRunning);
			}

			// The lock only orders threads inside this process that use the same memory object.
			// CmdMutex is taken on top of it and must be released on every exit path below. When
			// the one-second wait fails, the mutex was never acquired, so the errLinkBusy return
			// does not release it.
			lock (_api.CmdMemory)
			{
				if (_api.CmdMutex.WaitOne(1000) == false)
				{
					return new KsCommandStatus(KsError.errLinkBusy);
				}

				try
				{
					byte[] outBit;
					// Zeroing the whole region first means that bytes left by an earlier, longer
					// command cannot be read as arguments to this one. Every field this method
					// does not write reads as zero.
					byte[] clearBit = new byte[_api.APISMemSize];

					/* Write Command Parameters */
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(clearBit, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					// The function code is a 4-byte int written in machine byte order by
					// BitConverter. Bytes 4 to 7 stay zero here; the other methods read the reply
					// error code from them.
					outBit = BitConverter.GetBytes((int)KsFunctions.fctSetGroupParameter);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(12, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)ParameterNumber);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(16, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Value);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(24, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)ExecutionMode);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					/* Set Command Request Event */
					_api.CmdAckEvt.WaitOne(0);
					// The ack event is polled with a zero timeout just before the request is
					// raised. This consumes a leftover signal if the event resets itself, so the
					// ten-second wait below should only match the reply to this request.
					_api.CmdReqEvt.Set();

					/* Wait Command Acknowledege Event */

					if (_api.CmdAckEvt.WaitOne(10000) == false)
					{
						// After an ack timeout nothing is read back. Any reply that arrives later
						// stays in memory until the next command zeroes the region.
						_api.CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// Offset 28 follows ExecutionMode, which occupies bytes 24 to 27.
					KsCommandStatus KSCS = new KsCommandStatus(_api.CmdMemory, 28);

					_api.CmdMutex.ReleaseMutex();
					return KSCS;
				}
				catch
				{
					// Any exception thrown while seeking, writing or building the status ends up
					// here. The mutex is released and errFailed is returned.
					_api.CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// The request uses the same layout as SetGroupParameter up to offset 15, with no value or
		/// mode. The reply gives an error code at offset 4 and the parameter value as a double at
		/// offset 16, the slot where SetGroupParameter writes its value.
		/// </summary>
		public KsReturn<double> GetGroupParameter
		(
			/// <summary>
			/// Axis Index.
			/// </summary>
			Int32 Index,

			/// <summary>
			/// Group parameter number.
			/// </summary>
			McGroupParameter ParameterNumber
		)
		{
			if (!_api.SubsystemIsRunning().Value)
			{
				return new KsReturn<double>(KsError.errSubsystemNotRunning);
			}

			lock (_api.CmdMemory)
			{
				if (_api.CmdMutex.WaitOne(1000) == false)
				{
					return new KsReturn<double>(KsError.errLinkBusy);
				}

				try
				{
					byte[] outBit;
					byte[] clearBit = new byte[_api.APISMemSize];

					/* Write Command Parameters */
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(clearBit, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)KsFunctions.fctGetGroupParameter);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(12, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)ParameterNumber);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					/* Set Command Request Event */
					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();

					/* Wait Command Acknowledege Event */

					if (_api.CmdAckEvt.WaitOne(10000) == false)
					{
						_api.CmdMutex.ReleaseMutex();
						return new KsReturn<double>(KsError.errTimeout);
					}

					// The value at bytes 16 to 23 and the error at bytes 4 to 7 are both returned,
					// even when the error is nonzero. If the subsystem wrote no value, the double
					// reads back as 0.0 from the earlier zeroing.
					_api.CmdMemory.Seek(16, SeekOrigin.Begin);
					outBit = new byte[8];
					_api.CmdMemory.Read(outBit, 0, 8);

					_api.CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] returnBit = new byte[4];
					_api.CmdMemory.Read(returnBit, 0, 4);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					_api.CmdMutex.ReleaseMutex();
					// The raw int at offset 4 is cast directly to KsError, so a code with no named
					// member still passes through unchanged.
					return new KsReturn<double>((KsError)BitConverter.ToInt32(returnBit, 0), (Double)BitConverter.ToDouble(outBit, 0));
				}
				catch
				{
					_api.CmdMutex.ReleaseMutex();
					return new KsReturn<double>(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// The request carries only the function code at 0 and Index at 8. The result is the int at
		/// offset 4, cast to KsError with no status object.
		/// </summary>
		public KsError EnableGroup
		(
			/// <summary>
			/// Axis Index.
			/// </summary>
			Int32 Index
		)
		{
			if (!_api.SubsystemIsRunning().Value)
			{
				return KsError.errSubsystemNotRunning;
			}

			lock (_api.CmdMemory)
			{
				if (_api.CmdMutex.WaitOne(1000) == false)
				{
					return KsError.errLinkBusy;
				}

				try
				{
					byte[] outBit;
					byte[] clearBit = new byte[_api.APISMemSize];

					/* Write Command Parameters */
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(clearBit, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)KsFunctions.fctEnableGroup);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					/* Set Command Request Event */
					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();

					/* Wait Command Acknowledege Event */

					if (_api.CmdAckEvt.WaitOne(10000) == false)
					{
						_api.CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					_api.CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] returnBit = new byte[4];
					_api.CmdMemory.Read(returnBit, 0, 4);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					_api.CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(returnBit, 0);
				}
				catch
				{
					_api.CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Same exchange and layout as EnableGroup; only the function code written at offset 0
		/// differs.
		/// </summary>
		public KsError DisableGroup
		(
			/// <summary>
			/// Axis Index.
			/// </summary>
			Int32 Index
		)
		{
			if (!_api.SubsystemIsRunning().Value)
			{
				return KsError.errSubsystemNotRunning;
			}

			lock (_api.CmdMemory)
			{
				if (_api.CmdMutex.WaitOne(1000) == false)
				{
					return KsError.errLinkBusy;
				}

				try
				{
					byte[] outBit;
					byte[] clearBit = new byte[_api.APISMemSize];

					/* Write Command Parameters */
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(clearBit, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)KsFunctions.fctDisableGroup);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					/* Set Command Request Event */
					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();

					/* Wait Command Acknowledege Event */

					if (_api.CmdAckEvt.WaitOne(10000) == false)
					{
						_api.CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					_api.CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] returnBit = new byte[4];
					_api.CmdMemory.Read(returnBit, 0, 4);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					_api.CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(returnBit, 0);
				}
				catch
				{
					_api.CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// Position is checked before the subsystem state, so a null array returns errNullParameter
		/// even when the subsystem is stopped. Layout: Index at 8, array length at 12, relative
		/// flag at 16, CoordSystem at 20, ExecutionMode at 24, and the positions from offset 84
		/// onward.
		/// </summary>
		public KsCommandStatus SetGroupPositionOffset
		(
			/// <summary>
			/// Axis Index.
			/// </summary>
			Int32 Index,

			/// <summary>
			/// Position.
			/// </summary>
			double[] Position,

			/// <summary>
			/// Relative move.(true : Relative position, false : Absolute position)
			/// </summary>
			Boolean Relative,

			/// <summary>
			/// Coordinate system selection. See <see cref="McCoordSystem"/>
			/// </summary>
			McCoordSystem CoordSystem,

			/// <summary>
			/// Command execution mode. See <see cref="McExecutionMode"/>
			/// </summary>
			McExecutionMode ExecutionMode
		)
		{
			if (Position == null)
			{
				return new KsCommandStatus(KsError.errNullParameter);
			}

			if (!_api.SubsystemIsRunning().Value)
			{
				return new KsCommandStatus(KsError.errSubsystemNotRunning);
			}

			lock (_api.CmdMemory)
			{
				if (_api.CmdMutex.WaitOne(1000) == false)
				{
					return new KsCommandStatus(KsError.errLinkBusy);
				}

				try
				{
					byte[] outBit;
					byte[] clearBit = new byte[_api.APISMemSize];

					/* Write Command Parameters */
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(clearBit, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)KsFunctions.fctSetGroupPositionOffset);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(12, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Position.Length);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(16, SeekOrigin.Begin);
					// The flag field is a 4-byte int, so the bool is written as 1 for relative and
					// 0 for absolute.
					int _Relative = 0;
					if (Relative == true)
					{
						_Relative = 1;
					}
					outBit = BitConverter.GetBytes(_Relative);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(20, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)CoordSystem);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(24, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)ExecutionMode);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					for (int i = 0; i < Position.Length; i++)
					{
						// Each element goes at (21 + 2*i) * 4 bytes. For example, i = 0 gives 84,
						// i = 1 gives 92 and i = 2 gives 100, so the 8-byte doubles sit back to
						// back. An empty array writes no positions, with a count of 0 at offset
						// 12.
						_api.CmdMemory.Seek((21 + 2 * i) * sizeof(int), SeekOrigin.Begin);
						outBit = BitConverter.GetBytes(Position[i]);
						_api.CmdMemory.Write(outBit, 0, outBit.Length);
					}

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					/* Set Command Request Event */
					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();

					/* Wait Command Acknowledege Event */
					if (_api.CmdAckEvt.WaitOne(10000) == false)
					{
						_api.CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					_api.CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] returnBit = new byte[4];
					_api.CmdMemory.Read(returnBit, 0, 4);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					// The status is read from offset 28, which lies between ExecutionMode (24 to
					// 27) and the first position at 84.
					KsCommandStatus KSCS = new KsCommandStatus(_api.CmdMemory, 28);

					_api.CmdMutex.ReleaseMutex();
					return KSCS;
				}
				catch
				{
					_api.CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Index is at 8, then three doubles packed back to back: velocity at 12 to 19,
		/// acceleration at 20 to 27 and jerk at 28 to 35. Unlike SetGroupParameter, the first
		/// double starts at 12, directly after Index, so the receiving side must read these exact
		/// offsets. The reply is the int error code at offset 4.
		/// </summary>
		public KsError SetGroupMotionProfileOverride
		(
			/// <summary>
			/// Axis Index.
			/// </summary>
			Int32 Index,

			/// <summary>
			/// Velocity Factor.
			/// </summary>
			double VelocityFactor,

			/// <summary>
			/// Acceleration Factor.
			/// </summary>
			double AccelerationFactor,

			/// <summary>
			/// Jerk Factor.
			/// </summary>
			double JerkFactor
		)
		{
			if (!_api.SubsystemIsRunning().Value)
			{
				return KsError.errSubsystemNotRunning;
			}

			lock (_api.CmdMemory)
			{
				if (_api.CmdMutex.WaitOne(1000) == false)
				{
					return KsError.errLinkBusy;
				}

				try
				{
					byte[] outBit;
					byte[] clearBit = new byte[_api.APISMemSize];

					/* Write Command Parameters */
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(clearBit, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)KsFunctions.fctSetGroupMotionProfileOverride);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(12, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(VelocityFactor);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(20, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(AccelerationFactor);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(28, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(JerkFactor);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					/* Set Command Request Event */
					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();

					/* Wait Command Acknowledege Event */
					if (_api.CmdAckEvt.WaitOne(10000) == false)
					{
						_api.CmdMutex.ReleaseMutex();
						return KsError.errTimeout;
					}

					_api.CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] returnBit = new byte[4];
					_api.CmdMemory.Read(returnBit, 0, 4);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					_api.CmdMutex.ReleaseMutex();
					return (KsError)BitConverter.ToInt32(returnBit, 0);
				}
				catch
				{
					_api.CmdMutex.ReleaseMutex();
					return KsError.errFailed;
				}
			}
		}

		/// <summary>
		/// The request holds only the function code and Index. The reply status is built from
		/// offset 12, not from 28 as in SetGroupParameter and SetGroupPositionOffset.
		/// </summary>
		public KsCommandStatus ResetGroup
		(
			/// <summary>
			/// Axis Index.
			/// </summary>
			Int32 Index
		)
		{
			if (!_api.SubsystemIsRunning().Value)
			{
				return new KsCommandStatus(KsError.errSubsystemNotRunning);
			}

			lock (_api.CmdMemory)
			{
				if (_api.CmdMutex.WaitOne(1000) == false)
				{
					return new KsCommandStatus(KsError.errLinkBusy);
				}

				try
				{
					byte[] outBit;
					byte[] clearBit = new byte[_api.APISMemSize];

					/* Write Command Parameters */
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(clearBit, 0, _api.APISMemSize);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes((int)KsFunctions.fctResetGroup);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					outBit = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(outBit, 0, outBit.Length);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					/* Set Command Request Event */
					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();

					/* Wait Command Acknowledege Event */
					if (_api.CmdAckEvt.WaitOne(10000) == false)
					{
						_api.CmdMutex.ReleaseMutex();
						return new KsCommandStatus(KsError.errTimeout);
					}

					// The stream is rewound before the status is built. The offset 12 is passed
					// explicitly instead of relying on the stream position.
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					KsCommandStatus KSCS = new KsCommandStatus(_api.CmdMemory, 12);

					_api.CmdMutex.ReleaseMutex();
					return KSCS;
				}
				catch
				{
					_api.CmdMutex.ReleaseMutex();
					return new KsCommandStatus(KsError.errFailed);
				}
			}
		}
		#endregion
	}
}
