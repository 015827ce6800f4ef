/*
 * Builds a SubsystemData snapshot from the current configuration settings, reading the ConfigValue
 * of each setting. ToSubsystemData first creates the object with subsystem-level values. It then
 * attaches axis and I/O module lists, orders both by module Index, and adds one cam table per cam
 * object. Axes and I/O modules share loadModuleConfigToData for their common module fields, and
 * the axis path adds unit, limit-switch, motion-profile and PID data through small static
 * converters. The injected dependencies are only read, and each call builds a new object graph.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
	public class ConfigToData : IConfigToData
	{
		/// <summary>
		/// Sources read on every ToSubsystemData call: slave collections, subsystem settings and
		/// cam objects.
		/// </summary>
		private readonly ISlaves _slaves;
		private readonly ISubsystemConfig _subsystemConfig;
		private readonly ICamObjectRepository _camObjectRepository;

		public ConfigToData(ISlaves slaves, ISubsystemConfig subsystemConfig, ICamObjectRepository camObjectRepository)
		{
			_slaves = slaves;
			_subsystemConfig = subsystemConfig;
			_camObjectRepository = camObjectRepository;
		}

		/// <summary>
		/// Every call converts the configuration again, so the result reflects whatever ConfigValue
		/// each setting holds at call time.
		/// </summary>
		public SubsystemData ToSubsystemData()
		{
			// The base object has to exist first because the following lines assign the list
			// properties onto it.
			var subsystemData = toSubsystemData(_subsystemConfig);

			// Axes come from the observable Axes collection, but I/O modules come from
			// GetIoConfigs.
			subsystemData.Axes = toAxisDataList(_slaves.Axes);
			subsystemData.GalvoDor = toIoDataList(_slaves.GetIoConfigs());

			// Orders each list by the Index copied in loadModuleConfigToData, so the result does
			// not depend on source order; for example, axes with Index 2, 0, 1 come out as 0, 1,
			// 2.
			subsystemData.Axes.SortInnerItems(a => a.Index);
			subsystemData.GalvoDor.SortInnerItems(a => a.Index);

			// Produces one entry per cam object, in repository order, from its profile's Create
			// result.
			subsystemData.CamTables = _camObjectRepository.CamObjects.Select(a => a.CamProfile.Create()).ToList();

			return subsystemData;
		}

		/// <summary>
		/// Fills the shared module fields, then adds the two I/O lengths; empty input yields an
		/// empty list.
		/// </summary>
		private static List<IoModuleData> toIoDataList(IEnumerable<IIoConfig> ioModules)
		{
			var list = new List<IoModuleData>();
			foreach (var io in ioModules)
			{
				var data = new IoModuleData();

				loadModuleConfigToData(io, data);

				data.InputLength = io.InputLength.ConfigValue;
				data.OutputLength = io.OutputLength.ConfigValue;

				list.Add(data);
			}
			return list;
		}

		/// <summary>
		/// Each AxisCamp supplies two sources: the axis model for the control mode and the axis
		/// configuration for everything else.
		/// </summary>
		private static List<AxisData> toAxisDataList(IEnumerable<AxisCamp> axes)
		{
			var list = new List<AxisData>();
			foreach (var axis in axes)
			{
				var data = new AxisData();

				// The initial control mode is the model's current ControlMode, not a configuration
				// setting.
				data.InitialControlMode = axis.Axis.ControlMode;

				loadAxisConfigToData(axis.AxisConfig, data);

				list.Add(data);
			}
			return list;
		}

		/// <summary>
		/// Writes the common module fields before the axis-specific ones onto the same AxisData
		/// instance.
		/// </summary>
		private static void loadAxisConfigToData(IAxisConfig axisConfig, AxisData axisData)
		{
			loadModuleConfigToData(axisConfig, axisData);

			axisData.Resolution = axisConfig.Resolution.ConfigValue;

			// The axis unit and the second encoder use the same numerator, denominator and invert
			// conversion.
			axisData.Unit = toUnitConversionData(axisConfig.Unit);
			axisData.SecondEncoder = toUnitConversionData(axisConfig.SecondEncoder);

			axisData.UnitConversion = axisConfig.UnitConversion.ConfigValue;
			axisData.PosToVelRatio = axisConfig.PosToVelRatio.ConfigValue;
			axisData.TorqueReverse = axisConfig.TorqueReverse.ConfigValue;

			axisData.EnableNegativeSoftLimit = axisConfig.EnableNegativeSoftLimit.ConfigValue;
			axisData.EnablePositiveSoftLimit = axisConfig.EnablePositiveSoftLimit.ConfigValue;

			axisData.NegativeLimit = toSwitchData(axisConfig.NegativeLimit);
			axisData.NegativeSoftLimit = axisConfig.NegativeSoftLimit.ConfigValue;

			axisData.PositiveLimit = toSwitchData(axisConfig.PositiveLimit);
			axisData.PositiveSoftLimit = axisConfig.PositiveSoftLimit.ConfigValue;

			axisData.HomeSwitch = toSwitchData(axisConfig.HomeSwitch);

			// The minimum and maximum following-error settings are passed separately and land in
			// MinimumFollowingError and MaximumFollowingError.
			axisData.MotionProfile = toMotionProfileData(axisConfig, axisConfig.MotionProfileMinimumFollowingError, axisConfig.MotionProfileMaximumFollowingError);
			axisData.FeedbackDelay = axisConfig.FeedbackDelay.ConfigValue;

			// The maximum is passed before the minimum, matching the helper's parameter order.
			axisData.TorquePid = toPidPidData(axisConfig.TorquePid, axisConfig.TorquePidMaximumOutput, axisConfig.TorquePidMinimumOutput);

			axisData.VelocityPid = toPidPidData(axisConfig.VelocityPid, axisConfig.VelocityPidMaximumOutput, axisConfig.VelocityPidMinimumOutput);

			axisData.SlaveHomingMode = axisConfig.SlaveHomingMode.ConfigValue;
			axisData.SlaveHomeOffset = axisConfig.SlaveHomeOffset.ConfigValue;
		}

		/// <summary>
		/// Shared by axes and I/O modules, and builds new lists by converting the input, output and
		/// SDO init entries one by one.
		/// </summary>
		private static void loadModuleConfigToData(IModuleConfig module, ModuleData moduleData)
		{
			moduleData.InputVariables = module.InputVariables.Select(a => toInputOutputVarData(a)).ToList();

			moduleData.OutputVariables = module.OutputVariables.Select(a => toInputOutputVarData(a)).ToList();

			moduleData.SdoInitCommands = module.SdoInitCommands.Select(a => toSdoInitCommandData(a)).ToList();

			moduleData.Index = module.Index.ConfigValue;
			moduleData.CustomName = module.CustomName.ConfigValue;
			moduleData.IsIncludedForExport = module.IsIncludedForExport.ConfigValue;
			moduleData.Alias = module.Alias.ConfigValue;
			moduleData.Name = module.Name.ConfigValue;
			moduleData.ProductCode = module.ProductCode.ConfigValue;
			moduleData.RevisionNumber = module.RevisionNumber.ConfigValue;
			moduleData.SerialNumber = module.SerialNumber.ConfigValue;
			moduleData.VendorId = module.VendorId.ConfigValue;

			moduleData.SlaveId = module.SlaveId.ConfigValue;
			moduleData.SlotId = module.SlotId.ConfigValue;
			moduleData.AliasAddress = module.AliasAddress.ConfigValue;
		}

		/// <summary>
		/// Gains come from the PidConfig, but the output limits come from the axis-level settings
		/// passed in.
		/// </summary>
		private static PidData toPidPidData(PidConfig pid, Setting<double> maximumOutput, Setting<double> minimumOutput)
		{
			return new PidData
			{
				KAA = pid.KAA.ConfigValue,
				KAD = pid.KAD.ConfigValue,
				KD = pid.KD.ConfigValue,
				KDUseSecondEncoder = pid.KDUseSecondEncoder.ConfigValue,
				KILimitPercent = pid.KILimitPercent.ConfigValue,
				KI = pid.KI.ConfigValue,
				KIStoppedOnly = pid.KIStoppedOnly.ConfigValue,
				KJ = pid.KJ.ConfigValue,
				MaximumOutput = maximumOutput.ConfigValue,
				MinimumOutput = minimumOutput.ConfigValue,
				KP = pid.KP.ConfigValue,
				ReducedGainsDelay = pid.ReducedGainsDelay.ConfigValue,
				RgFactor = pid.RgFactor.ConfigValue,
				KV = pid.KV.ConfigValue
			};
		}

		/// <summary>
		/// Reads the axis-level MotionProfile* settings, and ProfileType is unwrapped with .Value.
		/// </summary>
		private static MotionProfileData toMotionProfileData(IAxisConfig axis, Setting<double> intargetRange, Setting<double> maxPositionLag)
		{
			return new MotionProfileData
			{
				Acceleration = axis.MotionProfileAcceleration.ConfigValue,
				Deceleration = axis.MotionProfileDeceleration.ConfigValue,
				Jerk = axis.MotionProfileJerk.ConfigValue,
				Jolt = axis.MotionProfileJolt.ConfigValue,
				MaximumVelocity = axis.MotionProfileMaximumVelocity.ConfigValue,
				ProfileType = axis.MotionProfileType.ConfigValue.Value,
				MinimumFollowingError = intargetRange.ConfigValue,
				MaximumFollowingError = maxPositionLag.ConfigValue
			};
		}

		private static SwitchData toSwitchData(SwitchConfig sensor)
		{
			var sensorData = new SwitchData
			{
				BitOffset = sensor.BitOffset.ConfigValue,
				Enabled = sensor.Enabled.ConfigValue,
				Invert = sensor.Invert.ConfigValue
			};

			// Module data is attached only when this flag is set; otherwise the code leaves Module
			// unassigned.
			if (sensor.IsModuleSettingExist.ConfigValue)
				sensorData.Module = new SwitchModuleData
				{
					Index = sensor.Index.ConfigValue,
					ModuleType = sensor.ModuleType.ConfigValue.Value,
				};
			return sensorData;
		}

		private static UnitConversion toUnitConversionData(UnitConfig unit)
		{
			return new UnitConversion
			{
				Numerator = unit.Numerator.ConfigValue,
				Denominator = unit.Denominator.ConfigValue,
				Invert = unit.Invert.ConfigValue,
			};
		}

		/// <summary>
		/// The type string is converted through ByName to ProjectLoader.SdoDataType, and the
		/// initial value comes from GetInitialValueForData.
		/// </summary>
		private static SdoInitCommandData toSdoInitCommandData(ISdoInitCommand cmd)
		{
			return new SdoInitCommandData
			{
				Title = cmd.Title,
				Type = cmd.Type.ByName<global::RennoLix.KINGSTAR.ProjectLoader.SdoDataType>(),
				ObjectIndex = cmd.ObjectIndex,
				SubIndex = cmd.SubIndex,
				Format = cmd.Format,
				Encoding = cmd.Encoding,
				InitialValue = cmd.GetInitialValueForData()
			};
		}

		/// <summary>
		/// The type is converted by name to IoDataType, and the conversion parameters are copied
		/// into a new ValueConversionData.
		/// </summary>
		private static InputOutputVarData toInputOutputVarData(IInputOutputVarBase inputOutputVar)
		{
			return new InputOutputVarData
			{
				Name = inputOutputVar.Name,
				Type = inputOutputVar.Type.ByName<global::RennoLix.KINGSTAR.ProjectLoader.IoDataType>(),
				Offset = inputOutputVar.Offset,
				Format = inputOutputVar.Format,
				ConversionInfo = new ValueConversionData
				{
					A = inputOutputVar.ConversionInfo.A,
					B = inputOutputVar.ConversionInfo.B,
					Min = inputOutputVar.ConversionInfo.Min,
					Max = inputOutputVar.ConversionInfo.Max,
					Type = inputOutputVar.ConversionInfo.Type
				}
			};
		}

		/// <summary>
		/// Covers only the scalar subsystem settings. Access is unwrapped with .Value, and
		/// ToSubsystemData fills the list properties afterwards.
		/// </summary>
		private static SubsystemData toSubsystemData(ISubsystemConfig subsystemConfig)
		{
			return new SubsystemData
			{
				ConnectionTimeoutSecond = subsystemConfig.ConnectionTimeoutSecond.ConfigValue,
				Cycle = subsystemConfig.Cycle.ConfigValue,
				AutoRepair = subsystemConfig.AutoRepair.ConfigValue,
				AutoRestart = subsystemConfig.AutoRestart.ConfigValue,
				Dc = subsystemConfig.Dc.ConfigValue,
				DcMasterShift = subsystemConfig.DcMasterShift.ConfigValue,
				DcCheck = subsystemConfig.DcCheck.ConfigValue,
				HotConnect = subsystemConfig.HotConnect.ConfigValue,
				Redundancy = subsystemConfig.Redundancy.ConfigValue,
				Access = subsystemConfig.Access.ConfigValue.Value,
				SynchronizedControlMode = subsystemConfig.SynchronizedControlMode.ConfigValue,
				AxisInput = subsystemConfig.AxisInput.ConfigValue,
				AxisOutput = subsystemConfig.AxisOutput.ConfigValue,
				SecondEncoder = subsystemConfig.SecondEncoder.ConfigValue,
				ServerLog = subsystemConfig.ServerLog.ConfigValue,
				TouchProbe = subsystemConfig.TouchProbe.ConfigValue,
				ActualVelocity = subsystemConfig.ActualVelocity.ConfigValue,
				ActualTorque = subsystemConfig.ActualTorque.ConfigValue,
				ActualCurrent = subsystemConfig.ActualCurrent.ConfigValue,
				FollowingError = subsystemConfig.FollowingError.ConfigValue,
				TorqueOffset = subsystemConfig.TorqueOffset.ConfigValue,
				RequestedAxisCount = subsystemConfig.RequestedAxisCount.ConfigValue,
				RequestedIoCount = subsystemConfig.RequestedIoCount.ConfigValue
			};
		}
	}
}
