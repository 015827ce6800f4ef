/*
 * Builds one SubsystemData snapshot from the live project configuration by copying each configured
 * setting's ConfigValue into plain data records. ToSubsystemData is the only entry point. It first
 * fills the subsystem-wide values, then converts every axis and I/O module through a shared loader
 * for the common module fields, sorts both lists on Index, and finally creates one cam table per
 * cam object. Every conversion helper is static and builds new objects. The four injected sources
 * are only read, and only when ToSubsystemData runs, so each call reflects their state at that
 * moment.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class DataGenerator : IDataGenerator
    {
        private readonly IModules _modules;
        private readonly ISubsystemConfig _subsystemConfig;
        private readonly ICamObjectRepository _camObjectRepository;
        private readonly IDevicesDisplay _devicesDisplay;

        /// <summary>
        /// Only stores the four sources; no configuration is read here, so constructing the
        /// generator early and calling ToSubsystemData later still picks up later changes.
        /// </summary>
        public DataGenerator(IModules modules, ISubsystemConfig subsystemConfig, ICamObjectRepository camObjectRepository, IDevicesDisplay devicesDisplay)
        {
            _modules = modules;
            _subsystemConfig = subsystemConfig;
            _camObjectRepository = camObjectRepository;
            _devicesDisplay = devicesDisplay;
        }

        public SubsystemData ToSubsystemData()
        {
            // Only the scalar subsystem values are set here; Axes, GalvoDor and CamTables are
            // assigned below, and Version and ToolVersion keep their initial values.
            var subsystemData = toSubsystemData(_subsystemConfig);
            subsystemData.IsSortByAlias = _devicesDisplay.IsSortByAlias;

            // Each axis and each I/O module is converted in the order its source enumerates it;
            // the sort afterwards puts them in order on Index.
            subsystemData.Axes = toAxisDataList(_modules.Axes);
            subsystemData.GalvoDor = toIoDataList(_modules.GetIoConfigs());
            // Sorting happens after conversion, so the key is the Index copied into ModuleData by
            // loadModuleConfigToData, not any property of the source config.
            subsystemData.Axes.SortInnerItems(a => a.Index);
            subsystemData.GalvoDor.SortInnerItems(a => a.Index);

            // Cam tables are not sorted; their order follows the repository's CamObjects
            // enumeration, one table per cam object.
            subsystemData.CamTables =_camObjectRepository.CamObjects.Select(a => a.CamProfile.Create()).ToList();

            return subsystemData;
        }

        /// <summary>
        /// An empty ioModules sequence yields an empty list rather than null, so GalvoDor is always
        /// a list after ToSubsystemData.
        /// </summary>
        private static List<IoModuleData> toIoDataList(IEnumerable<IIoConfig> ioModules)
        {
            var datas =new List<IoModuleData>();
            foreach (var io in ioModules)
            {
                var data = new IoModuleData();
                // The common module fields must come from the same loader the axes use, so both
                // kinds of module carry identical Index, identity and variable data.
                loadModuleConfigToData(io, data);
                data.InputLength = io.InputLength.ConfigValue;
                data.OutputLength = io.OutputLength.ConfigValue;
                datas.Add(data);
            }
            return datas;
        }

        /// <summary>
        /// Only each AxisCamp's AxisConfig is read; nothing else on AxisCamp reaches the output. An
        /// empty input gives an empty list.
        /// </summary>
        private static List<AxisData> toAxisDataList(IEnumerable<AxisCamp> axes)
        {
            List<AxisData> result = new List<AxisData>();
            foreach (var axis in axes)
            {
                var axisData = new AxisData();
                loadAxisConfigToData(axis.AxisConfig,axisData);
                result.Add(axisData);
            }
            return result;

        }

        /// <summary>
        /// Fills the fields shared with I/O modules first, then the axis-only values. The switch,
        /// unit, motion profile and PID sub-records are each newly built by the helpers below.
        /// </summary>
        private static void loadAxisConfigToData(IAxisConfig axisConfig, AxisData axisData)
        {
            loadModuleConfigToData(axisConfig, axisData);
           
            // No null fallback like the one used for Access is applied here, and the same holds
            // for MotionProfileType in toMotionProfileData.
            axisData.InitialControlMode = axisConfig.InitialControlMode.ConfigValue.Value;
            axisData.Resolution = axisConfig.Resolution.ConfigValue;
            axisData.Unit = toUnitConversionData(axisConfig.Unit);
            axisData.SecondEncoder = toUnitConversionData(axisConfig.SecondEncoder);
            axisData.UnitConversion = axisConfig.UnitConversion.ConfigValue;
            axisData.PosToVelRatio = axisConfig.PosToVelRatio.ConfigValue;
            axisData.TorqueReverse = axisConfig.TorqueReverse.ConfigValue;
            axisData.EnableModulo = axisConfig.EnableModulo.ConfigValue;
            axisData.ModuloValue = axisConfig.ModuloValue.ConfigValue;
            axisData.EnableNegativeSoftLimit = axisConfig.EnableNegativeSoftLimit.ConfigValue;
            axisData.EnablePositiveSoftLimit = axisConfig.EnablePositiveSoftLimit.ConfigValue;
            axisData.NegativeLimit = toSwitchData(axisConfig.NegativeLimit);
            axisData.NegativeSoftLimit = axisConfig.NegativeSoftLimit.ConfigValue;
            axisData.PositiveLimit = toSwitchData(axisConfig.PositiveLimit);
            axisData.PositiveSoftLimit = axisConfig.PositiveSoftLimit.ConfigValue;
            axisData.HomeSwitch = toSwitchData(axisConfig.HomeSwitch);
            axisData.MotionProfile = toMotionProfileData(axisConfig, axisConfig.MotionProfileMinimumFollowingError, axisConfig.MotionProfileMaximumFollowingError);
            axisData.FeedbackDelay = axisConfig.FeedbackDelay.ConfigValue;
            // One helper serves both loops: the torque and velocity PID configs each pair with
            // their own axis-level maximum and minimum output settings.
            axisData.TorquePid = toPidPidData(axisConfig.TorquePid, axisConfig.TorquePidMaximumOutput, axisConfig.TorquePidMinimumOutput);
            axisData.VelocityPid = toPidPidData(axisConfig.VelocityPid, axisConfig.VelocityPidMaximumOutput, axisConfig.VelocityPidMinimumOutput);
            axisData.SlaveHomingMode = axisConfig.SlaveHomingMode.ConfigValue;
            axisData.SlaveHomeOffset = axisConfig.SlaveHomeOffset.ConfigValue;
            axisData.SaveAndRestoreActualPositionOffset = axisConfig.SaveAndRestoreActualPositionOffset.ConfigValue;
            axisData.ActualPositionOffsetForRestore = axisConfig.ActualPositionOffsetForRestore.ConfigValue;
        }

        /// <summary>
        /// Called for both AxisData and IoModuleData through the ModuleData base type. The three
        /// lists are freshly built with Select/ToList on each call, so the data object never shares
        /// a list instance with the config.
        /// </summary>
        private static void loadModuleConfigToData(IModuleConfig module, ModuleData moduleData)
        {
            moduleData.InputVariables = module.InputVariables.Select(a => toInputOutputVarData(a)).ToList();
            moduleData.OutputVariables =  module.OutputVariables.Select(a => toInputOutputVarData(a)).ToList();
            moduleData.SdoInitCommands = module.SdoInitCommands.Select(a => toSdoInitCommandData(a)).ToList();
            moduleData.Index = module.Index.ConfigValue;
            moduleData.CustomName= module.CustomName.ConfigValue;
            moduleData.IsIncludedForExport= module.IsIncludedForExport.ConfigValue;
            moduleData.Alias= module.Alias.ConfigValue;
            moduleData.Name= module.Name.ConfigValue;
            moduleData.ProductCode= module.ProductCode.ConfigValue;
            moduleData.RevisionNumber= module.RevisionNumber.ConfigValue;
            moduleData.SerialNumber= module.SerialNumber.ConfigValue;
            moduleData.VendorId= module.VendorId.ConfigValue;
            moduleData.SlaveId= module.SlaveId.ConfigValue;
            moduleData.SlotId= module.SlotId.ConfigValue;
            moduleData.AliasAddress= module.AliasAddress.ConfigValue;
            moduleData.ExplicitId= module.ExplicitId.ConfigValue;
            moduleData.PhysAddress= module.PhysAddress.ConfigValue;
            moduleData.Prohibited= module.Prohibited.ConfigValue;
            moduleData.DictionaryFromSdoInfo= module.DictionaryFromSdoInfo.ConfigValue;
            moduleData.Simulation= module.Simulation.ConfigValue;
        }

        /// <summary>
        /// The output limits are passed in separately because PidConfig is not read for them; every
        /// other gain is copied from pid one to one.
        /// </summary>
        private static PidData toPidPidData(PidConfig pid, AppCore.Setting<double> maximumOutput, AppCore.Setting<double> minimumOutput)
        {
            return new PidData()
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
        /// The caller passes MotionProfileMinimumFollowingError as intargetRange and
        /// MotionProfileMaximumFollowingError as maxPositionLag; they land in MinimumFollowingError
        /// and MaximumFollowingError in that order, so swapping the arguments would swap the
        /// bounds.
        /// </summary>
        private static MotionProfileData toMotionProfileData(IAxisConfig axis, AppCore.Setting<double> intargetRange, AppCore.Setting<double> maxPositionLag)
        {
            return new MotionProfileData()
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

        /// <summary>
        /// BitOffset, Enabled and Invert are always copied; the module reference depends on the
        /// flag checked below.
        /// </summary>
        private static SwitchData toSwitchData(SwitchConfig sensor)
        {
            var switchData = new SwitchData();
            switchData.BitOffset = sensor.BitOffset.ConfigValue;
            switchData.Enabled = sensor.Enabled.ConfigValue;
            switchData.Invert = sensor.Invert.ConfigValue;

            // When IsModuleSettingExist is false, Index and ModuleType are not read at all and
            // Module stays null. For example, a home switch with the flag off gives SwitchData {
            // Module = null }.
            if (sensor.IsModuleSettingExist.ConfigValue)
            {
                switchData.Module = new SwitchModuleData()
                {
                    Index = sensor.Index.ConfigValue,
                    ModuleType = sensor.ModuleType.ConfigValue.Value
                };
            }
            return switchData;
        }

        /// <summary>
        /// Numerator, Denominator and Invert are copied as they are; no ratio is computed or
        /// checked here.
        /// </summary>
        private static Base.Class.UnitConversion toUnitConversionData(UnitConfig unit)
        {
            return new Base.Class.UnitConversion()
            {
                Numerator = unit.Numerator.ConfigValue,
                Denominator = unit.Denominator.ConfigValue,
                Invert =  unit.Invert.ConfigValue
            };

        }

        /// <summary>
        /// Type is converted from the source value by name with ByName into the SdoDataType enum.
        /// ArrayElementType uses ?. so a null source value stays null instead of being converted.
        /// </summary>
        private static SdoInitCommandData toSdoInitCommandData(ISdoInitCommand cmd)
        {
            return new SdoInitCommandData()
            {
                Title = cmd.Title,
                Type = cmd.Type.ByName<global::RennoLix.KINGSTAR.ProjectLoader.SdoDataType>(),
                ArrayElementType = cmd.ArrayElementType?.ByName<global::RennoLix.KINGSTAR.ProjectLoader.SdoArrayElementType>(),
                BitSize = cmd.BitSize,
                ObjectIndex  = cmd.ObjectIndex,
                SubIndex = cmd.SubIndex,
                Format = cmd.Format,
                Transition = cmd.Transition,
                Encoding = cmd.Encoding,
                InitialValue = cmd.GetInitialValueForData(),
                InitialValueText = cmd.InitialValueText
            };
        }

        /// <summary>
        /// ConversionInfo is copied field by field into a new ValueConversionData, so the output
        /// does not refer to the source conversion object.
        /// </summary>
        private static InputOutputVarData toInputOutputVarData(IInputOutputVarBase inputOutputVar)
        {
            return new InputOutputVarData()
            {
                Name = inputOutputVar.Name,
                Type = inputOutputVar.Type.ByName<global::RennoLix.KINGSTAR.ProjectLoader.IoDataType>(),
                Offset = inputOutputVar.Offset,
                Format = inputOutputVar.Format,
                ConversionInfo = new ValueConversionData()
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
        /// Access becomes 0 when its ConfigValue is null (through ?. and ??); every other value is
        /// copied directly. The source setting PositionOffsetFilePath is stored under the different
        /// name PositionOffsetSavePath.
        /// </summary>
        private static SubsystemData toSubsystemData(ISubsystemConfig subsystemConfig)
        {
            return new SubsystemData()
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
                Access = subsystemConfig.Access.ConfigValue?.Value ?? 0,
                SynchronizedControlMode = subsystemConfig.SynchronizedControlMode.ConfigValue,
                AxisInput = subsystemConfig.AxisInput.ConfigValue,
                AxisOutput = subsystemConfig.AxisOutput.ConfigValue,
                SecondEncoder = subsystemConfig.SecondEncoder.ConfigValue,
                ServerLog = subsystemConfig.ServerLog.ConfigValue,
                ProfilePosition = subsystemConfig.ProfilePosition.ConfigValue,
                TouchProbe = subsystemConfig.TouchProbe.ConfigValue,
                ActualVelocity = subsystemConfig.ActualVelocity.ConfigValue,
                ActualTorque = subsystemConfig.ActualTorque.ConfigValue,
                ActualCurrent = subsystemConfig.ActualCurrent.ConfigValue,
                FollowingError = subsystemConfig.FollowingError.ConfigValue,
                TorqueOffset = subsystemConfig.TorqueOffset.ConfigValue,
                RequestedAxisCount = subsystemConfig.RequestedAxisCount.ConfigValue,
                RequestedIoCount = subsystemConfig.RequestedIoCount.ConfigValue,
                Alias = subsystemConfig.Alias.ConfigValue,
                SaveAndRestorePositionOffset = subsystemConfig.SaveAndRestorePositionOffset.ConfigValue,
                PositionOffsetSavePath = subsystemConfig.PositionOffsetFilePath.ConfigValue
            };
        }


    }
}
