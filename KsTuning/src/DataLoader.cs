/*
 * Copies saved settings from data objects into the matching configuration objects by calling
 * SetConfigAndInput on each setting. Three public overloads serve a whole subsystem, an I/O module
 * and an axis. The I/O and axis overloads first run the private module overload for the fields
 * they share, and the axis overload also hands unit conversions, sensors and PID loops to their
 * own private overloads. Some enum values are wrapped before being set, and variable and SDO
 * command lists are rebuilt as fresh ObservableCollections whose items receive the model, the
 * config and one of the two injected services.
 */
using RennoLix.KINGSTAR.Class;
using System.Collections.ObjectModel;
using System.Linq;
using UnitConversion = RennoLix.KINGSTAR.Base.Class.UnitConversion;

namespace KsTuning
{
    public class DataLoader : IDataLoader
    {
        /// <summary>
        /// Handed to every SdoInitCommand built while loading module data; within this class it is
        /// only assigned in the constructor.
        /// </summary>
        private ISdoFactory _sdoFactory;
        /// <summary>
        /// Handed to every InputVar and OutputVar built while loading I/O module data.
        /// </summary>
        private ISlaves _slaves;

        public DataLoader(ISlaves slaves, ISdoFactory sdoFactory)
        {
            _slaves = slaves;
            _sdoFactory = sdoFactory;
        }

        /// <summary>
        /// Pushes each subsystem-level value into its config setting; Cycle and Access go through
        /// wrapper objects and the rest are passed as they are. The axis and I/O lists held in the
        /// data are not read here.
        /// </summary>
        public void LoadData(ISubsystemConfig config, SubsystemData data)
        {
            config.Cycle.SetConfigAndInput(new CycleTimeWrapper(data.Cycle));
            config.AutoRepair.SetConfigAndInput(data.AutoRepair);
            config.AutoRestart.SetConfigAndInput(data.AutoRestart);
            config.DcMasterShift.SetConfigAndInput(data.DcMasterShift);
            config.DcCheck.SetConfigAndInput(data.DcCheck);
            config.Access.SetConfigAndInput(new AccessModeWrapper(data.Access));
            config.SynchronizedControlMode.SetConfigAndInput(data.SynchronizedControlMode);
            config.Torque.SetConfigAndInput(data.Torque);
            config.ServoInput.SetConfigAndInput(data.ServoInput);
            config.ServoOutput.SetConfigAndInput(data.ServoOutput);
            config.InternalPosition.SetConfigAndInput(data.InternalPosition);
            config.Verbosity.SetConfigAndInput(data.Verbosity);
            config.RequestedAxisCount.SetConfigAndInput(data.RequestedAxisCount);
            config.RequestedIoCount.SetConfigAndInput(data.RequestedIoCount);
        }

        /// <summary>
        /// Loads an I/O module in three steps: the shared module fields through the private
        /// overload, then the expected input and output lengths, then the process variables. The
        /// variable collections are replaced as a whole, not merged, so variables the config held
        /// before are dropped; an empty list in the data gives an empty collection.
        /// </summary>
        public void LoadData(IIoConfig config, IIoModel io, IoModuleData data)
        {
            // ModuleData
            this.LoadData((IModuleConfig)config, (IModuleModel)io, (ModuleData)data);

            // IoModuleData
            config.InputLength.SetConfigAndInput(data.ExpectedInputLength);
            config.OutputLength.SetConfigAndInput(data.ExpectedOutputLength);

            // Each input variable is built against the I/O model, this config and the injected
            // slaves, then its name, type, offset and format are copied from the data through the
            // object initializer, which runs after the constructor.
            ObservableCollection<IInputVar> inputVariables = new ObservableCollection<IInputVar>(data.InputVariables.Select(d => new InputVar((IIoModel)io, config, _slaves)
            {
                Name = d.Name,
                Type = d.Type,
                Offset = d.Offset,
                Format = d.Format
            }));
            config.InputVariables = inputVariables;

            // Output variables are built the same way from the separate output list.
            ObservableCollection<IOutputVar> outputVariables = new ObservableCollection<IOutputVar>(data.OutputVariables.Select(d => new OutputVar((IIoModel)io, config, _slaves)
            {
                Name = d.Name,
                Type = d.Type,
                Offset = d.Offset,
                Format = d.Format
            }));
            config.OutputVariables = outputVariables;
        }

        /// <summary>
        /// Loads an axis: shared module fields first, then resolution, unit conversions, soft and
        /// hard limits, homing, motion profile limits and both PID loops. Homing rates and profile
        /// limits come from the nested MotionProfile, while MaxTorquePid and MaxVelocityPid come
        /// from each PID's MaximumOutput.
        /// </summary>
        public void LoadData(IAxisConfig config, IAxisModel axis, AxisData data)
        {
            // ModuleData
            this.LoadData((IModuleConfig)config, (IModuleModel)axis, (ModuleData)data);

            // AxisData
            config.Resolution.SetConfigAndInput(data.Resolution);
            this.LoadData(config.Unit, data.Unit);
            this.LoadData(config.InternalUnit, data.InternalUnit);
            config.PosToVelRatio.SetConfigAndInput(data.PosToVelRatio);
            config.TorqueReverse.SetConfigAndInput(data.TorqueReverse);
            config.EnablePositiveSoftLimit.SetConfigAndInput(data.EnablePositiveSoftLimit);
            config.EnableNegativeSoftLimit.SetConfigAndInput(data.EnableNegativeSoftLimit);
            config.PositiveSoftLimit.SetConfigAndInput(data.PositiveSoftLimit);
            config.NegativeSoftLimit.SetConfigAndInput(data.NegativeSoftLimit);
            // The sensor overload returns without writing anything when a limit or homing switch
            // entry is null, so those settings keep whatever the config already held.
            this.LoadData(config.NegativeLimit, data.NegativeLimit);
            this.LoadData(config.PositiveLimit, data.PositiveLimit);
            this.LoadData(config.HomingSwitch, data.HomingSwitch);
            config.HomingMaximumVelocity.SetConfigAndInput(data.MotionProfile.HomingMaximumVelocity);
            config.HomingMinimumVelocity.SetConfigAndInput(data.MotionProfile.HomingMinimumVelocity);
            config.HomingAcceleration.SetConfigAndInput(data.MotionProfile.HomingAcceleration);
            config.HomingDeceleration.SetConfigAndInput(data.MotionProfile.HomingDeceleration);
            config.SlaveHomingMode.SetConfigAndInput(data.SlaveHomingMode);
            config.HomingMode.SetConfigAndInput(new HomingModeWrapper(data.HomingMode));
            config.HomingDirection.SetConfigAndInput(new MC_DirectionWrapper(data.HomingDirection));
            config.MotionProfileType.SetConfigAndInput(new MotionProfileTypeWrapper(data.MotionProfile.Type));
            config.MaxVelocity.SetConfigAndInput(data.MotionProfile.MaximumVelocity);
            config.MinVelocity.SetConfigAndInput(data.MotionProfile.MinimumVelocity);
            config.MaxTorquePid.SetConfigAndInput(data.TorquePid.MaximumOutput);
            config.MaxAcceleration.SetConfigAndInput(data.MotionProfile.Acceleration);
            config.MaxDeceleration.SetConfigAndInput(data.MotionProfile.Deceleration);
            config.MaxJerk.SetConfigAndInput(data.MotionProfile.Jerk);
            config.MaxJolt.SetConfigAndInput(data.MotionProfile.Jolt);
            config.MaxVelocityPid.SetConfigAndInput(data.VelocityPid.MaximumOutput);
            // The torque PID limit wins unless it is zero, in which case the velocity PID limit is
            // used: a torque limit of 0 with a velocity limit of 500 sets 500, while a torque
            // limit of 200 sets 200 whatever the velocity value.
            config.MaxPositionLag.SetConfigAndInput(data.TorquePid.PositionLagErrorLimit != 0 ? data.TorquePid.PositionLagErrorLimit : data.VelocityPid.PositionLagErrorLimit);
            // Same fallback as the lag limit: a zero torque PID in-target limit falls back to the
            // velocity PID value.
            config.IntargetRange.SetConfigAndInput(data.TorquePid.InTargetErrorLimit != 0 ? data.TorquePid.InTargetErrorLimit : data.VelocityPid.InTargetErrorLimit);
            // Both loops share the private PID overload, which copies every gain, the reduced-gain
            // settings, the integral limit and the feedback delay.
            this.LoadData(config.VelocityPid, data.VelocityPid);
            this.LoadData(config.TorquePid, data.TorquePid);
        }

        private void LoadData(PidConfig config, PidData pidData)
        {
            config.ProportionalGain.SetConfigAndInput(pidData.ProportionalGain);
            config.DerivativeGain.SetConfigAndInput(pidData.DerivativeGain);
            config.AccelerationFeedforwardGain.SetConfigAndInput(pidData.AccelerationFeedforwardGain);
            config.DecelerationFeedforwardGain.SetConfigAndInput(pidData.DecelerationFeedforwardGain);
            config.VelocityFeedforwardGain.SetConfigAndInput(pidData.VelocityFeedforwardGain);
            config.IntegralGain.SetConfigAndInput(pidData.IntegralGain);
            config.DerivativeUseInternalPosition.SetConfigAndInput(pidData.DerivativeUseInternalPosition);
            config.IntegralGainReducedOnly.SetConfigAndInput(pidData.IntegralGainReducedOnly);
            config.ReducedGainDelay.SetConfigAndInput(pidData.ReducedGainDelay);
            config.ReducedGainFactor.SetConfigAndInput(pidData.ReducedGainFactor);
            config.IntegralErrorLimit.SetConfigAndInput(pidData.IntegralErrorLimit);
            config.FeedbackDelay.SetConfigAndInput(pidData.FeedbackDelay);
            config.JerkFeedforwardGain.SetConfigAndInput(pidData.JerkFeedforwardGain);
        }

        /// <summary>
        /// A null sensor entry ends the method before any setting is written. With a module
        /// present, IsModuleSettingExist becomes true and the index and module type are set;
        /// without one only the flag is cleared, and Index and ModuleType keep their earlier
        /// values.
        /// </summary>
        private void LoadData(SensorConfig config, SensorData sensorData)
        {
            if (sensorData == null)
            {
                return;
            }
            config.BitOffset.SetConfigAndInput(sensorData.ExpectedBitOffset);
            config.Enabled.SetConfigAndInput(sensorData.ExpectedEnabled);
            config.Invert.SetConfigAndInput(sensorData.Invert);
            if (sensorData.ExpectedModule != null)
            {
                config.IsModuleSettingExist.SetConfigAndInput(true);
                config.Index.SetConfigAndInput(sensorData.ExpectedModule.Index);
                // Only SlaveType.Axis maps to the axis module type; every other slave type is
                // recorded as IO.
                config.ModuleType.SetConfigAndInput(sensorData.ExpectedModule.SlaveType == SlaveType.Axis ? new ModuleTypeWrapper(ModuleType.Axis) : (new ModuleTypeWrapper(ModuleType.IO)));
            }
            else
            {
                config.IsModuleSettingExist.SetConfigAndInput(false);
            }
        }

        private void LoadData(UnitConfig config, UnitConversion unitData)
        {
            config.Denominator.SetConfigAndInput(unitData.Denominator);
            config.Denominator.SetConfigAndInput(unitData.Denominator);
            config.Enable.SetConfigAndInput(unitData.Enable);
            config.Numerator.SetConfigAndInput(unitData.Numerator);
            config.Reverse.SetConfigAndInput(unitData.Reverse);
        }

        /// <summary>
        /// Writes the identity fields all modules share and rebuilds the SDO init commands. The I/O
        /// and axis overloads reach it by casting their arguments to the base module types.
        /// </summary>
        private void LoadData(IModuleConfig config, IModuleModel module, ModuleData data)
        {
            config.Index.SetConfigAndInput(data.Index);
            config.CustomName.SetConfigAndInput(data.CustomName);
            config.Alias.SetConfigAndInput(data.Alias);
            config.Name.SetConfigAndInput(data.Name);
            config.ProductCode.SetConfigAndInput(data.ProductCode);
            config.RevisionNumber.SetConfigAndInput(data.RevisionNumber);
            config.SerialNumber.SetConfigAndInput(data.SerialNumber);
            config.VendorId.SetConfigAndInput(data.VendorId);
            config.SlaveId.SetConfigAndInput(data.SlaveId);
            config.EthercatAlias.SetConfigAndInput(data.EthercatAlias);
            config.IsIncludedForExport.SetConfigAndInput(data.IsIncludedForExport);
            // Each command receives the module model in both of its first two constructor
            // arguments, plus the config and the injected SDO factory; title, object index,
            // subindex, type, format, encoding and initial value are then copied from the data,
            // and the new collection replaces the old one.
            var sdoInitCommands = new ObservableCollection<ISdoInitCommand>(data.SdoInitCommands.Select(d => new SdoInitCommand(module, module, config, _sdoFactory)
            {
                Title = d.Title,
                ObjectIndex = d.ObjectIndex,
                SubIndex = d.SubIndex,
                Type = d.Type,
                Format = d.Format,
                Encoding = d.Encoding,
                InitialValue = d.InitialValue
            }));
            config.SdoInitCommands = sdoInitCommands;
        }
    }
}
