/*
 * Loads a saved SubsystemData snapshot, like the one DataGenerator builds, back into the live
 * configuration. LoadNonModuleDataToConfig replaces the cam tables and the subsystem-wide
 * settings. LoadIoDataToConfig and LoadAxisDataToConfig each load one module. Module fields and
 * SDO start-up commands go through the LoadModuleData override in this class. Variable and command
 * lists are rebuilt as new ObservableCollections bound to the target module and config, so a load
 * replaces what was there instead of merging with it.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System.Linq;
using System.Collections.ObjectModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Writes saved data back into live settings through SetConfigAndInput, so both the stored
    /// value and the editable input match the file.
    /// </summary>
    public class DataLoader : DataToConfig, IDataLoader
    {
        /// <summary>
        /// These dependencies go to the DataToConfig base and are also kept here, because this
        /// class's own methods use them directly.
        /// </summary>
        private readonly ICamObjectAdder _camObjectAdder;
        private readonly ISubsystemConfig _subsystemConfig;
        private readonly ICamObjectRepository _camObjectRepository;

        private readonly IVariableNameValidator _varNameValidator;
        private readonly IKMessageBoxService _messageBoxService;
        public DataLoader(ISubsystemConfig subsystemConfig, ICamObjectRepository camObjectRepository, IVariableNameValidator varNameValidator,
            ICamObjectAdder camObjectAdder, IKMessageBoxService messageBoxService)
            : base(subsystemConfig, camObjectRepository, varNameValidator, camObjectAdder, messageBoxService)
        {
            _subsystemConfig = subsystemConfig;
            _camObjectRepository = camObjectRepository;
            _varNameValidator = varNameValidator;
            _camObjectAdder = camObjectAdder;
            _messageBoxService = messageBoxService;
        }
        /// <summary>
        /// The shared module fields are loaded first, then the lengths; the variable collections
        /// are replaced outright, not merged.
        /// </summary>
        public void LoadIoDataToConfig(IIoConfig config, IIoModel io, IoModuleData data)
        {
            // Runs first, so the shared module fields and SDO commands are written before the
            // input and output lengths.
            LoadModuleData(config, io, data);
            config.InputLength.SetConfigAndInput(data.InputLength);
            config.OutputLength.SetConfigAndInput(data.OutputLength);

            // Each variable is bound to this module and config and given the name validator and
            // message box service.
            config.InputVariables = new ObservableCollection<IInputVar>(data.InputVariables.Select(a => new InputVar(io, config, _varNameValidator, _messageBoxService)
            {
                Name = a.Name,
                Type = a.Type.ByName<global::ESIBase.IoDataType>(),
                Offset = a.Offset,
                Format = a.Format,
                ConversionInfo = new ValueConversionInfo(a.ConversionInfo)
            }));
            // Outputs use the same mapping as inputs. A null InputVariables or OutputVariables
            // list makes Select throw, so both must be present. Type is matched by name from the
            // saved ProjectLoader enum to the ESIBase enum, which reverses the by-name conversion
            // DataGenerator does when saving.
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
        /// The axis settings as DataToConfig loads them, with this loader's module fields.
        /// </summary>
        public void LoadAxisDataToConfig(IAxisConfig config, IAxisModel axis, AxisData data)
        {
            // Delegates to the base-class routine. Any LoadModuleData call that routine makes on
            // this object is dispatched to the override below.
            LoadToAxisConfig(config, axis, data);
        }

        /// <summary>
        /// IsLoadingConfig stays true while values are written and goes back to false only at the
        /// end; an exception partway through would leave it set.
        /// </summary>
        public void LoadNonModuleDataToConfig(SubsystemData data)
        {
            // Set before the cam tables and settings change and cleared only after the last write,
            // so every write below happens with the flag raised.
            _subsystemConfig.IsLoadingConfig = true;

            // Existing cam tables are cleared before the saved ones are added, so a load replaces
            // them rather than appending.
            _camObjectRepository.Clear();
            // A null CamTables list makes this foreach throw after the repository has already been
            // cleared, leaving no cam tables and IsLoadingConfig still true.
            foreach (var item in data.CamTables)
            {
                // Each saved table goes through the adder rather than straight into the
                // repository.
                _camObjectAdder.Add(item);
            }

            _subsystemConfig.ConnectionTimeoutSecond.SetConfigAndInput(data.ConnectionTimeoutSecond);
            _subsystemConfig.Cycle.SetConfigAndInput(data.Cycle);
            _subsystemConfig.AutoRepair.SetConfigAndInput(data.AutoRepair);
            _subsystemConfig.AutoRestart.SetConfigAndInput(data.AutoRestart);
            _subsystemConfig.Dc.SetConfigAndInput(data.Dc);
            _subsystemConfig.DcMasterShift.SetConfigAndInput(data.DcMasterShift);
            _subsystemConfig.DcCheck.SetConfigAndInput(data.DcCheck);
            _subsystemConfig.HotConnect.SetConfigAndInput(data.HotConnect);
            // Access comes next. DataGenerator saves a null Access as 0, so a snapshot taken with
            // no access mode is loaded back as an AccessModeWrapper around 0, not as null.
            _subsystemConfig.Redundancy.SetConfigAndInput(data.Redundancy);
            // The saved numeric access mode is wrapped again, mirroring the unwrap done when
            // saving.
            _subsystemConfig.Access.SetConfigAndInput(new AccessModeWrapper(data.Access));
            _subsystemConfig.SynchronizedControlMode.SetConfigAndInput(data.SynchronizedControlMode);
            _subsystemConfig.AxisInput.SetConfigAndInput(data.AxisInput);
            _subsystemConfig.AxisOutput.SetConfigAndInput(data.AxisOutput);
            _subsystemConfig.SecondEncoder.SetConfigAndInput(data.SecondEncoder);
            _subsystemConfig.ServerLog.SetConfigAndInput(data.ServerLog);
            _subsystemConfig.ProfilePosition.SetConfigAndInput(data.ProfilePosition);
            _subsystemConfig.TouchProbe.SetConfigAndInput(data.TouchProbe);
            _subsystemConfig.ActualVelocity.SetConfigAndInput(data.ActualVelocity);
            _subsystemConfig.ActualTorque.SetConfigAndInput(data.ActualTorque);
            _subsystemConfig.ActualCurrent.SetConfigAndInput(data.ActualCurrent);
            _subsystemConfig.FollowingError.SetConfigAndInput(data.FollowingError);
            _subsystemConfig.TorqueOffset.SetConfigAndInput(data.TorqueOffset);
            _subsystemConfig.RequestedAxisCount.SetConfigAndInput(data.RequestedAxisCount);
            _subsystemConfig.RequestedIoCount.SetConfigAndInput(data.RequestedIoCount);
            _subsystemConfig.Alias.SetConfigAndInput(data.Alias);
            _subsystemConfig.SaveAndRestorePositionOffset.SetConfigAndInput(data.SaveAndRestorePositionOffset);
            _subsystemConfig.PositionOffsetFilePath.SetConfigAndInput(data.PositionOffsetSavePath);

            _subsystemConfig.IsLoadingConfig = false;
        }

        /// <summary>
        /// MaximumOutput and MinimumOutput are not loaded here, since those limits are separate
        /// settings on the axis config.
        /// </summary>
        private void LoadPidData(PidConfig config, PidData pidData)
        {
            // Only the gains and their switches are written. The PidData output limits are left
            // for the caller to apply to the separate axis settings.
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

        /// <summary>
        /// A null switch leaves the config untouched.
        /// </summary>
        private void LoadSwitchData(SwitchConfig config, SwitchData sensorData)
        {
            // A null argument is accepted here. The PID and unit loaders, by contrast, dereference
            // their data directly.
            if (sensorData==null)
            {
                return;
            }

            config.BitOffset.SetConfigAndInput(sensorData.BitOffset);
            config.Enabled.SetConfigAndInput(sensorData.Enabled);
            config.Invert.SetConfigAndInput(sensorData.Invert);

            // A missing Module clears IsModuleSettingExist; any module type other than IO is
            // loaded as Servo.
            if(sensorData.Module !=null)
            {
                // This mirrors DataGenerator.toSwitchData. A switch saved with
                // IsModuleSettingExist true carries a Module, and loading it sets the flag back to
                // true with the same Index.
                config.IsModuleSettingExist.SetConfigAndInput(true);
                config.Index.SetConfigAndInput(sensorData.Module.Index);
                // Only ModuleType.IO is kept as is, and every other saved type is written as
                // ModuleType.Axis. For example, a saved IO switch loads as IO, and any other saved
                // value loads as Axis.
                config.ModuleType.SetConfigAndInput(sensorData.Module.ModuleType == ModuleType.IO ? new ModuleTypeWrapper(ModuleType.IO) : new ModuleTypeWrapper(ModuleType.Axis));
            }
            else
            {
                config.IsModuleSettingExist.SetConfigAndInput(false);
                return;
            }
        }

        /// <summary>
        /// Writes the denominator, numerator and invert flag from the saved UnitConversion. A null
        /// unitData throws on the first access.
        /// </summary>
        private void LoadUnitData(UnitConfig config,Base.Class.UnitConversion unitData)
        {
            config.Denominator.SetConfigAndInput(unitData.Denominator);
            config.Denominator.SetConfigAndInput(unitData.Denominator);
            config.Numerator.SetConfigAndInput(unitData.Numerator);
            config.Invert.SetConfigAndInput(unitData.Invert);
        }

        /// <summary>
        /// Overrides DataToConfig.LoadModuleData. It writes the scalar identity and option fields
        /// first and handles the SDO command list last.
        /// </summary>
        protected override void LoadModuleData(IModuleConfig config, IModuleModel module, ModuleData data)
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
            config.SlotId.SetConfigAndInput(data.SlotId);
            config.AliasAddress.SetConfigAndInput(data.AliasAddress);
            config.ExplicitId.SetConfigAndInput(data.ExplicitId);
            config.PhysAddress.SetConfigAndInput(data.PhysAddress);
            config.Prohibited.SetConfigAndInput(data.Prohibited);
            config.DictionaryFromSdoInfo.SetConfigAndInput(data.DictionaryFromSdoInfo);
            config.IsIncludedForExport.SetConfigAndInput(data.IsIncludedForExport);
            config.Simulation.SetConfigAndInput(data.Simulation);

            // A null list keeps the current commands; a missing Transition is loaded as "SO".
            if (data.SdoInitCommands != null)
            {
                // Each command is bound to the given module and config. Only InitialValueText is
                // restored, not InitialValue, whereas DataGenerator saves both.
                config.SdoInitCommands = new ObservableCollection<ISdoInitCommand>(data.SdoInitCommands.Select(cmdData => new SdoInitCommand(module,config,_messageBoxService,null)
                {
                    Title = cmdData.Title,
                    ObjectIndex = cmdData.ObjectIndex,
                    SubIndex = cmdData.SubIndex,
                    Type = cmdData.Type.ByName<global::ESIBase.SdoDataType>(),
                    ArrayElementType = cmdData.ArrayElementType?.ByName<global::ESIBase.SdoArrayElementType>(),
                    BitSize = cmdData.BitSize,
                    Format = cmdData.Format,
                    Transition = cmdData.Transition ?? "SO",
                    Encoding = cmdData.Encoding,
                    InitialValueText = cmdData.InitialValueText
                }));
            }
        }
    }
}
