/*
 * Builds a SubsystemData snapshot of the current configuration for export, reading only the
 * ConfigValue of each setting. CreateSubsystemData is the single entry point. It maps the
 * subsystem settings, then converts every axis and IO config from the slave list through static
 * helpers. Those helpers share loadModuleConfigToData for the fields common to both module kinds,
 * and smaller mappers handle PIDs, sensors, units, SDO commands and variables. Apart from the two
 * injected sources the class holds no state, so each call builds new data objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.Base.Class;
using MotionProfileType = RennoLix.KINGSTAR.API.MotionProfileType;

namespace KsTuning
{
    public class DataGenerator : IDataGenerator
    {
        /// <summary>
        /// Source of the axis and IO configs. It is read again on each CreateSubsystemData call, so
        /// the export reflects the slaves as they are at that moment.
        /// </summary>
        private ISlaves _slaves;
        /// <summary>
        /// Supplies the subsystem-wide settings that toSubsystemData maps.
        /// </summary>
        private ISubsystemConfig _subsystemConfig;
        
        public DataGenerator(ISlaves slaves, ISubsystemConfig subsystemConfig)
        {
            _slaves = slaves;
            _subsystemConfig = subsystemConfig;
        }
        
        /// <summary>
        /// Subsystem fields are filled first; axes and GalvoDor are then built and each list is sorted
        /// by Index.
        /// </summary>
        public SubsystemData CreateSubsystemData()
        {
            // The subsystem object is created first so the converted axis and IO lists can be
            // attached to it afterwards.
            var subsystemData = toSubsystemData(_subsystemConfig);
            subsystemData.Axes = toAxisDataList(_slaves.GetAxisConfigs());
            subsystemData.GalvoDor = toIoDataList(_slaves.GetIoConfigs());
            // Sorting happens after conversion, so the export order follows each module's
            // configured Index rather than the order the slave list returned. For example, axes
            // read with Index 2, 0, 1 are written as 0, 1, 2.
            subsystemData.Axes.SortInnerItems(d => d.Index);
            subsystemData.GalvoDor.SortInnerItems(d => d.Index);
            return subsystemData;
        }

        #region Functions

        /// <summary>
        /// Builds one IoModuleData per IO config in input order. An empty sequence yields an empty
        /// list, not null.
        /// </summary>
        private static List<IoModuleData> toIoDataList(IEnumerable<IIoConfig> galvodor)
        {
            var result = new List<IoModuleData>();
            foreach (var io in galvodor)
            {
                var ioData = new IoModuleData();
                // The shared module fields and variable lists are filled before the IO-specific
                // lengths.
                loadModuleConfigToData(io, ioData);
                // The configured lengths are exported as the expected lengths; actual values are
                // never exported.
                ioData.ExpectedInputLength = io.InputLength.ConfigValue;
                ioData.ExpectedOutputLength = io.OutputLength.ConfigValue;
                result.Add(ioData);
            }

            return result;
        }

        /// <summary>
        /// Converts each axis in turn, so an exception on any axis abandons the whole list and the
        /// export with it.
        /// </summary>
        private static List<AxisData> toAxisDataList(IEnumerable<IAxisConfig> axes)
        {
            var result = new List<AxisData>();

            foreach (var axis in axes)
            {
                var axisData = new AxisData();
                loadModuleConfigToData(axis, axisData);
                axisData.Resolution = axis.Resolution.ConfigValue;
                // Unit and InternalUnit go through the same mapper but stay separate, each keeping
                // its own numerator, denominator and flags.
                axisData.Unit = toUnitConversionData(axis.Unit);
                axisData.InternalUnit = toUnitConversionData(axis.InternalUnit);
                axisData.PosToVelRatio = axis.PosToVelRatio.ConfigValue;
                axisData.TorqueReverse = axis.TorqueReverse.ConfigValue;
                axisData.EnableNegativeSoftLimit = axis.EnableNegativeSoftLimit.ConfigValue;
                axisData.EnablePositiveSoftLimit = axis.EnablePositiveSoftLimit.ConfigValue;
                // All three sensors use toSensorData, which adds a module reference only when that
                // setting exists.
                axisData.NegativeLimit = toSensorData(axis.NegativeLimit);
                axisData.NegativeSoftLimit = axis.NegativeSoftLimit.ConfigValue;
                axisData.PositiveLimit = toSensorData(axis.PositiveLimit);
                axisData.PositiveSoftLimit = axis.PositiveSoftLimit.ConfigValue;
                axisData.HomingSwitch = toSensorData(axis.HomingSwitch);
                // The motion profile is gathered from several separate axis settings rather than
                // from one nested config, so the whole axis is passed in.
                axisData.MotionProfile = toMotionProfileData(axis);
                // Both PIDs share the same in-target range and position-lag limits; only the gains
                // and the maximum output differ.
                axisData.TorquePid = toPidPidData(axis.TorquePid, axis.MaxTorquePid,
                    axis.IntargetRange, axis.MaxPositionLag);
                // The velocity PID takes MaxVelocityPid as its maximum output, while the torque
                // PID takes MaxTorquePid.
                axisData.VelocityPid = toPidPidData(axis.VelocityPid, axis.MaxVelocityPid,
                    axis.IntargetRange, axis.MaxPositionLag);
                // Value on these nullable settings throws if they are unset, and that stops the
                // whole export.
                axisData.HomingMode = axis.HomingMode.ConfigValue.Value;
                // SlaveHomingMode is copied as its ConfigValue directly, without the Value unwrap
                // used for the settings on either side.
                axisData.SlaveHomingMode = axis.SlaveHomingMode.ConfigValue;
                axisData.HomingDirection = axis.HomingDirection.ConfigValue.Value;
                result.Add(axisData);
            }

            return result;
        }

        /// <summary>
        /// Only config values are copied from the Settings; actual values are not exported.
        /// </summary>
        private static void loadModuleConfigToData(IModuleConfig module, ModuleData moduleData)
        {
            // Each variable and SDO command is copied into a new data object, so the exported
            // lists hold their own entries rather than the config objects.
            moduleData.InputVariables = module.InputVariables.Select(d => toInputOutputVarData(d)).ToList();
            moduleData.OutputVariables = module.OutputVariables.Select(d => toInputOutputVarData(d)).ToList();
            moduleData.SdoInitCommands = module.SdoInitCommands.Select(d => toSdoInitCommandData(d)).ToList();

            // Identity fields follow. Index is the key that CreateSubsystemData sorts on.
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
            moduleData.EthercatAlias = module.EthercatAlias.ConfigValue;
        }

        /// <summary>
        /// Gains come from pid, while the maximum output, in-target and position-lag limits come
        /// from the separate settings passed in, so one routine serves both loops.
        /// </summary>
        private static PidData toPidPidData(PidConfig pid, Setting<double> maximumOutput,
            Setting<double> intargetRange, Setting<double> maxPositionLag)
        {
            return new PidData
            {
                AccelerationFeedforwardGain = pid.AccelerationFeedforwardGain.ConfigValue,
                DecelerationFeedforwardGain = pid.DecelerationFeedforwardGain.ConfigValue,
                DerivativeGain = pid.DerivativeGain.ConfigValue,
                DerivativeUseInternalPosition = pid.DerivativeUseInternalPosition.ConfigValue,
                FeedbackDelay = pid.FeedbackDelay.ConfigValue,
                InTargetErrorLimit = intargetRange.ConfigValue,
                IntegralErrorLimit = pid.IntegralErrorLimit.ConfigValue,
                IntegralGain = pid.IntegralGain.ConfigValue,
                IntegralGainReducedOnly = pid.IntegralGainReducedOnly.ConfigValue,
                JerkFeedforwardGain = pid.JerkFeedforwardGain.ConfigValue,
                MaximumOutput = maximumOutput.ConfigValue,
                PositionLagErrorLimit = maxPositionLag.ConfigValue,
                ProportionalGain = pid.ProportionalGain.ConfigValue,
                ReducedGainDelay = pid.ReducedGainDelay.ConfigValue,
                ReducedGainFactor = pid.ReducedGainFactor.ConfigValue,
                VelocityFeedforwardGain = pid.VelocityFeedforwardGain.ConfigValue
            };
        }

        /// <summary>
        /// Type unwraps a nullable config value with Value, so an unset MotionProfileType throws
        /// and stops the export, just like the homing settings.
        /// </summary>
        private static MotionProfileData toMotionProfileData(IAxisConfig axis)
        {
            return new MotionProfileData
            {
                Acceleration = axis.MaxAcceleration.ConfigValue,
                Deceleration = axis.MaxDeceleration.ConfigValue,
                HomingAcceleration = axis.HomingAcceleration.ConfigValue,
                HomingDeceleration = axis.HomingDeceleration.ConfigValue,
                HomingMaximumVelocity = axis.HomingMaximumVelocity.ConfigValue,
                HomingMinimumVelocity = axis.HomingMinimumVelocity.ConfigValue,
                Jerk = axis.MaxJerk.ConfigValue,
                Jolt = axis.MaxJolt.ConfigValue,
                MaximumVelocity = axis.MaxVelocity.ConfigValue,
                MinimumVelocity = axis.MinVelocity.ConfigValue,
                Type = axis.MotionProfileType.ConfigValue.Value
            };
        }

        /// <summary>
        /// Copies bit offset, enabled state and inversion as the sensor's expected values, and
        /// leaves ExpectedModule unassigned when no module setting exists. When a module is
        /// referenced, any module type other than Axis is written as SlaveType.Io, and an unset
        /// ModuleType throws on Value.
        /// </summary>
        private static SensorData toSensorData(SensorConfig sensor)
        {
            var result = new SensorData
            {
                ExpectedBitOffset = sensor.BitOffset.ConfigValue,
                ExpectedEnabled = sensor.Enabled.ConfigValue,
                Invert = sensor.Invert.ConfigValue
            };

            // The module reference is written only when the setting exists, so leaving it out
            // removes it from the exported file.
            if (sensor.IsModuleSettingExist.ConfigValue)
            {
                // setting not exist in UI is equal to remove this setting from file
                result.ExpectedModule = new SensorModuleData
                {
                    Index = sensor.Index.ConfigValue,
                    SlaveType = sensor.ModuleType.ConfigValue.Value == ModuleType.Axis
                        ? SlaveType.Axis
                        : SlaveType.Io
                };
            }

            return result;
        }

        /// <summary>
        /// The four fields are copied as they are and no ratio is computed, so a Denominator of 0
        /// is exported unchanged.
        /// </summary>
        private static UnitConversion toUnitConversionData(UnitConfig unit)
        {
            return new UnitConversion
            {
                Numerator = unit.Numerator.ConfigValue,
                Denominator = unit.Denominator.ConfigValue,
                Enable = unit.Enable.ConfigValue,
                Reverse = unit.Reverse.ConfigValue
            };
        }

        /// <summary>
        /// SDO command fields are plain properties, not settings, so they are copied without
        /// ConfigValue.
        /// </summary>
        private static SdoInitCommandData toSdoInitCommandData(ISdoInitCommand cmd)
        {
            return new SdoInitCommandData
            {
                Title = cmd.Title,
                Type = cmd.Type,
                ObjectIndex = cmd.ObjectIndex,
                SubIndex = cmd.SubIndex,
                Format = cmd.Format,
                Encoding = cmd.Encoding,
                InitialValue = cmd.InitialValue
            };
        }

        /// <summary>
        /// Variable fields are read directly, as with SDO commands. Only name, type, offset and
        /// format are kept.
        /// </summary>
        private static InputOutputVarData toInputOutputVarData(IInputOutputVarBase inputOutputVar)
        {
            return new InputOutputVarData
            {
                Name = inputOutputVar.Name,
                Type = inputOutputVar.Type,
                Offset = inputOutputVar.Offset,
                Format = inputOutputVar.Format
            };
        }

        /// <summary>
        /// Cycle and Access unwrap nullable config values with Value, so either being unset throws.
        /// The other fields, including the requested axis and IO counts, are copied as they are.
        /// </summary>
        private static SubsystemData toSubsystemData(ISubsystemConfig subsystemConfig)
        {
            return new SubsystemData
            {
                Cycle = subsystemConfig.Cycle.ConfigValue.Value,
                AutoRepair = subsystemConfig.AutoRepair.ConfigValue,
                AutoRestart = subsystemConfig.AutoRestart.ConfigValue,
                DcMasterShift = subsystemConfig.DcMasterShift.ConfigValue,
                DcCheck = subsystemConfig.DcCheck.ConfigValue,
                Access = subsystemConfig.Access.ConfigValue.Value,
                SynchronizedControlMode = subsystemConfig.SynchronizedControlMode.ConfigValue,
                Torque = subsystemConfig.Torque.ConfigValue,
                ServoInput = subsystemConfig.ServoInput.ConfigValue,
                ServoOutput = subsystemConfig.ServoOutput.ConfigValue,
                InternalPosition = subsystemConfig.InternalPosition.ConfigValue,
                Verbosity = subsystemConfig.Verbosity.ConfigValue,
                RequestedAxisCount = subsystemConfig.RequestedAxisCount.ConfigValue,
                RequestedIoCount = subsystemConfig.RequestedIoCount.ConfigValue                
            };
        }
        #endregion
    }
}
