/*
 * Writes a saved SubsystemData back into the live settings, reversing ConfigToData. The caller
 * passes each module config together with its model and saved entry to LoadToAxisConfig or
 * LoadToIoConfig, and calls LoadNonModuleDataToConfig for the cam tables and subsystem-wide
 * options. Wrapped settings such as control mode, profile type, access mode and module type are
 * rebuilt from the bare values that ConfigToData took out of their wrappers. Variable lists and
 * SDO commands are replaced by new objects bound to the given model and config.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System.Collections.ObjectModel;
using System.Linq;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using IKMessageBoxService = RennoLix.KINGSTAR.AppCore.IKMessageBoxService;

namespace RennoLix.KINGSTAR.TuningCore
{
	/// <summary>
	/// Writes saved data back into the settings, setting both the config value and the input value
	/// so the editor shows the loaded values.
	/// </summary>
	public class DataToConfig : IDataToConfig
	{
		/// <summary>
		/// Turns each saved cam table back into a cam object when LoadNonModuleDataToConfig refills
		/// the cleared repository.
		/// </summary>
		private readonly ICamObjectAdder _camObjectAdder;
		private readonly ISubsystemConfig _subsystemConfig;
		private readonly ICamObjectRepository _camObjectRepository;
		/// <summary>
		/// Passed into every InputVar and OutputVar rebuilt by LoadToIoConfig.
		/// </summary>
		private readonly IVariableNameValidator _varNameValidator;
		/// <summary>
		/// Handed to every rebuilt input variable, output variable and SDO command so they can show
		/// messages.
		/// </summary>
		private readonly IKMessageBoxService _messageBoxService;

		public DataToConfig(
			 ISubsystemConfig subsystemConfig
			, ICamObjectRepository camObjectRepository
			, IVariableNameValidator varNameValidator
			, ICamObjectAdder camObjectAdder
			, IKMessageBoxService messageBoxService)
		{
			_subsystemConfig = subsystemConfig;
			_camObjectRepository = camObjectRepository;
			_varNameValidator = varNameValidator;
			_camObjectAdder = camObjectAdder;
			_messageBoxService = messageBoxService;
		}

		/// <summary>
		/// Both variable lists in data must be non-null, because Select is called on them directly.
		/// The model and config passed in become the owners of every new variable.
		/// </summary>
		public void LoadToIoConfig(IIoConfig config, IIoModel io, IoModuleData data)
		{
			// Shared module fields are loaded before the lengths and variables, just as they are
			// for axes.
			LoadModuleData(config, io, data);

			// Lengths are set before the variable collections are replaced, so the new variables
			// are added to a module whose lengths are already loaded.
			config.InputLength.SetConfigAndInput(data.InputLength);
			config.OutputLength.SetConfigAndInput(data.OutputLength);

			// The variable lists are replaced with new collections, not merged, so existing
			// variables are dropped.
			config.InputVariables = new ObservableCollection<IInputVar>(data.InputVariables.Select(a => new InputVar(io, config, _varNameValidator, _messageBoxService)
			{
				Name = a.Name,
				Type = a.Type.ByName<global::ESIBase.IoDataType>(),
				Offset = a.Offset,
				Format = a.Format,
				ConversionInfo = new ValueConversionInfo(a.ConversionInfo)
			}));
			// Built the same way as the inputs. Each variable's ConversionInfo is rebuilt from its
			// saved ValueConversionData.
			config.OutputVariables = new ObservableCollection<IOutputVar>(data.OutputVariables.Select(a => new OutputVar(io, config, _varNameValidator, _messageBoxService)
			{
				Name = a.Name,
				Type = a.Type.ByName<global::ESIBase.IoDataType>(),
				Offset = a.Offset,
				Format = a.Format,
				ConversionInfo = new ValueConversionInfo(a.ConversionInfo)
			}));
		}

		/// <summary>
		/// The saved Unit, SecondEncoder, MotionProfile, VelocityPid and TorquePid must be
		/// non-null, because their fields are read without checks. A missing limit or home switch
		/// is skipped instead.
		/// </summary>
		public void LoadToAxisConfig(IAxisConfig config, IAxisModel axis, AxisData data)
		{
			LoadModuleData(config, axis, data);

			// Restores the initial control mode through its wrapper type, matching what
			// ToSubsystemData saved from the axis model.
			config.InitialControlMode.SetConfigAndInput(new McControlModeWrapper(data.InitialControlMode));

			// Resolution and the unit conversions follow the shared module fields, in the same
			// order that loadAxisConfigToData writes them.
			config.Resolution.SetConfigAndInput(data.Resolution);

			// LoadUnitData has no null check, so a saved axis without Unit or SecondEncoder data
			// throws here.
			LoadUnitData(config.Unit, data.Unit);
			LoadUnitData(config.SecondEncoder, data.SecondEncoder);

			config.PosToVelRatio.SetConfigAndInput(data.PosToVelRatio);
			config.TorqueReverse.SetConfigAndInput(data.TorqueReverse);

			config.UnitConversion.SetConfigAndInput(data.UnitConversion);

			config.EnablePositiveSoftLimit.SetConfigAndInput(data.EnablePositiveSoftLimit);
			config.EnableNegativeSoftLimit.SetConfigAndInput(data.EnableNegativeSoftLimit);

			config.PositiveSoftLimit.SetConfigAndInput(data.PositiveSoftLimit);
			config.NegativeSoftLimit.SetConfigAndInput(data.NegativeSoftLimit);

			// Each call with a null entry returns early, so that switch keeps whatever it held
			// before the load.
			LoadSwitchData(config.NegativeLimit, data.NegativeLimit);
			LoadSwitchData(config.PositiveLimit, data.PositiveLimit);
			LoadSwitchData(config.HomeSwitch, data.HomeSwitch);

			config.SlaveHomingMode.SetConfigAndInput(data.SlaveHomingMode);
			config.SlaveHomeOffset.SetConfigAndInput(data.SlaveHomeOffset);

			config.FeedbackDelay.SetConfigAndInput(data.FeedbackDelay);

			// The motion profile and PID output limits are written to the axis-level settings that
			// ConfigToData read them from.
			config.MotionProfileType.SetConfigAndInput(new MotionProfileTypeWrapper(data.MotionProfile.ProfileType));
			config.MotionProfileMaximumVelocity.SetConfigAndInput(data.MotionProfile.MaximumVelocity);
			// VelocityPid and TorquePid are read here for their limits, so a null PID entry throws
			// before LoadPidData is reached.
			config.VelocityPidMaximumOutput.SetConfigAndInput(data.VelocityPid.MaximumOutput);
			config.VelocityPidMinimumOutput.SetConfigAndInput(data.VelocityPid.MinimumOutput);
			config.TorquePidMaximumOutput.SetConfigAndInput(data.TorquePid.MaximumOutput);
			config.TorquePidMinimumOutput.SetConfigAndInput(data.TorquePid.MinimumOutput);

			config.MotionProfileAcceleration.SetConfigAndInput(data.MotionProfile.Acceleration);
			config.MotionProfileDeceleration.SetConfigAndInput(data.MotionProfile.Deceleration);
			config.MotionProfileJerk.SetConfigAndInput(data.MotionProfile.Jerk);
			config.MotionProfileJolt.SetConfigAndInput(data.MotionProfile.Jolt);

			// These two settings pair with the ones that ConfigToData passes into
			// toMotionProfileData as the minimum and maximum following errors.
			config.MotionProfileMaximumFollowingError.SetConfigAndInput(data.MotionProfile.MaximumFollowingError);
			config.MotionProfileMinimumFollowingError.SetConfigAndInput(data.MotionProfile.MinimumFollowingError);

			// PID gains are loaded last; the output limits for both PIDs were already set above.
			LoadPidData(config.VelocityPid, data.VelocityPid);
			LoadPidData(config.TorquePid, data.TorquePid);
		}

		/// <summary>
		/// data.CamTables must be non-null. An empty list leaves the repository empty after the
		/// Clear, and any earlier cam objects are gone.
		/// </summary>
		public void LoadNonModuleDataToConfig(SubsystemData data)
		{
			// The repository is cleared first so loading replaces the existing cam tables rather
			// than adding to them.
			_camObjectRepository.Clear();
			foreach (var camTable in data.CamTables)
				_camObjectAdder.Add(camTable);

			_subsystemConfig.ConnectionTimeoutSecond.SetConfigAndInput(data.ConnectionTimeoutSecond);
			_subsystemConfig.Cycle.SetConfigAndInput(data.Cycle);

			_subsystemConfig.AutoRepair.SetConfigAndInput(data.AutoRepair);
			_subsystemConfig.AutoRestart.SetConfigAndInput(data.AutoRestart);

			_subsystemConfig.Dc.SetConfigAndInput(data.Dc);
			_subsystemConfig.DcMasterShift.SetConfigAndInput(data.DcMasterShift);
			_subsystemConfig.DcCheck.SetConfigAndInput(data.DcCheck);

			_subsystemConfig.HotConnect.SetConfigAndInput(data.HotConnect);
			_subsystemConfig.Redundancy.SetConfigAndInput(data.Redundancy);

			// The bare access mode is wrapped again, because ConfigToData saved only
			// ConfigValue.Value.
			_subsystemConfig.Access.SetConfigAndInput(new AccessModeWrapper(data.Access));

			_subsystemConfig.SynchronizedControlMode.SetConfigAndInput(data.SynchronizedControlMode);

			_subsystemConfig.AxisInput.SetConfigAndInput(data.AxisInput);
			_subsystemConfig.AxisOutput.SetConfigAndInput(data.AxisOutput);

			_subsystemConfig.SecondEncoder.SetConfigAndInput(data.SecondEncoder);

			_subsystemConfig.ServerLog.SetConfigAndInput(data.ServerLog);

			_subsystemConfig.TouchProbe.SetConfigAndInput(data.TouchProbe);

			_subsystemConfig.ActualVelocity.SetConfigAndInput(data.ActualVelocity);
			_subsystemConfig.ActualTorque.SetConfigAndInput(data.ActualTorque);
			_subsystemConfig.ActualCurrent.SetConfigAndInput(data.ActualCurrent);
			_subsystemConfig.FollowingError.SetConfigAndInput(data.FollowingError);

			_subsystemConfig.TorqueOffset.SetConfigAndInput(data.TorqueOffset);

			_subsystemConfig.RequestedAxisCount.SetConfigAndInput(data.RequestedAxisCount);
			_subsystemConfig.RequestedIoCount.SetConfigAndInput(data.RequestedIoCount);
		}

		/// <summary>
		/// Copies the gains only. MaximumOutput and MinimumOutput in pidData are ignored here,
		/// since LoadToAxisConfig has already written them to the axis settings.
		/// </summary>
		private void LoadPidData(PidConfig config, PidData pidData)
		{
			config.KP.SetConfigAndInput(pidData.KP);
			config.KD.SetConfigAndInput(pidData.KD);

			config.KAA.SetConfigAndInput(pidData.KAA);
			config.KAD.SetConfigAndInput(pidData.KAD);

			config.KV.SetConfigAndInput(pidData.KV);
			config.KI.SetConfigAndInput(pidData.KI);
			config.KDUseSecondEncoder.SetConfigAndInput(pidData.KDUseSecondEncoder);
			config.KIStoppedOnly.SetConfigAndInput(pidData.KIStoppedOnly);
			config.ReducedGainsDelay.SetConfigAndInput(pidData.ReducedGainsDelay);
			config.RgFactor.SetConfigAndInput(pidData.RgFactor);
			config.KILimitPercent.SetConfigAndInput(pidData.KILimitPercent);
			config.KJ.SetConfigAndInput(pidData.KJ);
		}

		private void LoadSwitchData(SwitchConfig config, SwitchData sensorData)
		{
			// A missing switch entry leaves the current switch settings unchanged.
			if (sensorData == null)
			{
				return;
			}

			config.BitOffset.SetConfigAndInput(sensorData.BitOffset);
			config.Enabled.SetConfigAndInput(sensorData.Enabled);
			config.Invert.SetConfigAndInput(sensorData.Invert);
			if(sensorData.Module != null)
			{
				// Setting the flag to true makes a later save write Module again, because
				// toSwitchData checks this flag.
				config.IsModuleSettingExist.SetConfigAndInput(true);
				config.Index.SetConfigAndInput(sensorData.Module.Index);
				// Any module type other than Io is loaded as Axis.
				config.ModuleType.SetConfigAndInput(sensorData.Module.ModuleType == ModuleType.IO ? new ModuleTypeWrapper(ModuleType.IO) : new ModuleTypeWrapper(ModuleType.Axis));
			}
			else
			{
				// Index and ModuleType keep their old values here. toSwitchData ignores them while
				// the flag is false.
				config.IsModuleSettingExist.SetConfigAndInput(false);
			}
		}

		/// <summary>
		/// Writes the numerator, the denominator and the invert flag only. A null unitData throws
		/// on its first read.
		/// </summary>
		private void LoadUnitData(UnitConfig config, UnitConversion unitData)
		{
			config.Denominator.SetConfigAndInput(unitData.Denominator);
			config.Denominator.SetConfigAndInput(unitData.Denominator);
			config.Numerator.SetConfigAndInput(unitData.Numerator);
			config.Invert.SetConfigAndInput(unitData.Invert);
		}

		/// <summary>
		/// Shared by the axis and I/O loads and virtual so that subclasses can change how module
		/// fields are restored. The model given here becomes the owner of each rebuilt SDO command.
		/// </summary>
		protected virtual void LoadModuleData(IModuleConfig config, IModuleModel module, ModuleData data)
		{
			// Each identity and addressing field is written straight from data, with no check
			// against the module that is currently connected.
			config.Index.SetConfigAndInput(data.Index);
			config.CustomName.SetConfigAndInput(data.CustomName);
			config.Alias.SetConfigAndInput(data.Alias);
			config.Name.SetConfigAndInput(data.Name);
			config.ProductCode.SetConfigAndInput(data.ProductCode);
			config.RevisionNumber.SetConfigAndInput(data.RevisionNumber);
			config.SerialNumber.SetConfigAndInput(data.SerialNumber);
			config.VendorId.SetConfigAndInput(data.VendorId);
			config.SlaveId.SetConfigAndInput(data.SlaveId);
			config.SlotId.SetConfigAndInput(data.SlotId);
			config.AliasAddress.SetConfigAndInput(data.AliasAddress);
			config.IsIncludedForExport.SetConfigAndInput(data.IsIncludedForExport);

			// When the saved data has no SDO command list, the existing commands are kept; an
			// empty list clears them.
			if(data.SdoInitCommands != null)
				config.SdoInitCommands = new ObservableCollection<ISdoInitCommand>(data.SdoInitCommands.Select(a => new SdoInitCommand(module, config, _messageBoxService)
				{
					Title = a.Title,
					ObjectIndex = a.ObjectIndex,
					SubIndex = a.SubIndex,
					Type = a.Type.ByName<global::ESIBase.SdoDataType>(),
					Format = a.Format,
					Encoding = a.Encoding,
					InitialValueText = a.InitialValue,
				}));
		}
	}
}
