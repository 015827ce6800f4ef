/*
 * Holds the editable configuration of one motion axis as a set of Setting objects. Each Setting
 * pairs a value the user configures with the actual value read from the axis model, and this class
 * keeps the actual side current. The constructor builds every setting with its diff and error
 * suppression rules, text parser and validator callbacks. It then hooks the axis and its nested
 * unit, switch and PID objects, but only when the axis is online, and seeds config, input and
 * actual values in one pass. Later axis changes funnel into UpdateSettingValuesByAxis with the
 * ActualValue target, so only the actual side is overwritten. Control mode is reduced to an axis
 * mode and compared between config and actual, and a change in that comparison is broadcast
 * through the MVVM Light messenger.
 */
extern alias AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.AppCore;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Builds on ModuleConfig, whose UpdateValuesByModule and UpdateValues are used throughout to
    /// copy axis values into settings according to an UpdateTarget.
    /// </summary>
    public class AxisConfig : ModuleConfig, IAxisConfig
    {
        /// <summary>
        /// Created from the factory with this instance before any setting exists, because most
        /// settings below capture its Validate_ and TriggerValidations_ methods as callbacks.
        /// </summary>
        private readonly IAxisConfigValidator _validator;
        private IAxisModel _axis;
        /// <summary>
        /// The nested-object fields start null and remember the unit, switch and PID instances that
        /// Axis_PropertyChanged last hooked, so that a replaced object can be unhooked from its old
        /// instance first.
        /// </summary>
        private UnitConversion _unit;
        private UnitConversion _internalUnit;
        private Switch _homingSwitch;
        private Switch _positiveLimitSwitch;
        private Switch _negativeLimitSwitch;
        private McPidSettings _velocityPid;
        private McPidSettings _torquePid;
        /// <summary>
        /// One logger for the class, named after the declaring type found through reflection.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        public AxisConfig(string customName, IAxisModel axis, AxisConfigValidatorFactory axisConfigValidatorFactory, ModuleConfigValidatorFactory moduleConfigValidatorFactory, IConfigToolSettings configToolSettings) 
            : base(axis, customName, moduleConfigValidatorFactory, configToolSettings)
        {
            _validator = axisConfigValidatorFactory.Create(this);
            // One instance of each rule object is shared by nearly all settings below rather than
            // being created per setting.
            var disableDiffWhenOfflineOrManual = new DisableDiffWhenOfflineOrManual(axis);
            var disableErrorWhenManual = new DisableErrorWhenManual(axis);

            // Control mode uses DisableDiffWhenOffline instead of the shared offline-or-manual
            // rule. Its compare delegate checks only the mapped axis mode, so two control modes
            // that GetAxisMode maps to the same AxisMode do not count as a config/actual
            // difference.
            InitialControlMode = new Setting<McControlModeWrapper>(
                new DisableDiffWhenOffline(axis),
                disableErrorWhenManual,
                nameof(InitialControlMode))
            {
                CustomCompareAlgorithm = (configVal, actualVal) => AxisModeHelper.GetAxisMode(configVal.Value) == AxisModeHelper.GetAxisMode(actualVal.Value)
            };
            // After the two rule objects and the name come a text-to-value parser and a text
            // validator; here typed text is parsed as a nullable uint before Validate_Resolution
            // sees it.
            Resolution = new Setting<uint>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(Resolution),
                KNullableHelper.ToNullableUInt(), _validator.Validate_Resolution);
            UnitConversion = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                nameof(UnitConversion));
            // Unit and SecondEncoder are composite configs whose Numerator, Denominator and Invert
            // settings are filled one by one in UpdateSettingValuesByAxis.
            Unit = new UnitConfig(axis, nameof(Unit), _validator);
            SecondEncoder = new UnitConfig(axis, nameof(SecondEncoder), _validator);
            // Named arguments here pass the same parser and validator slots that the other numeric
            // settings fill positionally.
            PosToVelRatio = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(PosToVelRatio),
                textToValue: KNullableHelper.ToNullableDouble(), textInputValidator: _validator.Validate_PosToVelRatio);
            TorqueReverse = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(TorqueReverse));
            EnableModulo = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(EnableModulo));
            ModuloValue = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(ModuloValue),
                KNullableHelper.ToNullableDouble(), _validator.Validate_ModuloValue);
            // All four soft-limit settings get the same
            // TriggerValidations_PositiveAndNegativeSoftLimit callback, so the enable flags and
            // both limit values are tied to one cross-field validation.
            EnablePositiveSoftLimit = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(EnablePositiveSoftLimit),
                _validator.TriggerValidations_PositiveAndNegativeSoftLimit);
            EnableNegativeSoftLimit = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(EnableNegativeSoftLimit), 
                _validator.TriggerValidations_PositiveAndNegativeSoftLimit);
            PositiveSoftLimit = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(PositiveSoftLimit),
                KNullableHelper.ToNullableDouble(), _validator.Validate_PositiveSoftLimit, _validator.TriggerValidations_PositiveAndNegativeSoftLimit);
            NegativeSoftLimit = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(NegativeSoftLimit),
                KNullableHelper.ToNullableDouble(), _validator.Validate_NegativeSoftLimit, _validator.TriggerValidations_PositiveAndNegativeSoftLimit);
            // Switch composites take no validator; their fields are filled by updateSwitch.
            NegativeLimit = new SwitchConfig(axis, nameof(NegativeLimit));
            PositiveLimit = new SwitchConfig(axis, nameof(PositiveLimit));
            HomeSwitch = new SwitchConfig(axis, nameof(HomeSwitch));
            SlaveHomingMode = new Setting<int>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(SlaveHomingMode),
                KNullableHelper.ToNullableInt(), _validator.Validate_Homing_SlaveHomingMode);
            SlaveHomeOffset = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(SlaveHomeOffset),
                KNullableHelper.ToNullableDouble(), _validator.Validate_Homing_SlaveHomeOffset);
            MotionProfileType = new Setting<MotionProfileTypeWrapper>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(MotionProfileType));
            // Maximum velocity and the velocity PID output bounds share
            // TriggerValidations_MaxMinVelocity, so an edit to any of the three reaches the same
            // cross-check.
            MotionProfileMaximumVelocity = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(MotionProfileMaximumVelocity),
                KNullableHelper.ToNullableDouble(), _validator.Validate_MaxVelocity, _validator.TriggerValidations_MaxMinVelocity);
            VelocityPidMaximumOutput = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(VelocityPidMaximumOutput),
                KNullableHelper.ToNullableDouble(), _validator.Validate_MaxVelocityPid, _validator.TriggerValidations_MaxMinVelocity);
            VelocityPidMinimumOutput = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(VelocityPidMinimumOutput),
                KNullableHelper.ToNullableDouble(), _validator.Validate_MinVelocityPid, _validator.TriggerValidations_MaxMinVelocity);
            // The torque PID output bounds form a second pair sharing
            // TriggerValidations_MaxMinTorque.
            TorquePidMaximumOutput = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(TorquePidMaximumOutput),
                KNullableHelper.ToNullableDouble(), _validator.Validate_MaxTorquePid, _validator.TriggerValidations_MaxMinTorque);
            TorquePidMinimumOutput = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(TorquePidMinimumOutput),
                KNullableHelper.ToNullableDouble(), _validator.Validate_MinTorquePid, _validator.TriggerValidations_MaxMinTorque);
            MotionProfileAcceleration = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(MotionProfileAcceleration), 
                KNullableHelper.ToNullableDouble(), _validator.Validate_MaxAcceleration);
            MotionProfileDeceleration = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(MotionProfileDeceleration), 
                KNullableHelper.ToNullableDouble(), _validator.Validate_MaxDeceleration);
            MotionProfileJerk = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(MotionProfileJerk),
                KNullableHelper.ToNullableDouble(), _validator.Validate_MaxJerk);
            MotionProfileJolt = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(MotionProfileJolt),
                KNullableHelper.ToNullableDouble(), _validator.Validate_MaxJolt);
            MotionProfileMaximumFollowingError = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(MotionProfileMaximumFollowingError),
                KNullableHelper.ToNullableDouble(), _validator.Validate_MaxPositionLag);
            MotionProfileMinimumFollowingError = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(MotionProfileMinimumFollowingError),
                KNullableHelper.ToNullableDouble(), _validator.Validate_IntargetRange);
            FeedbackDelay = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, nameof(FeedbackDelay),
                KNullableHelper.ToNullableDouble(), _validator.Validate_FeedbackDelay);

            // Gain settings for each PID loop live in PidConfig; their output bounds are the
            // separate top-level settings above.
            VelocityPid = new PidConfig(axis, nameof(VelocityPid), _validator);
            TorquePid = new PidConfig(axis, nameof(TorquePid), _validator);

            // Both save-and-restore settings use DisableDiffAlways, and their error rule depends
            // on configToolSettings rather than on the axis state.
            SaveAndRestoreActualPositionOffset = new Setting<bool>(new DisableDiffAlways(), new DisableErrorWhenSaveAndRestorePositionOffsetNotSupported(configToolSettings), nameof(SaveAndRestoreActualPositionOffset));
            ActualPositionOffsetForRestore = new Setting<double>(new DisableDiffAlways(), new DisableErrorWhenSaveAndRestorePositionOffsetNotSupported(configToolSettings), nameof(ActualPositionOffsetForRestore),
                KNullableHelper.ToNullableDouble(), _validator.Validate_ActualPositionOffsetForRestore);
            // Order matters: watch assigns _axis, which UpdateSettingValuesByAxis dereferences, so
            // calling the update first would fail on a null _axis. For an online axis watch
            // already writes actual values, and the next call then writes config, input and actual
            // values for every setting.
            watch(axis);
            UpdateSettingValuesByAxis(UpdateTarget.ConfigInputAndActual);
            // Runs only after every setting and composite has been created.
            WatchInnerConfigChange();

            // Attached after the initial fill, so the first values written above do not pass
            // through this handler and AxisModeConfigActualDiff is first computed when either
            // value changes later.
            InitialControlMode.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(InitialControlMode.ConfigValue):
                        RaisePropertyChanged(nameof(AxisMode_ConfigValue));
                        UpdateAxisModeConfigActualDiff();
                        break;
                    case nameof(InitialControlMode.ActualValue):
                        RaisePropertyChanged(nameof(AxisMode_ActualValue));
                        UpdateAxisModeConfigActualDiff();
                        break;
                }
            };
            // Forwards diff changes from this object to any messenger listener; the setter raises
            // this name only when the flag really flips.
            this.PropertyChanged += (s, e) =>
            {
                if(e.PropertyName == nameof(AxisModeConfigActualDiff))
                    Messenger.Default.Send(new AxisModeDiffChangedMessgage());
            };
            
        }

        public override ModuleType ModuleType => ModuleType.Axis;

        #region Motion Control Mode

        public Setting<McControlModeWrapper> InitialControlMode { get; }
        /// <summary>
        /// Keeps an existing motion control mode when Motion is requested. For example, if the
        /// config already holds a motion mode, asking for Motion returns early. Asking for any
        /// other axis mode replaces both config and input with that mode's default control mode.
        /// </summary>
        public void SetAxisModeConfigValue(AxisMode axisMode)
        {
            if (axisMode == AxisMode.Motion && AxisModeHelper.IsMotionMode(InitialControlMode.ConfigValue.Value))
            {
                return;
            }

            InitialControlMode.SetConfigAndInput(new McControlModeWrapper(AxisModeHelper.GetDefaultControlMode(axisMode)));

        }
        /// <summary>
        /// Derived on every read from the configured control mode; the PropertyChanged handler in
        /// the constructor raises its change notification.
        /// </summary>
        public AxisMode AxisMode_ConfigValue => AxisModeHelper.GetAxisMode(InitialControlMode.ConfigValue.Value);

        public AxisMode AxisMode_ActualValue => AxisModeHelper.GetAxisMode(InitialControlMode.ActualValue.Value);

        /// <summary>
        /// Backing field for AxisModeConfigActualDiff; starts false.
        /// </summary>
        private bool axisModeConfigActualDiff;

        public bool AxisModeConfigActualDiff
        {
            get => axisModeConfigActualDiff;
            // Private so that only UpdateAxisModeConfigActualDiff sets it. It raises notifications
            // only on a real change, and also raises IsConfigMotionButActualManual because that
            // property is derived from this flag.
            private set
            {
                if (axisModeConfigActualDiff == value) return;
                axisModeConfigActualDiff = value;
                RaisePropertyChanged(nameof(AxisModeConfigActualDiff));
                RaisePropertyChanged(nameof(IsConfigMotionButActualManual));
            }
        }

        /// <summary>
        /// The project sets the axis to motion while the drive is in manual mode.
        /// </summary>
        public bool IsConfigMotionButActualManual => AxisModeConfigActualDiff && AxisMode_ConfigValue == AxisMode.Motion;

        /// <summary>
        /// Called from both branches of the control mode handler, so a change on either side
        /// recomputes the comparison.
        /// </summary>
        private void UpdateAxisModeConfigActualDiff()
        {
            AxisModeConfigActualDiff = AxisMode_ConfigValue != AxisMode_ActualValue;
        }
        #endregion

        #region General
        /// <summary>
        /// GetUnitPerRevolutionConfigValue treats the configured resolution as the count per motor
        /// revolution.
        /// </summary>
        public Setting<UInt32> Resolution { get; }

        #endregion

        #region Unit
        public Setting<Boolean> UnitConversion { get; }

        public UnitConfig Unit { get; }

        public UnitConfig SecondEncoder { get; }
        #endregion

        public Setting<Double> PosToVelRatio { get; }

        #region torque & Modulo & SoftLimit

        public Setting<Boolean> TorqueReverse { get; }

        public Setting<Boolean> EnableModulo { get; }

        public Setting<Double> ModuloValue { get; }

        public Setting<Boolean> EnablePositiveSoftLimit { get; }

        public Setting<Boolean> EnableNegativeSoftLimit { get; }

        public Setting<Double> PositiveSoftLimit { get; }

        public Setting<Double> NegativeSoftLimit { get; }

        public SwitchConfig NegativeLimit { get; }

        public SwitchConfig PositiveLimit { get; }

        public SwitchConfig HomeSwitch { get; }

        #endregion

        #region HOMING

        public Setting<int> SlaveHomingMode { get; }

        public Setting<double> SlaveHomeOffset { get; }

        #endregion

        #region MOTION
        public Setting<MotionProfileTypeWrapper> MotionProfileType { get; }
        public Setting<Double> MotionProfileMaximumVelocity { get; }

        public Setting<Double> VelocityPidMaximumOutput { get; }

        public Setting<Double> VelocityPidMinimumOutput { get; }

        public Setting<Double> TorquePidMaximumOutput { get; }

        public Setting<Double> TorquePidMinimumOutput { get; }

        public Setting<Double> MotionProfileAcceleration { get; }

        public Setting<Double> MotionProfileDeceleration { get; }

        public Setting<Double> MotionProfileJerk { get; }

        public Setting<Double> MotionProfileJolt { get; }

        public Setting<Double> MotionProfileMaximumFollowingError { get; }

        public Setting<Double> MotionProfileMinimumFollowingError { get; }

        public Setting<double> FeedbackDelay { get; }

        public PidConfig VelocityPid { get; }

        public PidConfig TorquePid { get; }

        #endregion


        #region Save and Restore
        public Setting<bool> SaveAndRestoreActualPositionOffset { get; }

        public Setting<double> ActualPositionOffsetForRestore { get; }
        #endregion


        #region Watch and Update Settings by Axis
        /// <summary>
        /// Unhooks the previously watched axis before replacing it, then hooks the new one only if
        /// it is online. An offline axis therefore gets no event-driven refresh and keeps whatever
        /// values the constructor wrote.
        /// </summary>
        private void watch(IAxisModel axis)
        {
            if (_axis != null)
            {
                _axis.PropertyChanged -= Axis_PropertyChanged;

                _axis.Unit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.SecondEncoder.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.HomeSwitch.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.PositiveLimit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.NegativeLimit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.VelocityPid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.TorquePid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
            }

            _axis = axis;
            if (_axis.IsOnline)
            {
                // Actual values are copied before the handlers are attached, so the settings start
                // current for an online axis.
                UpdateSettingValuesByAxis(UpdateTarget.ActualValue);

                _axis.PropertyChanged += Axis_PropertyChanged;

                _axis.Unit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.SecondEncoder.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.HomeSwitch.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.PositiveLimit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.NegativeLimit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.VelocityPid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.TorquePid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
            }
        }

        /// <summary>
        /// Handles replacement of a nested object on the axis by moving the subscription from the
        /// old tracked instance to the new one.
        /// </summary>
        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IAxisModel.Unit):
                    if (_unit != null)
                    {
                        _unit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _unit = _axis.Unit;
                    _unit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case nameof(IAxisModel.SecondEncoder):
                    if (_internalUnit != null)
                    {
                        _internalUnit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _internalUnit = _axis.SecondEncoder;
                    _internalUnit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case nameof(IAxisModel.HomeSwitch):
                    if (_homingSwitch != null)
                    {
                        _homingSwitch.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _homingSwitch = _axis.HomeSwitch;
                    _homingSwitch.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case nameof(IAxisModel.PositiveLimit):
                    if (_positiveLimitSwitch != null)
                    {
                        _positiveLimitSwitch.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _positiveLimitSwitch = _axis.PositiveLimit;
                    _positiveLimitSwitch.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case nameof(IAxisModel.NegativeLimit):
                    if (_negativeLimitSwitch != null)
                    {
                        _negativeLimitSwitch.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _negativeLimitSwitch = _axis.NegativeLimit;
                    _negativeLimitSwitch.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case nameof(IAxisModel.VelocityPid):
                    if (_velocityPid != null)
                    {
                        _velocityPid.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _velocityPid = _axis.VelocityPid;
                    _velocityPid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case nameof(IAxisModel.TorquePid):
                    if (_torquePid != null)
                    {
                        _torquePid.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _torquePid = _axis.TorquePid;
                    _torquePid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
            }
            // Runs for every property name, not only the nested-object cases, so any axis property
            // change refreshes all actual values.
            UpdateSettingValuesByAxis(UpdateTarget.ActualValue);
        }

        /// <summary>
        /// Any change inside a nested unit, switch or PID object triggers the same full refresh of
        /// actual values.
        /// </summary>
        private void AxisComplexTypeProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateSettingValuesByAxis(UpdateTarget.ActualValue);
        }

        /// <summary>
        /// Copies every axis value into its matching setting, with updateTarget choosing which
        /// sides are written. The constructor uses ConfigInputAndActual once, and the event
        /// handlers use ActualValue so that the user's config edits are kept. It reads _axis
        /// directly, so it must not run before watch.
        /// </summary>
        public void UpdateSettingValuesByAxis(UpdateTarget updateTarget)
        {
            #region update value
            _logger.Debug($"{nameof(UpdateSettingValuesByAxis)} updateTarget:{updateTarget} start");
            // Module-level values handled by the base class go first, then the axis-specific ones.
            UpdateValuesByModule(_axis, updateTarget);

            // The raw control mode is wrapped so the setting can use its axis-mode compare
            // delegate.
            UpdateValues(InitialControlMode, new McControlModeWrapper(_axis.ControlMode), updateTarget);
            UpdateValues(Resolution, _axis.Resolution, updateTarget);
            UpdateValues(PosToVelRatio, _axis.PosToVelRatio, updateTarget);
            // The axis stores a polarity; GetTorqueReverse converts it into the boolean that the
            // setting holds.
            UpdateValues(TorqueReverse, McPolarityExtensions.GetTorqueReverse(_axis.TorqueReverse), updateTarget);
            UpdateValues(EnableModulo, _axis.EnableModulo, updateTarget);
            UpdateValues(ModuloValue, _axis.ModuloValue, updateTarget);
            UpdateValues(UnitConversion, _axis.UnitConversion, updateTarget);
            UpdateValues(Unit.Numerator, _axis.Unit.Numerator, updateTarget);
            UpdateValues(Unit.Denominator, _axis.Unit.Denominator, updateTarget);
            UpdateValues(Unit.Invert, _axis.Unit.Invert, updateTarget);
            UpdateValues(SecondEncoder.Numerator, _axis.SecondEncoder.Numerator, updateTarget);
            UpdateValues(SecondEncoder.Denominator, _axis.SecondEncoder.Denominator, updateTarget);
            UpdateValues(SecondEncoder.Invert, _axis.SecondEncoder.Invert, updateTarget);
            UpdateValues(EnablePositiveSoftLimit, _axis.EnablePositiveSoftLimit, updateTarget);
            UpdateValues(EnableNegativeSoftLimit, _axis.EnableNegativeSoftLimit, updateTarget);
            UpdateValues(PositiveSoftLimit, _axis.PositiveSoftLimit, updateTarget);
            UpdateValues(NegativeSoftLimit, _axis.NegativeSoftLimit, updateTarget);
            // Each switch is written through updateSwitch, which also handles a switch with no
            // module.
            updateSwitch(NegativeLimit, _axis.NegativeLimit, updateTarget);
            updateSwitch(PositiveLimit, _axis.PositiveLimit, updateTarget);
            updateSwitch(HomeSwitch, _axis.HomeSwitch, updateTarget);

            UpdateValues(SlaveHomingMode, _axis.SlaveHomingMode, updateTarget);
            UpdateValues(SlaveHomeOffset, _axis.SlaveHomeOffset, updateTarget);
            // Motion profile and PID values are copied through public helpers, which can also be
            // called on their own with a single profile or PID object.
            UpdateMotionProfileSettings(_axis.MotionProfile, updateTarget);
            // The flag selects the target: true writes VelocityPid and the velocity output bounds,
            // false writes TorquePid and the torque output bounds.
            UpdatePidSettings(true, _axis.VelocityPid, updateTarget);
            UpdatePidSettings(false, _axis.TorquePid, updateTarget);

            UpdateValues(FeedbackDelay, _axis.FeedbackDelay, updateTarget);
            _logger.Debug($"{nameof(UpdateSettingValuesByAxis)} updateTarget:{updateTarget} end");
            #endregion
        }

        /// <summary>
        /// Copies the profile type, wrapped for its setting, and the seven numeric profile limits
        /// from one McProfileSettings.
        /// </summary>
        public void UpdateMotionProfileSettings(McProfileSettings motionProfile, UpdateTarget updateTarget)
        {
            UpdateValues(MotionProfileType, new MotionProfileTypeWrapper(motionProfile.ProfileType), updateTarget);
            UpdateValues(MotionProfileMaximumVelocity, motionProfile.MaximumVelocity, updateTarget);
            UpdateValues(MotionProfileAcceleration, motionProfile.Acceleration, updateTarget);
            UpdateValues(MotionProfileDeceleration, motionProfile.Deceleration, updateTarget);
            UpdateValues(MotionProfileJerk, motionProfile.Jerk, updateTarget);
            UpdateValues(MotionProfileJolt, motionProfile.Jolt, updateTarget);
            UpdateValues(MotionProfileMaximumFollowingError, motionProfile.MaximumFollowingError, updateTarget);
            UpdateValues(MotionProfileMinimumFollowingError, motionProfile.MinimumFollowingError, updateTarget);
        }

        /// <summary>
        /// Copies the twelve shared gain and option values into the chosen PidConfig.
        /// </summary>
        public void UpdatePidSettings(bool isVelocityPid, McPidSettings pid, UpdateTarget updateTarget)
        {
            var pidConfig = isVelocityPid ? VelocityPid : TorquePid;
            UpdateValues(pidConfig.KP, pid.KP, updateTarget);
            UpdateValues(pidConfig.KD, pid.KD, updateTarget);
            UpdateValues(pidConfig.KAA, pid.KAA, updateTarget);
            UpdateValues(pidConfig.KAD, pid.KAD, updateTarget);
            UpdateValues(pidConfig.KV, pid.KV, updateTarget);
            UpdateValues(pidConfig.KI, pid.KI, updateTarget);
            UpdateValues(pidConfig.KDUseSecondEncoder, pid.KDUseSecondEncoder, updateTarget);
            UpdateValues(pidConfig.KIStoppedOnly, pid.KIStoppedOnly, updateTarget);
            UpdateValues(pidConfig.ReducedGainsDelay, pid.ReducedGainsDelay, updateTarget);
            UpdateValues(pidConfig.RgFactor, pid.RgFactor, updateTarget);
            UpdateValues(pidConfig.KILimitPercent, pid.KILimitPercent, updateTarget);
            UpdateValues(pidConfig.KJ, pid.KJ, updateTarget);

            // Output bounds are not stored in PidConfig, so they are routed here to the matching
            // top-level settings.
            if (isVelocityPid)
            {
                UpdateValues(VelocityPidMaximumOutput, pid.MaximumOutput, updateTarget);
                UpdateValues(VelocityPidMinimumOutput, pid.MinimumOutput, updateTarget);
            }
            else
            {
                UpdateValues(TorquePidMaximumOutput, pid.MaximumOutput, updateTarget);
                UpdateValues(TorquePidMinimumOutput, pid.MinimumOutput, updateTarget);
            }
        }

        /// <summary>
        /// Copies the enable and invert flags always. Module index, module type and bit offset are
        /// copied only when the switch has a module; otherwise they are written as the SwitchConfig
        /// defaults, so stale module values never remain.
        /// </summary>
        private void updateSwitch(SwitchConfig sensorConfig, Switch sensor, UpdateTarget updateTarget)
        {
            UpdateValues(sensorConfig.Enabled, sensor.Enable, updateTarget);
            UpdateValues(sensorConfig.Invert, sensor.Invert, updateTarget);

            if (sensor.Module != null)
            {
                UpdateValues(sensorConfig.Index, sensor.Module.Index, updateTarget);
                UpdateValues(sensorConfig.ModuleType, new ModuleTypeWrapper(sensor.Module.Type), updateTarget);
                UpdateValues(sensorConfig.BitOffset, sensor.Offset, updateTarget);
            }

            // Records whether a module was present, written before the default values for the
            // no-module case.
            UpdateValues(sensorConfig.IsModuleSettingExist, sensor.Module != null, updateTarget);
            if (sensor.Module == null)
            {
                UpdateValues(sensorConfig.Index, SwitchConfig.DEFAULT_MODULE_INDEX, updateTarget);
                UpdateValues(sensorConfig.ModuleType, SwitchConfig.DEFAULT_MODULE_TYPE_VALUE, updateTarget);
                UpdateValues(sensorConfig.BitOffset, SwitchConfig.DEFAULT_BIT_OFFSET, updateTarget);
            }
        }
        #endregion Watch and Update Settings by Axis

        #region Get Configured Values by Diff
        /// <summary>
        /// Works from configured values only. For example, with conversion on, a resolution of
        /// 131072 and a unit ratio of 1000/1, the count per unit is 1000 and the result is 131.072.
        /// With conversion off, the resolution itself is returned.
        /// </summary>
        public double GetUnitPerRevolutionConfigValue()
        {
            // Unit per motor revolution.
            var unitPerRevolution = UnitConversion.ConfigValue
                ? Resolution.ConfigValue / GetCountPerUnitConfigValue()
                : Resolution.ConfigValue;
            // A negative result calls KDebugger.ThrowExceptionIfDebugOrUnitTest and is logged as
            // an error before the fallback below.
            if (unitPerRevolution < 0)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                _logger.Error($"Count per revolution should not be {unitPerRevolution}");
            }

            // Zero and negative results both fall back to Constants.DEFAULT_UNIT_PER_REVOLUTION,
            // so a resolution of 0 never reaches callers.
            if (unitPerRevolution <= 0)
            {
                return Constants.DEFAULT_UNIT_PER_REVOLUTION;
            }

            return unitPerRevolution;
        }

        /// <summary>
        /// Numerator over denominator of the configured unit when conversion is on, otherwise 1;
        /// only GetUnitPerRevolutionConfigValue calls it in the shown code.
        /// </summary>
        private double GetCountPerUnitConfigValue()
        {
            if (UnitConversion.ConfigValue)
                return Unit.Numerator.ConfigValue / Unit.Denominator.ConfigValue;

            return 1;
        }
        #endregion Get Configured Values by Diff


        #region Export

        /// <summary>
        /// Builds a new array on each read, in the fixed order home, negative limit, positive
        /// limit.
        /// </summary>
        public IEnumerable<SwitchConfig> Switches => new[] {HomeSwitch, NegativeLimit, PositiveLimit};

        #endregion

        /// <summary>
        /// The null-conditional reads let this print even when a control mode wrapper is null.
        /// </summary>
        public override string ToString()
        {
            return $"InitialControlMode Config:{InitialControlMode.ConfigValue?.Value} Actual:{InitialControlMode.ActualValue?.Value}";
        }
    }
}
