using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
	public partial class Motion : Base.Api.IMotion, Base.Api.IMotionInternal
	{
		#region (Internal Methods) IMotion Members.

		/// <summary>
		/// Set Axis Torque.
		/// </summary>
		/// <param name="Index">Axis index.</param>
		/// <param name="Torque">Torque value.</param>
		/// <returns>KsError</returns>
		public Base.KsError SetAxisTorque(int Index, double Torque)
		{
			// Output 0 is always the KsError code. The last delegate maps a failure raised by
			// LockExecute itself into the same return type.
			return _api.LockExecute<Base.KsError>("SetAxisTorque", GetNodeId,
				() => new object[] { Index, Torque },
				(outputArguments) => { return (Base.KsError)((int)outputArguments[0]); },
				(Base.KsError ksErr) => ksErr);
		}

		/// <summary>
		/// Gets Axis Torque offset.
		/// </summary>
		/// <param name="Index">Axis to get status.</param>
		/// <returns>Offset value of Torque in the axes specified.</returns>
		public Base.Api.KsReturn<double> GetAxisTorqueOffset(int Index)
		{
			return _api.LockExecute<Base.Api.KsReturn<double>>("GetAxisTorqueOffset", GetNodeId,
				() => new object[] { Index },
				(outputArguments) => { return new Base.Api.KsReturn<double>((Base.KsError)((int)outputArguments[0]), (double)outputArguments[1]); },
				(Base.KsError ksErr) => new Base.Api.KsReturn<double>(ksErr));
		}

		/// <summary>
		/// Sets Axis Torque offset.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <param name="Torque">Torque offset.</param>
		/// <returns>KsError</returns>
		public Base.KsError SetAxisTorqueOffset(int Index, double Torque)
		{
			return _api.LockExecute<Base.KsError>("SetAxisTorqueOffset", GetNodeId,
				() => new object[] { Index, Torque },
				(outputArguments) => { return (Base.KsError)((int)outputArguments[0]); },
				(Base.KsError ksErr) => ksErr);
		}

		/// <summary>
		/// Gets Axis Following Error.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <param name="Source">Source.</param>
		/// <returns>Returns the following error value.</returns>
		public Base.Api.KsReturn<double> GetAxisFollowingError(int Index, Base.McSource Source)
		{
			return _api.LockExecute<Base.Api.KsReturn<double>>("GetAxisFollowingError", GetNodeId,
				() => new object[] { Index, (int)Source },
				(outputArguments) => { return new Base.Api.KsReturn<double>((Base.KsError)((int)outputArguments[0]), (double)outputArguments[1]); },
				(Base.KsError ksErr) => new Base.Api.KsReturn<double>(ksErr));
		}

		/// <summary>
		/// Gets Axis Digital Input value.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <param name="InputNumber">Input number.</param>
		/// <returns>Returns the digital input value.</returns>
		public Base.Api.KsReturn<bool> GetAxisDigitalInput(int Index, int InputNumber)
		{
			return _api.LockExecute<Base.Api.KsReturn<bool>>("GetAxisDigitalInput", GetNodeId,
				() => new object[] { Index, InputNumber },
				(outputArguments) => { return new Base.Api.KsReturn<bool>((Base.KsError)((int)outputArguments[0]), (bool)outputArguments[1]); },
				(Base.KsError ksErr) => new Base.Api.KsReturn<bool>(ksErr));
		}

		/// <summary>
		/// Gets Axis Digital Output value.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <param name="OutputNumber">Output number.</param>
		/// <returns>Returns the digital output value.</returns>
		public Base.Api.KsReturn<bool> GetAxisDigitalOutput(int Index, int OutputNumber)
		{
			return _api.LockExecute<Base.Api.KsReturn<bool>>("GetAxisDigitalOutput", GetNodeId,
				() => new object[] { Index, OutputNumber },
				(outputArguments) => { return new Base.Api.KsReturn<bool>((Base.KsError)((int)outputArguments[0]), (bool)outputArguments[1]); },
				(Base.KsError ksErr) => new Base.Api.KsReturn<bool>(ksErr));
		}
		/// <summary>
		/// Sets the Axis Digital Output value.
		/// </summary>
		/// <param name="Index">Axis to get status.</param>
		/// <param name="OutputNumber">Index of the digital output (0-31).</param>
		/// <param name="Value">Value of the digital output.</param>
		/// <param name="ExecutionMode">Execution Mode of this command.</param>
		/// <returns>KsCommandStatus</returns>
		public Base.Api.KsCommandStatus SetAxisDigitalOutput(int Index, int OutputNumber, bool Value, Base.McExecutionMode ExecutionMode)
		{
			return _api.LockExecute<Base.Api.KsCommandStatus>("SetAxisDigitalOutput", GetNodeId,
				() => new object[] { Index, OutputNumber, Value, (int)ExecutionMode },
				(outputArguments) =>
				{
					return _api.ParseCommandStatus(outputArguments);
				},
				(Base.KsError ksErr) => new Base.Api.KsCommandStatus(ksErr));
		}

		/// <summary>
		/// Gets the Axis status.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <returns>Returns the axis state.</returns>
		public Base.Api.KsReturn<Base.AxisState> GetAxisState(int Index)
		{
			return _api.LockExecute<Base.Api.KsReturn<Base.AxisState>>("GetAxisState", GetNodeId,
				() => new object[] { Index },
				(outputArguments) => { return new Base.Api.KsReturn<Base.AxisState>((Base.KsError)((int)outputArguments[0]), (Base.AxisState)((int)outputArguments[1])); },
				(Base.KsError ksErr) => new Base.Api.KsReturn<Base.AxisState>(ksErr));
		}
		
		/// <summary>
		/// Gets a set of Axis status.
		/// </summary>
		/// <param name="Indexes">Array with axis number.</param>
		/// <returns>Returns a set of AxisStatus structure.</returns>
		public Base.Api.KsReturn<Base.Api.AxisStatus[]> GetAxesStatus(int[] Indexes)
		{
			// A null array is reported as McParAxisInvalid, while an empty one gets a separate
			// KSNotAllowed code. Neither case calls the server.
			if (Indexes == null)
			{
				return new Base.Api.KsReturn<Base.Api.AxisStatus[]>(Base.KsError.errNullParameter);
			}

			if (Indexes.Length == 0)
			{
				return new Base.Api.KsReturn<Base.Api.AxisStatus[]>(Base.KsError.errWrongParameter);
			}

			return _api.LockExecute<Base.Api.KsReturn<Base.Api.AxisStatus[]>>("GetAxesStatus", GetNodeId,
				() => new object[] { Indexes },
				(outputArguments) =>
				{
					// A non-OK code returns before the array in output 1 is touched, so the caller
					// only ever gets the error code and no status array.
					if ((int)outputArguments[0] != (int)Base.KsError.errNoError)
					{
						return new Base.Api.KsReturn<Base.Api.AxisStatus[]>((Base.KsError)((int)outputArguments[0]));
					}

					// Each status record is a fixed-layout byte block decoded with BitConverter in
					// the host's byte order. The layout is: three Int32 values at offsets 0, 4 and
					// 8; single-byte flags at 12 to 22, where only the value 1 reads as true; byte
					// 23 is skipped; a UInt16 at 24; twelve doubles from 26 to 105; and two UInt32
					// values at 106 and 110. That makes each record at least 114 bytes, and a
					// shorter record throws.
					Base.Api.AxisStatus[] axisStatus = new Base.Api.AxisStatus[((byte[][])outputArguments[1]).Length];
					for (int i = 0; i < axisStatus.Length; i++)
					{
						axisStatus[i] = new Base.Api.AxisStatus();
						axisStatus[i].State = (Base.AxisState)BitConverter.ToInt32(((byte[][])outputArguments[1])[i], 0);
						axisStatus[i].Motion = (Base.McMotionState)BitConverter.ToInt32(((byte[][])outputArguments[1])[i], 4);
						axisStatus[i].Direction = (Base.McDirection)BitConverter.ToInt32(((byte[][])outputArguments[1])[i], 8);
						// Flags are compared with 1 rather than tested for nonzero, so any other
						// byte value decodes as false.
						axisStatus[i].HomeAbsSwitch = (((byte[][])outputArguments[1])[i][12] == 1);
						axisStatus[i].LimitSwitchPositive = (((byte[][])outputArguments[1])[i][13] == 1);
						axisStatus[i].LimitSwitchNegative = (((byte[][])outputArguments[1])[i][14] == 1);
						axisStatus[i].Simulation = (((byte[][])outputArguments[1])[i][15] == 1);
						axisStatus[i].CommunicationReady = (((byte[][])outputArguments[1])[i][16] == 1);
						axisStatus[i].ReadyForPowerOn = (((byte[][])outputArguments[1])[i][17] == 1);
						axisStatus[i].PowerOn = (((byte[][])outputArguments[1])[i][18] == 1);
						axisStatus[i].IsHomed = (((byte[][])outputArguments[1])[i][19] == 1);
						axisStatus[i].Warning = (((byte[][])outputArguments[1])[i][20] == 1);
						axisStatus[i].PowerOnPositive = (((byte[][])outputArguments[1])[i][21] == 1);
						axisStatus[i].PowerOnNegative = (((byte[][])outputArguments[1])[i][22] == 1);
						axisStatus[i].MotionError = BitConverter.ToUInt16(((byte[][])outputArguments[1])[i], 24);
						// The doubles start at offset 26, which is not 8-byte aligned. Each one
						// sits 8 bytes after the one before, so 26, 34, 42 and on up to 98.
						axisStatus[i].PositionActualValue = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 26);
						axisStatus[i].PositionSecondValue = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 34);
						axisStatus[i].PositionSetValue = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 42);
						axisStatus[i].PositionCommandValue = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 50);
						axisStatus[i].VelocityActualValue = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 58);
						axisStatus[i].VelocitySetValue = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 66);
						axisStatus[i].TorqueActualValue = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 74);
						axisStatus[i].TorqueSetValue = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 82);
						axisStatus[i].FollowingError = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 90);
						axisStatus[i].ActualCurrent = BitConverter.ToDouble(((byte[][])outputArguments[1])[i], 98);
						// The input and output bitmasks are unsigned 32-bit values at 106 and 110.
						// An added field would shift these offsets and the record's minimum
						// length.
						axisStatus[i].DigitalInputs = BitConverter.ToUInt32(((byte[][])outputArguments[1])[i], 106);
						axisStatus[i].DigitalOutputs = BitConverter.ToUInt32(((byte[][])outputArguments[1])[i], 110);
					}
					// This point is reached only when the code is Ks_OK, so the error passed here
					// is always Ks_OK.
					return new Base.Api.KsReturn<Base.Api.AxisStatus[]>((Base.KsError)((int)outputArguments[0]), axisStatus);
				},
				(Base.KsError ksErr) => new Base.Api.KsReturn<Base.Api.AxisStatus[]>(ksErr));
		}

		/// <summary>
		/// Gets Axis motion state.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <returns>Returns an object that encapsulates the motion state and the direction of the axis.</returns>
		public Base.Api.KsReturn<Base.Api.McStateDirection> GetAxisMotionState(int Index)
		{
			return _api.LockExecute<Base.Api.KsReturn<Base.Api.McStateDirection>>("GetAxisMotionState", GetNodeId,
				() => new object[] { Index },
				(outputArguments) =>
				{
					// Outputs 1 and 2 are cast unconditionally. The server is assumed to fill them
					// even when output 0 carries an error code.
					Base.Api.McStateDirection tmpMotionState = new Base.Api.McStateDirection();
					tmpMotionState.State = (Base.McMotionState)((int)outputArguments[1]);
					tmpMotionState.Direction = (Base.McDirection)((int)outputArguments[2]);
					return new Base.Api.KsReturn<Base.Api.McStateDirection>((Base.KsError)((int)outputArguments[0]), tmpMotionState);
				},
				(Base.KsError ksErr) => new Base.Api.KsReturn<Base.Api.McStateDirection>(ksErr));
		}

		/// <summary>
		/// Gets Axis information.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <returns>Returns the axis information.</returns>
		public Base.Api.KsReturn<Base.Api.McAxisInfo> GetAxisInfo(int Index)
		{
			return _api.LockExecute<Base.Api.KsReturn<Base.Api.McAxisInfo>>("GetAxisInfo", GetNodeId,
				() => new object[] { Index },
				(outputArguments) =>
				{
					// Outputs 1 to 9 are read in a fixed order, and each is cast straight to bool.
					// A missing argument or one of a different type throws.
					Base.Api.McAxisInfo tmpAxisInfo = new Base.Api.McAxisInfo();
					tmpAxisInfo.HomeAbsSwitch = (bool)outputArguments[1];
					tmpAxisInfo.LimitSwitchPos = (bool)outputArguments[2];
					tmpAxisInfo.LimitSwitchNeg = (bool)outputArguments[3];
					tmpAxisInfo.Simulation = (bool)outputArguments[4];
					tmpAxisInfo.CommunicationReady = (bool)outputArguments[5];
					tmpAxisInfo.ReadyForPowerOn = (bool)outputArguments[6];
					tmpAxisInfo.PowerOn = (bool)outputArguments[7];
					tmpAxisInfo.IsHomed = (bool)outputArguments[8];
					tmpAxisInfo.AxisWarning = (bool)outputArguments[9];
					return new Base.Api.KsReturn<Base.Api.McAxisInfo>((Base.KsError)((int)outputArguments[0]), tmpAxisInfo);
				},
				(Base.KsError ksErr) => new Base.Api.KsReturn<Base.Api.McAxisInfo>(ksErr));
		}
		/// <summary>
		/// Gets Axis error code.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <returns>Axis error code.</returns>
		public Base.Api.KsReturn<UInt16> GetAxisError(int Index)
		{
			return _api.LockExecute<Base.Api.KsReturn<UInt16>>("GetAxisError", GetNodeId,
				() => new object[] { Index },
				(outputArguments) => { return new Base.Api.KsReturn<UInt16>((Base.KsError)((int)outputArguments[0]), (UInt16)outputArguments[1]); },
				(Base.KsError ksErr) => new Base.Api.KsReturn<UInt16>(ksErr));
		}

		/// <summary>
		/// Resets the specified axis.<para />
		/// It make a reset in the axis errors.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <returns>Returns a KsCommandStatus value.</returns>
		public Base.Api.KsCommandStatus ResetAxis(int Index)
		{
			return _api.LockExecute<Base.Api.KsCommandStatus>("ResetAxis", GetNodeId,
				() => new object[] { Index },
				(outputArguments) =>
				{
					return _api.ParseCommandStatus(outputArguments);
				},
				(Base.KsError ksErr) => new Base.Api.KsCommandStatus(ksErr));
		}

		/// <summary>
		/// Enables or disables the feedback loop.<para />
		/// The function PowerAxis enables or disables the drive's feedback loop and therefore allows a movement influenced byexternal forces.
		/// </summary>
		/// <param name="Index">Axis number.</param>
		/// <param name="Enable">Enables or disables the power on the axis.</param>
		/// <param name="EnablePositiveDirection">Enables motion in the positive direction.</param>
		/// <param name="EnableNegativeDirection">Enables motion in the negative direction.</param>
		/// <returns>Returns KsCommandStatus value.</returns>
		public Base.Api.KsCommandStatus PowerAxis(int Index, bool Enable, bool EnablePositiveDirection, bool EnableNegativeDirection)
		{
			return _api.LockExecute<Base.Api.KsCommandStatus>("PowerAxis", GetNodeId,
				() => new object[] { Index, Enable, EnablePositiveDirection, EnableNegativeDirection },
				(outputArguments) =>
				{
					return _api.ParseCommandStatus(outputArguments);
				},
				(Base.KsError ksErr) => new Base.Api.KsCommandStatus(ksErr));
		}

		/// <summary>
		/// Enables position acquisition using a trigger signal.<para />
		/// Touch probe is a mechanism that allows a position to be acquired when a trigger occurs.
		/// </summary>
		/// <param name="Index">Axis to get status.</param>
		/// <param name="TriggerInput">Input that enables the appliance to convert into a faithful activated or trip conditions compared to tripping source.</param>
		/// <param name="WindowOnly">"true" indicates that the probe trigger will be enabled while axis position is within the specified firstPosition lastPosisiton window. "false" indicates the Touch Probe trigger will be enabled regardless of the axis position.</param>
		/// <param name="firstPosition">First position for the time window.</param>
		/// <param name="lastPosition">Last position for the time window.</param>
		/// <returns>Returns the command status with the acquired value.</returns>
		public Base.Api.KsCommandStatus<double> SetAxisTouchProbe(int Index, Base.McProbeTrigger TriggerInput, bool WindowOnly, double firstPosition, double lastPosition)
		{
			return _api.LockExecute<Base.Api.KsCommandStatus<double>>("SetAxisTouchProbe", GetNodeId,
				() => new object[] { Index, WindowOnly, firstPosition, lastPosition, TriggerInput.TouchProbeId, TriggerInput.Software, TriggerInput.Edge, TriggerInput.IndexPulse,
					TriggerInput.AxisSwitch, TriggerInput.Index, TriggerInput.Offset },
				(outputArguments) =>
				{
					// The acquired position is read from output argument 11. The outputs before it
					// are the ones the shared command-status parser consumes.
					return new Base.Api.KsCommandStatus<double>(_api.ParseCommandStatus(outputArguments)) { Value = (double)outputArguments[11] };
				},
				(Base.KsError ksErr) => new Base.Api.KsCommandStatus<double>(ksErr));
		}

		/// <summary>
		/// Enable one or more switches according to the actual position of the Master axis.<para />
		/// The camming start and camm duration is defined by the IntervalType, Interval, DurationType and Duration parameter.
		/// </summary>
		/// <param name="Index">Axis to get status.</param>
		/// <param name="Switches">Array of switches (McCamSwitch struct) settings.</param>
		/// <param name="Outputs">Array of outputs (McOutput struct) settings.</param>
		/// <param name="Tracks">Array of tracks (McTrack struct) settings.</param>
		/// <param name="EnableMask">Mask of switches to be enabled. E.g.: Bit0 = 1 Switch 0 is enabled Bit1 = 0 Switch 1 is enabled . 1st switch is LSB; max. 32 switches can be operated within one function call.</param>
		/// <param name="ValueSource">Defines position setpoints or actual value is used as an input to the cam switch interval.</param>
		/// <returns>Returns a KsCommandStatus value.</returns>
		public Base.Api.KsCommandStatus SetAxisCamSwitch(int Index, Base.McCamSwitch[] Switches, Base.McOutput[] Outputs, Base.McTrack[] Tracks, UInt32 EnableMask, Base.McSource ValueSource)
		{
			// All argument checks happen before the call, so a null array or a null element
			// returns an error without contacting the server.
			if (Switches == null || Outputs == null || Tracks == null)
			{
				return new Base.Api.KsCommandStatus(Base.KsError.errNullParameter);
			}

			// Outputs and tracks must pair one-to-one, because the packing below indexes both with
			// the same loop.
			if (Tracks.Length != Outputs.Length)
			{
				return new Base.Api.KsCommandStatus(Base.KsError.errWrongParameter);
			}

			for (int i = 0; i < Switches.Length; i++)
			{
				if (Switches[i] == null)
				{
					return new Base.Api.KsCommandStatus(Base.KsError.errNullParameter);
				}
			}

			// This loop covers Outputs as well, since its length is equal to Tracks.Length after
			// the check above.
			for (int i = 0; i < Tracks.Length; i++)
			{
				if (Outputs[i] == null || Tracks[i] == null)
				{
					return new Base.Api.KsCommandStatus(Base.KsError.errNullParameter);
				}
			}

			return _api.LockExecute<Base.Api.KsCommandStatus>("SetAxisCamSwitch", GetNodeId,
				() =>
				{
					// The argument order here has to match the server method's input arguments.
					// Switches, outputs and tracks are each preceded by their count.
					Object[] tmpArgs = new Object[8];
					tmpArgs[0] = Index;
					tmpArgs[1] = Switches.Length;
					// Each switch is packed into a 36-byte block in the host's byte order.
					// TrackNumber goes at 0, FirstOnPosition at 4 and LastOnPosition at 12, then
					// AxisDirection, CamSwitchMode and Duration at 20, 24 and 28. The block size
					// and these offsets assume the field types give byte lengths that fit within
					// 36, so changing a field type means changing this layout too.
					tmpArgs[2] = new byte[Switches.Length][];
					for (int i = 0; i < Switches.Length; i++)
					{
						((byte[][])tmpArgs[2])[i] = new byte[36];
						BitConverter.GetBytes(Switches[i].TrackNumber).CopyTo(((byte[][])tmpArgs[2])[i], 0);
						BitConverter.GetBytes(Switches[i].FirstOnPosition).CopyTo(((byte[][])tmpArgs[2])[i], 4);
						BitConverter.GetBytes(Switches[i].LastOnPosition).CopyTo(((byte[][])tmpArgs[2])[i], 12);
						BitConverter.GetBytes(Switches[i].AxisDirection).CopyTo(((byte[][])tmpArgs[2])[i], 20);
						BitConverter.GetBytes(Switches[i].CamSwitchMode).CopyTo(((byte[][])tmpArgs[2])[i], 24);
						BitConverter.GetBytes(Switches[i].Duration).CopyTo(((byte[][])tmpArgs[2])[i], 28);
					}
					tmpArgs[3] = Tracks.Length;
					// Outputs and tracks are sent as two parallel arrays of equal length, indexed
					// together. Element i of the outputs pairs with element i of the tracks, which
					// is why unequal lengths are rejected up front.
					tmpArgs[4] = new byte[Tracks.Length][];
					tmpArgs[5] = new byte[Tracks.Length][];
					for (int i = 0; i < Tracks.Length; i++)
					{
						((byte[][])tmpArgs[4])[i] = new byte[10];
						((byte[][])tmpArgs[4])[i][0] = Outputs[i].Axis ? (byte)1 : (byte)0;
						BitConverter.GetBytes(Outputs[i].Index).CopyTo(((byte[][])tmpArgs[4])[i], 2);
						BitConverter.GetBytes(Outputs[i].Offset).CopyTo(((byte[][])tmpArgs[4])[i], 6);

						((byte[][])tmpArgs[5])[i] = new byte[24];
						BitConverter.GetBytes(Tracks[i].OnCompensation).CopyTo(((byte[][])tmpArgs[5])[i], 0);
						BitConverter.GetBytes(Tracks[i].OffCompensation).CopyTo(((byte[][])tmpArgs[5])[i], 8);
						BitConverter.GetBytes(Tracks[i].Hysteresis).CopyTo(((byte[][])tmpArgs[5])[i], 16);
					}
					tmpArgs[6] = EnableMask;
					tmpArgs[7] = (int)ValueSource;
					return tmpArgs;
				},
				(outputArguments) =>
				{
					return _api.ParseCommandStatus(outputArguments);
				},
				(Base.KsError ksErr) => new Base.Api.KsCommandStatus(ksErr));
		}

		/// <summary>
		/// Enable a cyclic output according to the actual position of the Master axis.<para />
		/// The camming start and camm duration is defined by the IntervalType, Interval, DurationType and Duration parameter.
		/// </summary>
		/// <param name="Index">Axis to get status.</param>
		/// <param name="Output">Structure with output values.</param>
		/// <param name="StartPosition">Lower Bound of Cyclic cam Switch, higher bound is: StartPosition + CyclicSwitch.LastOnPosition + Interval.</param>
		/// <param name="CyclicSwitch">Switch definition.</param>
		/// <param name="IntervalType">Cycle type.</param>
		/// <param name="Interval">Cycle length.</param>
		/// <param name="DurationType">Duration type.</param>
		/// <param name="Duration">Duration length.</param>
		/// <param name="ValueSource">Defines position setpoints or actual value is used as an input to the cam switch interval.</param>
		/// <returns>Returns a KsCommandStatus value.</returns>
		public Base.Api.KsCommandStatus SetAxisCyclicSwitch(int Index, Base.McOutput Output, double StartPosition, Base.McCamSwitch CyclicSwitch, Base.McLengthType IntervalType, double Interval, Base.McLengthType DurationType, double Duration, Base.McSource ValueSource)
		{
			if (Output == null || CyclicSwitch == null)
			{
				return new Base.Api.KsCommandStatus(Base.KsError.errNullParameter);
			}

			return _api.LockExecute<Base.Api.KsCommandStatus>("SetAxisCyclicSwitch", GetNodeId,
				() => new object[] { Index, Output.Axis, Output.Index, Output.Offset, StartPosition,
					CyclicSwitch.TrackNumber, CyclicSwitch.FirstOnPosition, CyclicSwitch.LastOnPosition, CyclicSwitch.AxisDirection, CyclicSwitch.CamSwitchMode, CyclicSwitch.Duration,
					(int)IntervalType, Interval, (int)DurationType, Duration, (int)ValueSource },
				(outputArguments) =>
				{
					return _api.ParseCommandStatus(outputArguments);
				},
				(Base.KsError ksErr) => new Base.Api.KsCommandStatus(ksErr));
		}
		/// <summary>
		/// Releases the band from an axle.
		/// </summary>
		/// <param name="Index">Axis to get status.</param>
		/// <returns>Returns a KsError value.</returns>
		public Base.KsError ReleaseAxis(int Index)
		{
			return _api.LockExecute<Base.KsError>("ReleaseAxis", GetNodeId,
				() => new object[] { Index },
				(outputArguments) => { return (Base.KsError)((int)outputArguments[0]); },
				(Base.KsError ksErr) => ksErr);
		}
		#endregion
	}
}
