/*
 * Implements internal commands of the Api class that exchange requests and replies with a
 * real-time subsystem through shared command memory. It also provides a poller that delivers
 * EtherCAT mailbox messages to a user callback. GetAxisConfiguration and DeviceTestCommand go
 * through LockExecute with three delegates: one writes the request parameters, one decodes the
 * reply on success, and one wraps an error code. GetVariableTableStamp does the same handshake by
 * hand: it takes the command lock and mutex, writes the function code, signals a request event and
 * waits for the acknowledgment. MailboxCallbackHandler opens a separate shared-memory ring of five
 * slots and drains it once a second until the requested state becomes offline.
 */
using System;
using RennoLix.RTX64.RTAPI;
using RennoLix.KINGSTAR.Base;
using System.IO;
using System.Runtime.InteropServices;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using System.Threading;
using RennoLix.KINGSTAR.Local.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
	public partial class Api : IApi, IApiInternal, IAction, IDisposable
	{
		/// <summary>
		/// Sends the axis index as the only request parameter and decodes the reply into an
		/// AxisConfiguration by reading fields one after another from a single MemoryOffset. The
		/// order and width of every read below must match the layout the subsystem writes: 4 bytes
		/// for each int and each flag, and 8 bytes for each ulong and double.
		/// </summary>
		KsReturn<AxisConfiguration> IApiInternal.GetAxisConfiguration(int Index)
		{
			// Captured by both the request and the reply delegates, so both work from the same
			// offset object.
			MemoryOffset offset = new MemoryOffset();
			return this.LockExecute<KsReturn<AxisConfiguration>>(KsFunctions.fctGetAxisConfiguration, delegate
			{
				SetParam(offset, BitConverter.GetBytes(Index));
			}, delegate
			{
				AxisConfiguration axisConfiguration = new AxisConfiguration();
				BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.TimeStamp = BitConverter.ToUInt64(GetParam(offset, 8), 0);
				axisConfiguration.Interpolation = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.Alias = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.ControlMode = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.AvailableModes = BitConverter.ToInt32(GetParam(offset, 4), 0);
				// Flags are stored as 32-bit integers and become true only for the value 1; any
				// other value, such as 2, reads as false.
				axisConfiguration.HomeSwitchType = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.HomeSwitchIndex = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.HomeSwitchOffset = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.HomeSwitchInvert = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.PositiveLimitSwitchType = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.PositiveLimitSwitchIndex = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.PositiveLimitSwitchOffset = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.PositiveLimitSwitchInvert = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.PositiveLimitSwitchEnable = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.NegativeLimitSwitchType = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.NegativeLimitSwitchIndex = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.NegativeLimitSwitchOffset = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.NegativeLimitSwitchInvert = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.NegativeLimitSwitchEnable = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.PositiveLimitSoftEnable = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.PositiveLimitSoft = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.NegativeLimitSoft = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.NegativeLimitSoftEnable = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.PositionLagMonitoringEnable = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.CountPerUnitNumerator = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.CountPerUnitDenominator = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.CountPerUnitInvert = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.SecCountPerUnitInvert = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.SecCountPerUnitNumerator = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.SecCountPerUnitDenominator = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.PosToVelRatio = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorquePolarityReverse = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.RealUnitConversion = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.MotionProfileType = BitConverter.ToInt32(GetParam(offset, 4), 0);
				// Moves past 4 bytes that are not decoded, so the following doubles are read where
				// the subsystem placed them; without this step every later field would shift by 4
				// bytes.
				offset.Offset += 4L;
				axisConfiguration.MinimumFollowingError = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.MaximumFollowingError = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.MaximumVelocity = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.Acceleration = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.Deceleration = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.Jerk = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.Jolt = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.FeedbackDelay = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKP = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKI = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKILimitPercent = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKD = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKV = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKAA = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKAD = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKJ = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityReducedGainsDelay = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityRgFactor = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityKIStoppedOnly = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.VelocityKDUseSecondEncoder = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.VelocityMinimumOutput = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.VelocityMaximumOutput = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKP = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKI = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKILimitPercent = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKD = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKV = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKAA = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKAD = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKJ = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueReducedGainsDelay = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueRgFactor = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueKIStoppedOnly = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.TorqueKDUseSecondEncoder = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.TorqueMinimumOutput = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.TorqueMaximumOutput = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.SlaveHomeOffset = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.SlaveHomingMode = BitConverter.ToInt32(GetParam(offset, 4), 0);
				axisConfiguration.SlaveControlLimit = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				axisConfiguration.VelocityFactor = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.AccelerationFactor = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.JerkFactor = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.ModuloValue = BitConverter.ToDouble(GetParam(offset, 8), 0);
				axisConfiguration.EnableModulo = (BitConverter.ToInt32(GetParam(offset, 4), 0) == 1);
				// Reaching this delegate means the command succeeded, so the result always carries
				// errNoError.
				return new KsReturn<AxisConfiguration>(KsError.errNoError, axisConfiguration);
			}, delegate(KsError ksErr)
			{
				// On failure no fields are decoded, and the caller gets only the error code.
				return new KsReturn<AxisConfiguration>(ksErr);
			});
		}

		/// <summary>
		/// Reads the stamp with its own request and acknowledge handshake instead of LockExecute.
		/// The command block layout used here puts the function code at byte 0, the status at byte
		/// 4 and the 8-byte result at byte 8.
		/// </summary>
		internal KsReturn<ulong> GetVariableTableStamp()
		{
			// Checked before any lock is taken, so a stopped subsystem fails fast with
			// errSubsystemNotRunning.
			if (!SubsystemIsRunningInt(skipdestroy: false).Value)
			{
				return new KsReturn<ulong>(KsError.errSubsystemNotRunning);
			}
			// The lock serializes threads of this process on the command memory. The mutex wait
			// below limits the wait for the command channel to 1000 ms, after which errLinkBusy is
			// returned.
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return new KsReturn<ulong>(KsError.errLinkBusy);
				}
				try
				{
					byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctGetVariableTableStamp);
					// Clears all APISMemSize bytes first, so no parameter or result left by an
					// earlier command is read as part of this one.
					byte[] asBuffer = new byte[APISMemSize];
					CmdMemory.Seek(0L, SeekOrigin.Begin);
					CmdMemory.Write(asBuffer, 0, APISMemSize);
					CmdMemory.Seek(0L, SeekOrigin.Begin);
					CmdMemory.Write(bytes, 0, bytes.Length);
					CmdMemory.Seek(0L, SeekOrigin.Begin);
					// A zero-timeout wait returns at once. It is done before the request is
					// raised, so any signal it takes cannot be this command's acknowledgment.
					CmdAckEvt.WaitOne(0);
					CmdReqEvt.Set();
					// Waits up to 10000 ms for the acknowledgment. Each exit path in this try
					// block releases the mutex itself, including this timeout path, which returns
					// errTimeout.
					if (!CmdAckEvt.WaitOne(10000))
					{
						CmdMutex.ReleaseMutex();
						return new KsReturn<ulong>(KsError.errTimeout);
					}
					bytes = new byte[8];
					CmdMemory.Seek(8L, SeekOrigin.Begin);
					CmdMemory.Read(bytes, 0, 8);
					CmdMemory.Seek(4L, SeekOrigin.Begin);
					byte[] statusBytes = new byte[4];
					CmdMemory.Read(statusBytes, 0, 4);
					CmdMemory.Seek(0L, SeekOrigin.Begin);
					CmdMutex.ReleaseMutex();
					// The status and the stamp are returned as they were read, so a non-zero
					// status still comes back with the value at offset 8. That value is 0 unless
					// the subsystem wrote one after the clear.
					return new KsReturn<ulong>((KsError)BitConverter.ToInt32(statusBytes, 0), BitConverter.ToUInt64(bytes, 0));
				}
				catch
				{
					// Any exception during the exchange becomes errFailed after the mutex is
					// released.
					CmdMutex.ReleaseMutex();
					return new KsReturn<ulong>(KsError.errFailed);
				}
			}
		}

		/// <summary>
		/// Passes a command number and payload to the subsystem and returns its raw reply bytes.
		/// </summary>
		KsReturn<byte[]> IApiInternal.DeviceTestCommand(int Command, byte[] Data)
		{
			// Rejected before LockExecute, so a null payload never reaches shared memory.
			if (Data == null)
			{
				return new KsReturn<byte[]>(KsError.errNullParameter);
			}
			MemoryOffset offset = new MemoryOffset();
			return this.LockExecute<KsReturn<byte[]>>(KsFunctions.fctDeviceTestCommand, delegate
			{
				// The request is written as the command (4 bytes) and the payload length (4
				// bytes), then the offset moves 4 bytes further before the payload. For Command 7
				// with a 3-byte payload, that is 7, then 3, a 4-byte gap and the 3 bytes.
				SetParam(offset, BitConverter.GetBytes(Command));
				SetParam(offset, BitConverter.GetBytes(Data.Length));
				offset.Offset += 4L;
				// An empty payload writes nothing after the length, so the length of 0 describes
				// the whole payload.
				if (Data.Length != 0)
				{
					SetParam(offset, Data);
				}
			}, delegate
			{
				// The reply is read from the fixed offset 16 rather than after the request
				// parameters: a 4-byte length followed by that many bytes.
				offset.Offset = 16L;
				int length = BitConverter.ToInt32(GetParam(offset, 4), 0);
				byte[] reply = new byte[length];
				// A length of 0 returns the empty array created above without reading further.
				if (length > 0)
				{
					reply = GetParam(offset, length);
				}
				return new KsReturn<byte[]>(KsError.errNoError, reply);
			}, delegate(KsError ksErr)
			{
				return new KsReturn<byte[]>(ksErr);
			});
		}
	}
	/// <summary>
	/// Polls a shared-memory ring written by the subsystem and turns each entry into a typed
	/// mailbox message for the callback. The layout is a 4-byte write index at byte 0, then five
	/// slots of 2068 bytes from byte 8, which gives the 10348 bytes opened below (8 + 5 × 2068).
	/// </summary>
	internal class MailboxCallbackHandler
	{
		private Timer periodicTimer;

		private MailboxCallback Callback;

		private IApi Api;

		/// <summary>
		/// The next slot to consume, from 0 to 4; the ring is empty when this equals the write
		/// index in shared memory.
		/// </summary>
		private int ReadIndex;

		private RTSharedMemory Memory;

		/// <summary>
		/// Instance selects the shared memory name: 0 or less uses KsMbMemory, and a positive value
		/// such as 2 uses KsMbMemory_2.
		/// </summary>
		public MailboxCallbackHandler(IApi api, int Instance, MailboxCallback callback)
		{
			if (api == null)
			{
				throw new ArgumentNullException("api");
			}
			if (callback == null)
			{
				throw new ArgumentNullException("Callback");
			}
			this.Api = api;
			Callback = callback;
			// api is cast to this library's Api class to read its requested state. Construction is
			// refused while that state is offline, since the first tick would stop polling at once
			// anyway.
			if ((this.Api as global::RennoLix.KINGSTAR.Local.Api.Api).RequestedState == EthercatState.ecatOffline)
			{
				throw new InvalidOperationException();
			}
			// Starting at 0 means that the first tick delivers every slot from 0 up to the current
			// write index, including entries written before this handler existed.
			ReadIndex = 0;
			string suffix = "";
			if (Instance > 0)
			{
				suffix = "_" + Instance.ToString();
			}
			Memory = new RTSharedMemory(10348u, "KsMbMemory" + suffix);
			periodicTimer = new Timer(CyclicTimer_Tick);
			// The first tick runs at once and then every 1000 ms, so messages reach the callback
			// up to about a second after they are written.
			periodicTimer.Change(0, 1000);
		}

		private void CyclicTimer_Tick(object sender)
		{
			// Once the requested state is offline, the timer is disposed and polling stops for
			// good; the handler never restarts it.
			if ((Api as global::RennoLix.KINGSTAR.Local.Api.Api).RequestedState == EthercatState.ecatOffline)
			{
				periodicTimer.Dispose();
				return;
			}
			// Locking Memory keeps two ticks from draining the ring at the same time and both
			// advancing ReadIndex.
			lock (Memory)
			{
				byte[] buffer = new byte[4];
				Memory.Seek(0L, SeekOrigin.Begin);
				Memory.Read(buffer, 0, 4);
				int writeIndex = BitConverter.ToInt32(buffer, 0);
				// Consumes slots until ReadIndex catches up with the write index. A write index
				// outside 0 to 4 ends this tick without reading any slot.
				while (writeIndex != ReadIndex && writeIndex >= 0 && writeIndex < 5)
				{
					// Each slot starts at 8 + 2068 × ReadIndex with the slave id, then holds the
					// message type at +4 and the payload from +8. For ReadIndex 2 these are bytes
					// 4144, 4148 and 4152.
					Memory.Seek(8 + 2068 * ReadIndex, SeekOrigin.Begin);
					Memory.Read(buffer, 0, 4);
					int slaveId = BitConverter.ToInt32(buffer, 0);
					Memory.Seek(12 + 2068 * ReadIndex, SeekOrigin.Begin);
					Memory.Read(buffer, 0, 4);
					int messageType = BitConverter.ToInt32(buffer, 0);
					// The type 0 payload is a 16-bit error register, a one-byte error field, and
					// then 5 bytes of data at offset 19.
					if (messageType == 0)
					{
						Memory.Seek(16 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(buffer, 0, 4);
						ushort errorRegister = BitConverter.ToUInt16(buffer, 0);
						byte errorField = buffer[2];
						byte[] errorData = new byte[5];
						Memory.Seek(19 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(errorData, 0, 5);
						Callback(slaveId, new CoeEmergencyMessage(errorRegister, errorField, errorData));
					}
					// The type 1 payload has the operand at byte 16, the 16-bit type at byte 18
					// (byte 17 is not used) and the 16-bit idn at byte 20.
					if (messageType == 1)
					{
						Memory.Seek(16 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(buffer, 0, 4);
						byte operand = buffer[0];
						ushort op_type = BitConverter.ToUInt16(buffer, 2);
						Memory.Seek(20 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(buffer, 0, 4);
						ushort idn = BitConverter.ToUInt16(buffer, 0);
						Callback(slaveId, new SoeNotificationMessage(operand, op_type, idn));
					}
					// The type 2 payload holds event and error code bytes, a 16-bit idn, a 32-bit
					// data length at byte 20 and the data from byte 24. The length read from
					// memory decides how many bytes are copied.
					if (messageType == 2)
					{
						Memory.Seek(16 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(buffer, 0, 4);
						byte event2 = buffer[0];
						byte error_code = buffer[1];
						ushort idn2 = BitConverter.ToUInt16(buffer, 2);
						Memory.Seek(20 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(buffer, 0, 4);
						int dataLength = BitConverter.ToInt32(buffer, 0);
						byte[] data = new byte[dataLength];
						Memory.Seek(24 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(data, 0, dataLength);
						Callback(slaveId, new SoeSlaveInfoMessage(event2, error_code, idn2, data));
					}
					// The type 3 payload starts with a 32-bit error code at byte 16.
					if (messageType == 3)
					{
						Memory.Seek(16 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(buffer, 0, 4);
						uint error_code2 = BitConverter.ToUInt32(buffer, 0);
						// The vendor type follows the vendor id at offset 20, so the data length
						// is at 24 and the data starts at 28.
						Memory.Seek(20 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(buffer, 0, 4);
						ushort error_register = BitConverter.ToUInt16(buffer, 0);
						Memory.Seek(24 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(buffer, 0, 4);
						int errorDataLength = BitConverter.ToInt32(buffer, 0);
						byte[] error_data = new byte[errorDataLength];
						Memory.Seek(28 + 2068 * ReadIndex, SeekOrigin.Begin);
						Memory.Read(error_data, 0, errorDataLength);
						Callback(slaveId, new VoeMessage(error_code2, error_register, error_data));
					}
					// A message of any other type is skipped, but its slot is still consumed, and
					// the index wraps from 4 back to 0.
					ReadIndex++;
					if (ReadIndex >= 5)
					{
						ReadIndex = 0;
					}
				}
			}
		}
	}
}
