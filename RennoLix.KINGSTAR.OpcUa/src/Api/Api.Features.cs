/*
 * Exposes controller operations as remote method calls. Every member passes LockExecute the same
 * set of arguments: a method name string, GetNodeId, a lambda that builds the input argument
 * array, a lambda that decodes the returned output arguments, a lambda that turns a KsError into
 * the member's return type, and 0. Each decoder reads a status code from output slot 0 and casts
 * it to KsError. GetAxisConfiguration and GetFeatureStatus also unpack data from later slots. Most
 * of the logic sits in GetAxisConfiguration, which unpacks a packed byte record into an
 * AxisConfiguration field by field; the other members differ only in method name and inputs.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using Opc.Ua;
using System;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
	public partial class Api : IApi, IApiInternal
	{
		/// <summary>
		/// As an explicit IApiInternal implementation, this method can only be called through an
		/// IApiInternal reference, not directly on an Api instance.
		/// </summary>
		KsReturn<AxisConfiguration> IApiInternal.GetAxisConfiguration(int Index)
		{
			// Index is boxed as the single input argument. The last lambda builds a KsReturn that
			// holds only the error, for whenever LockExecute hands back a KsError instead of
			// running the decoder.
			return
				LockExecute
				(
					"GetAxisConfiguration",
					GetNodeId,
					() =>
						new object[] { Index },
					outputArguments =>
					{
						// Slot 0 must hold a boxed int, because unboxing any other type throws
						// InvalidCastException. Any non-zero code returns at once without reading
						// slots 1 or 3, so a failed call never yields a half-filled configuration.
						if ((int)outputArguments[0] != 0)
							return new KsReturn<AxisConfiguration>((KsError)(int)outputArguments[0]);
						// The record is created only after the status check has passed.
						AxisConfiguration axisConfiguration = new AxisConfiguration();
						// Unboxing to ulong works only if slot 1 holds a boxed ulong exactly; a
						// boxed long or uint would throw.
						axisConfiguration.TimeStamp = (ulong)outputArguments[1];
						// Slot 3 is read as a byte array with no padding: each double takes 8
						// bytes, each int 4, and each field starts right where the previous one
						// ends. For example, Interpolation fills bytes 0–7, so Alias starts at 8
						// and ControlMode at 12. BitConverter uses the local machine's byte order,
						// so the bytes must have been written in that order.
						axisConfiguration.Interpolation =   BitConverter.ToDouble((Byte[])outputArguments[3], 0);
 						axisConfiguration.Alias =           BitConverter.ToInt32 ((Byte[])outputArguments[3], 8);
						axisConfiguration.ControlMode =     BitConverter.ToInt32((Byte[])outputArguments[3], 12);
						axisConfiguration.AvailableModes =  BitConverter.ToInt32((Byte[])outputArguments[3], 16);
						// Flags are stored as 4-byte ints and become true only when the value is
						// exactly 1; 0, 2 or -1 all give false.
						axisConfiguration.HomeSwitchType =  BitConverter.ToInt32((Byte[])outputArguments[3], 20) == 1;
						axisConfiguration.HomeSwitchIndex = BitConverter.ToInt32((Byte[])outputArguments[3], 24);
						axisConfiguration.HomeSwitchOffset =BitConverter.ToInt32((Byte[])outputArguments[3], 28);
						axisConfiguration.HomeSwitchInvert= BitConverter.ToInt32((Byte[])outputArguments[3], 32) == 1;
						axisConfiguration.PositiveLimitSwitchType = BitConverter.ToInt32((Byte[])outputArguments[3], 36) == 1;
						axisConfiguration.PositiveLimitSwitchIndex = BitConverter.ToInt32((Byte[])outputArguments[3], 40);
						axisConfiguration.PositiveLimitSwitchOffset = BitConverter.ToInt32((Byte[])outputArguments[3], 44);
						axisConfiguration.PositiveLimitSwitchInvert = BitConverter.ToInt32((Byte[])outputArguments[3], 48) == 1;
						axisConfiguration.PositiveLimitSwitchEnable = BitConverter.ToInt32((Byte[])outputArguments[3], 52) == 1;
						axisConfiguration.NegativeLimitSwitchType = BitConverter.ToInt32((Byte[])outputArguments[3], 56) == 1;
						axisConfiguration.NegativeLimitSwitchIndex = BitConverter.ToInt32((Byte[])outputArguments[3], 60);
						axisConfiguration.NegativeLimitSwitchOffset = BitConverter.ToInt32((Byte[])outputArguments[3], 64);
						axisConfiguration.NegativeLimitSwitchInvert = BitConverter.ToInt32((Byte[])outputArguments[3], 68) == 1;
						axisConfiguration.NegativeLimitSwitchEnable = BitConverter.ToInt32((Byte[])outputArguments[3], 72) == 1;
						// The offsets step by field width: int at 76, then doubles at 80 (76+4)
						// and 88 (80+8), then an int again at 96 (88+8). Inserting or widening a
						// field shifts every offset after it.
						axisConfiguration.PositiveLimitSoftEnable   = BitConverter.ToInt32((Byte[])outputArguments[3], 76) == 1;
						axisConfiguration.PositiveLimitSoft = BitConverter.ToDouble((Byte[])outputArguments[3], 80);
						axisConfiguration.NegativeLimitSoft = BitConverter.ToDouble((Byte[])outputArguments[3], 88);
						axisConfiguration.NegativeLimitSoftEnable = BitConverter.ToInt32((Byte[])outputArguments[3], 96) == 1;
						axisConfiguration.PositionLagMonitoringEnable = BitConverter.ToInt32((Byte[])outputArguments[3], 100) == 1;
						axisConfiguration.CountPerUnitNumerator = BitConverter.ToDouble((Byte[])outputArguments[3], 104);
						axisConfiguration.CountPerUnitDenominator = BitConverter.ToDouble((Byte[])outputArguments[3], 112);
						axisConfiguration.CountPerUnitInvert = BitConverter.ToInt32((Byte[])outputArguments[3], 120) == 1;
						axisConfiguration.SecCountPerUnitInvert = BitConverter.ToInt32((Byte[])outputArguments[3], 124) == 1;
						axisConfiguration.SecCountPerUnitNumerator = BitConverter.ToDouble((Byte[])outputArguments[3], 128);
						axisConfiguration.SecCountPerUnitDenominator = BitConverter.ToDouble((Byte[])outputArguments[3], 136);
						axisConfiguration.PosToVelRatio = BitConverter.ToDouble((Byte[])outputArguments[3], 144);
						// Unlike the flags around it, TorquePolarityReverse keeps the raw int, so
						// every stored value passes through unchanged.
						axisConfiguration.TorquePolarityReverse = BitConverter.ToInt32((Byte[])outputArguments[3], 152);
						axisConfiguration.RealUnitConversion = BitConverter.ToInt32((Byte[])outputArguments[3], 156) == 1;
						axisConfiguration.MotionProfileType = BitConverter.ToInt32((Byte[])outputArguments[3], 160);
						// After the int at 160, this double starts at 164, which is not a multiple
						// of 8. This confirms the layout is packed, and BitConverter reads from
						// any offset without needing alignment.
						axisConfiguration.MinimumFollowingError = BitConverter.ToDouble((Byte[])outputArguments[3], 164);
						axisConfiguration.MaximumFollowingError = BitConverter.ToDouble((Byte[])outputArguments[3], 172);
						axisConfiguration.MaximumVelocity = BitConverter.ToDouble((Byte[])outputArguments[3], 180);
						axisConfiguration.Acceleration = BitConverter.ToDouble((Byte[])outputArguments[3], 188);
						axisConfiguration.Deceleration = BitConverter.ToDouble((Byte[])outputArguments[3], 196);
						axisConfiguration.Jerk =         BitConverter.ToDouble((Byte[])outputArguments[3], 204);
						axisConfiguration.Jolt =         BitConverter.ToDouble((Byte[])outputArguments[3], 212);
						axisConfiguration.FeedbackDelay = BitConverter.ToDouble((Byte[])outputArguments[3], 220);
						axisConfiguration.VelocityKP = BitConverter.ToDouble((Byte[])outputArguments[3], 228);
						axisConfiguration.VelocityKI = BitConverter.ToDouble((Byte[])outputArguments[3], 236);
						axisConfiguration.VelocityKILimitPercent = BitConverter.ToDouble((Byte[])outputArguments[3], 244);
						axisConfiguration.VelocityKD = BitConverter.ToDouble((Byte[])outputArguments[3], 252);
						axisConfiguration.VelocityKV = BitConverter.ToDouble((Byte[])outputArguments[3], 260);
						axisConfiguration.VelocityKAA = BitConverter.ToDouble((Byte[])outputArguments[3], 268);
						axisConfiguration.VelocityKAD = BitConverter.ToDouble((Byte[])outputArguments[3], 276);
						axisConfiguration.VelocityKJ = BitConverter.ToDouble((Byte[])outputArguments[3], 284);
						axisConfiguration.VelocityReducedGainsDelay = BitConverter.ToDouble((Byte[])outputArguments[3], 292);
						axisConfiguration.VelocityRgFactor = BitConverter.ToDouble((Byte[])outputArguments[3], 300);
						// These two flags follow the same equals-1 rule, sitting between the
						// velocity gain doubles ending at 300+8=308 and the output limits starting
						// at 316.
						axisConfiguration.VelocityKIStoppedOnly = BitConverter.ToInt32((Byte[])outputArguments[3], 308) == 1;
						axisConfiguration.VelocityKDUseSecondEncoder = BitConverter.ToInt32((Byte[])outputArguments[3], 312) == 1;
						axisConfiguration.VelocityMinimumOutput = BitConverter.ToDouble((Byte[])outputArguments[3], 316);
						axisConfiguration.VelocityMaximumOutput = BitConverter.ToDouble((Byte[])outputArguments[3], 324);
						axisConfiguration.TorqueKP = BitConverter.ToDouble((Byte[])outputArguments[3], 332);
						axisConfiguration.TorqueKI = BitConverter.ToDouble((Byte[])outputArguments[3], 340);
						axisConfiguration.TorqueKILimitPercent = BitConverter.ToDouble((Byte[])outputArguments[3], 348);
						axisConfiguration.TorqueKD = BitConverter.ToDouble((Byte[])outputArguments[3], 356);
						axisConfiguration.TorqueKV = BitConverter.ToDouble((Byte[])outputArguments[3], 364);
						axisConfiguration.TorqueKAA = BitConverter.ToDouble((Byte[])outputArguments[3], 372);
						axisConfiguration.TorqueKAD = BitConverter.ToDouble((Byte[])outputArguments[3], 380);
						axisConfiguration.TorqueKJ = BitConverter.ToDouble((Byte[])outputArguments[3], 388);
						axisConfiguration.TorqueReducedGainsDelay = BitConverter.ToDouble((Byte[])outputArguments[3], 396);
						axisConfiguration.TorqueRgFactor = BitConverter.ToDouble((Byte[])outputArguments[3], 404);
						axisConfiguration.TorqueKIStoppedOnly = BitConverter.ToInt32((Byte[])outputArguments[3], 412) == 1;
						axisConfiguration.TorqueKDUseSecondEncoder = BitConverter.ToInt32((Byte[])outputArguments[3], 416) == 1;
						axisConfiguration.TorqueMinimumOutput = BitConverter.ToDouble((Byte[])outputArguments[3], 420);
						axisConfiguration.TorqueMaximumOutput = BitConverter.ToDouble((Byte[])outputArguments[3], 428);
						axisConfiguration.SlaveHomeOffset = BitConverter.ToDouble((Byte[])outputArguments[3], 436);
						// SlaveHomingMode is kept as a raw int, while SlaveControlLimit right
						// after it is turned into a flag.
						axisConfiguration.SlaveHomingMode = BitConverter.ToInt32((Byte[])outputArguments[3], 444);
						axisConfiguration.SlaveControlLimit = BitConverter.ToInt32((Byte[])outputArguments[3], 448) == 1;
						axisConfiguration.VelocityFactor = BitConverter.ToDouble((Byte[])outputArguments[3], 452);
						axisConfiguration.AccelerationFactor = BitConverter.ToDouble((Byte[])outputArguments[3], 460);
						axisConfiguration.JerkFactor = BitConverter.ToDouble((Byte[])outputArguments[3], 468);
						axisConfiguration.ModuloValue = BitConverter.ToDouble((Byte[])outputArguments[3], 476);
						// This last field fills bytes 484–487, so slot 3 must be at least 488
						// bytes long. A shorter array makes BitConverter throw partway through
						// decoding, and no result is returned.
						axisConfiguration.EnableModulo = BitConverter.ToInt32((Byte[])outputArguments[3], 484) == 1;
						// The status passed here is slot 0 again, which is known to be zero on
						// this path, together with the filled record.
						return new KsReturn<AxisConfiguration>((KsError)(int)outputArguments[0], axisConfiguration);
					},
					ksErr =>
						new KsReturn<AxisConfiguration>(ksErr), 
					0);
		}

		/// <summary>
		/// Cycle is boxed as a double input. The return value is the slot-0 status code, or the
		/// KsError itself when the error lambda is used.
		/// </summary>
		public KsError SetCycleTime(double Cycle)
		{
			return LockExecute("SetCycleTime", GetNodeId, () => new object[] { Cycle },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		/// <summary>
		/// All the single-flag Enable members follow this pattern: one bool input and a status-only
		/// output. Because the error lambda returns the KsError unchanged, both paths give a plain
		/// KsError.
		/// </summary>
		public KsError EnableServerLog(bool Active)
		{
			return LockExecute("EnableServerLog", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableAutoRestart(bool Active)
		{
			return LockExecute("EnableAutoRestart", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableAutoRepair(bool Active)
		{
			return LockExecute("EnableAutoRepair", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableAutoConfig(bool Active)
		{
			return LockExecute("EnableAutoConfig", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		/// <summary>
		/// The four inputs are sent by position in the order Active, CheckStatus, MasterShift,
		/// ReferenceIndex. Reordering the array changes which remote parameter receives each value.
		/// </summary>
		public KsError ConfigureDc(bool Active, bool CheckStatus, bool MasterShift, int ReferenceIndex)
		{
			return LockExecute("ConfigureDc", GetNodeId, () => new object[] { Active, CheckStatus, MasterShift, ReferenceIndex },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableRedundancy(bool Active)
		{
			return LockExecute("EnableRedundancy", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableHotConnect(bool Active)
		{
			return LockExecute("EnableHotConnect", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		/// <summary>
		/// Feature is converted to its int value before boxing, so the remote side sees a number
		/// rather than the enum type.
		/// </summary>
		public KsReturn<double> GetFeatureStatus(KsFeature Feature)
		{
			// Slot 1 must be a boxed double, or unboxing throws InvalidCastException. The value is
			// read without checking slot 0, so a non-zero status still comes with whatever slot 1
			// holds. The error path builds a KsReturn with no value.
			return LockExecute("GetFeatureStatus", GetNodeId, () => new object[] { (int)Feature },
				outputArguments => new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]),
				ksErr => new KsReturn<double>(ksErr), 0);
		}
		/// <summary>
		/// Inputs go in the order feature number (as int), then Value as a double, matching the
		/// order GetFeatureStatus uses for the same feature index.
		/// </summary>
		public KsError SetFeatureStatus(KsFeature Feature, double Value)
		{
			return LockExecute("SetFeatureStatus", GetNodeId, () => new object[] { (int)Feature, Value },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableShutdownHandler(bool Active)
		{
			return LockExecute("EnableShutdownHandler", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		/// <summary>
		/// Mode is sent as its underlying int value, so the remote side depends on the enum's
		/// numeric values rather than their names.
		/// </summary>
		public KsError SetAxisAccessMode(KsAccessMode Mode)
		{
			return LockExecute("SetAxisAccessMode", GetNodeId, () => new object[] { (int)Mode },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableAxisInput(bool Active)
		{
			return LockExecute("EnableAxisInput", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableAxisOutput(bool Active)
		{
			return LockExecute("EnableAxisOutput", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		/// <summary>
		/// The method name string is the only thing that sets this call apart from the other
		/// single-flag members around it.
		/// </summary>
		public KsError EnableActualVelocity(bool Active)
		{
			return LockExecute("EnableActualVelocity", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableActualTorque(bool Active)
		{
			return LockExecute("EnableActualTorque", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableActualCurrent(bool Active)
		{
			return LockExecute("EnableActualCurrent", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		/// <summary>
		/// Same shape as the members above: one boxed bool, with the status from slot 0 returned as
		/// KsError.
		/// </summary>
		public KsError EnableSecondEncoder(bool Active)
		{
			return LockExecute("EnableSecondEncoder", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableTorqueOffset(bool Active)
		{
			return LockExecute("EnableTorqueOffset", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableSynchronizedControlMode(bool Active)
		{
			return LockExecute("EnableSynchronizedControlMode", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		/// <summary>
		/// Like every setter here, this reads nothing past slot 0, so extra output arguments are
		/// ignored.
		/// </summary>
		public KsError EnableFollowingError(bool Active)
		{
			return LockExecute("EnableFollowingError", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		public KsError EnableTouchProbe(bool Active)
		{
			return LockExecute("EnableTouchProbe", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
		/// <summary>
		/// The final member keeps the shared pattern: the string names the remote method, Active is
		/// the only input, and both result paths end in a KsError.
		/// </summary>
		public KsError EnableMaxTorque(bool Active)
		{
			return LockExecute("EnableMaxTorque", GetNodeId, () => new object[] { Active },
				outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr, 0);
		}
	}
}
