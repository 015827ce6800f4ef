/*
 * Mirrors one axis model's parameters into a set of editable IDE-side settings and keeps them in
 * step with the model. The private constructor builds every Setting, UnitConfig, SensorConfig and
 * PidConfig, and wires their validate and change callbacks to one validator made by the factory.
 * The public constructor then attaches to the axis model, copies its values in and starts watching
 * inner setting changes. While the axis is online, change events from the axis and from its unit,
 * sensor and PID sub-objects all lead to UpdateSettingValuesByAxis, which re-reads the whole model
 * rather than only the changed property.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    /// <summary>
    /// Axis参数IDE端设置
    /// </summary>
    public class AxisConfig : ModuleConfig, IAxisConfig
    {
        /// <summary>
        /// One logger shared by all instances and named after this class; only
        /// UpdateSettingValuesByAxis writes to it, at debug level.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region constructor
        /// <summary>
        /// Builds all settings without touching the axis model, so it must run before anything
        /// reads _axis. The validator is created first because the validate and onValueChanged
        /// arguments below bind its methods, and binding a method group to a null instance throws.
        /// It receives this while every setting property is still unassigned.
        /// </summary>
        private AxisConfig(string customName, IOnlineInfo onlineInfo, 
            AxisConfigValidatorFactory axisConfigValidatorFactory, ModuleConfigValidatorFactory moduleConfigValidatorFactory)
            : base(onlineInfo, customName, moduleConfigValidatorFactory)
        {
            _axisConfigValidator = axisConfigValidatorFactory.Create(this);

            // One offline-gating object is shared by every plain Setting below; the unit, sensor
            // and PID groups receive onlineInfo directly instead.
            var pauseInfo = new DisableDiffWhenOffline(onlineInfo);
            #region axis properties

            // Resolution, TorqueReverse and the three wrapper-typed settings further down are
            // created without a default creator or a validator, unlike the double and int
            // settings.
            Resolution = new Setting<uint>(pauseInfo, "Resolution");

            // Both unit groups are handed the same validator instance as the plain settings.
            Unit = new UnitConfig(onlineInfo, "Unit", _axisConfigValidator);

            InternalUnit = new UnitConfig(onlineInfo, "InternalUnit", _axisConfigValidator);

            // Validated on its own; changing it triggers no group re-validation.
            PosToVelRatio = new Setting<double>(pauseInfo,
                "PosToVelRatio",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_PosToVelRatio
            );

            TorqueReverse = new Setting<bool>(pauseInfo, "TorqueReverse");

            #endregion

            #region soft limit

            // All four soft-limit settings, the two enables and the two values, share one
            // onValueChanged callback, so editing any of them re-runs the positive/negative pair
            // of checks; only the two values also carry a per-value validator.
            EnablePositiveSoftLimit = new Setting<bool>(
                pauseInfo,
                settingName: "EnablePositiveSoftLimit",
                onValueChanged: _axisConfigValidator.TriggerValidations_PositiveAndNegativeSoftLimit
            );

            EnableNegativeSoftLimit = new Setting<bool>(
                pauseInfo,
                settingName: "EnableNegativeSoftLimit",
                onValueChanged: _axisConfigValidator.TriggerValidations_PositiveAndNegativeSoftLimit
            );

            PositiveSoftLimit = new Setting<double>(
                pauseInfo,
                settingName: "PositiveSoftLimit",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_PositiveSoftLimit,
                onValueChanged: _axisConfigValidator.TriggerValidations_PositiveAndNegativeSoftLimit
            );

            NegativeSoftLimit = new Setting<double>(
                pauseInfo,
                settingName: "NegativeSoftLimit",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_NegativeSoftLimit,
                onValueChanged: _axisConfigValidator.TriggerValidations_PositiveAndNegativeSoftLimit
            );

            #endregion

            #region limit

            // Limit and homing sensors take onlineInfo directly and get no validator.
            NegativeLimit = new SensorConfig(onlineInfo, "NegativeLimit");

            PositiveLimit = new SensorConfig(onlineInfo, "PositiveLimit");

            #endregion

            #region homing

            HomingSwitch = new SensorConfig(onlineInfo, "HomingSwitch");

            // Maximum and minimum homing velocity share TriggerValidations_MaxMinHomingVelocity,
            // so changing either one re-checks the pair.
            HomingMaximumVelocity = new Setting<double>(
                pauseInfo,
                settingName: "HomingMaximumVelocity",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_Homing_MaxVelocity,
                onValueChanged: _axisConfigValidator.TriggerValidations_MaxMinHomingVelocity
            );

            HomingMinimumVelocity = new Setting<double>(pauseInfo,
                settingName: "HomingMinimumVelocity",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_Homing_MinVelocity,
                onValueChanged: _axisConfigValidator.TriggerValidations_MaxMinHomingVelocity
            );

            // Homing acceleration and deceleration are only validated individually, with no group
            // callback.
            HomingAcceleration = new Setting<double>(
                pauseInfo,
                settingName: "HomingAcceleration",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_Homing_Acceleration
            );

            HomingDeceleration = new Setting<double>(
                pauseInfo,
                settingName: "HomingDeceleration",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_Homing_Deceleration
            );

            // Uses the int nullable default rather than the double one.
            SlaveHomingMode = new Setting<int>(
                pauseInfo,
                settingName: "SlaveHomingMode",
                defaultValueCreator: KNullableHelper.ToNullableInt(),
                validate: _axisConfigValidator.Validate_Homing_SlaveHomingMode
            );

            // These settings hold wrapper objects; UpdateSettingValuesByAxis builds a new wrapper
            // from the raw axis value on every refresh.
            HomingMode = new Setting<HomingModeWrapper>(pauseInfo, "HomingMode");
            HomingDirection = new Setting<MC_DirectionWrapper>(pauseInfo, "HomingDirection");
            MotionProfileType = new Setting<MotionProfileTypeWrapper>(pauseInfo, "MotionProfileType");


            #endregion

            #region profile

            // MaxVelocity, MinVelocity and MaxVelocityPid all share
            // TriggerValidations_MaxMinVelocity, so editing the velocity PID output limit also
            // re-checks the velocity range.
            MaxVelocity = new Setting<double>(
                pauseInfo,
                settingName: "MaxVelocity",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MaxVelocity,
                onValueChanged: _axisConfigValidator.TriggerValidations_MaxMinVelocity
            );

            MinVelocity = new Setting<double>(
                pauseInfo,
                settingName: "MinVelocity",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MinVelocity,
                onValueChanged: _axisConfigValidator.TriggerValidations_MaxMinVelocity
            );

            MaxVelocityPid = new Setting<double>(
                pauseInfo,
                settingName: "MaxVelocityPid",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MaxVelocityPid,
                onValueChanged: _axisConfigValidator.TriggerValidations_MaxMinVelocity
            );

            // Unlike MaxVelocityPid, the torque output limit has no group callback.
            MaxTorquePid = new Setting<double>(
                pauseInfo,
                settingName: "MaxTorquePid",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MaxTorquePid
            );

            MaxAcceleration = new Setting<double>(
                pauseInfo,
                settingName: "MaxAcceleration",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MaxAcceleration
            );

            MaxDeceleration = new Setting<double>(
                pauseInfo,
                settingName: "MaxDeceleration",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MaxDeceleration
            );

            MaxJerk = new Setting<double>(
                pauseInfo,
                settingName: "MaxJerk",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MaxJerk
            );

            MaxJolt = new Setting<double>(
                pauseInfo,
                settingName: "MaxJolt",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MaxJolt
            );

            // Filled from the torque PID's position-lag limit, or from the velocity PID's when the
            // torque one is zero.
            MaxPositionLag = new Setting<double>(
                pauseInfo,
                settingName: "MaxPositionLag",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_MaxPositionLag
            );

            // Filled from the in-target limit with the same torque-first fallback as
            // MaxPositionLag.
            IntargetRange = new Setting<double>(
                pauseInfo,
                settingName: "IntargetRange",
                defaultValueCreator: KNullableHelper.ToNullableDouble(),
                validate: _axisConfigValidator.Validate_IntargetRange
            );

            #endregion

            #region pid

            // Both PID groups get the shared validator, like the unit groups.
            VelocityPid = new PidConfig(onlineInfo, "VelocityPid", _axisConfigValidator);

            TorquePid = new PidConfig(onlineInfo, "TorquePid", _axisConfigValidator);
            #endregion
        }

        /// <summary>
        /// Public entry point. The order matters: watch must run first because it assigns _axis,
        /// which UpdateSettingValuesByAxis dereferences. The full refresh with false follows, and
        /// WatchInnerSettingsConfigChange from the base class comes last, after the initial copy.
        /// The same axis object is passed down as the IOnlineInfo source for every setting.
        /// </summary>
        public AxisConfig(string customName, IAxisModel axis,
            AxisConfigValidatorFactory axisConfigValidatorFactory, ModuleConfigValidatorFactory moduleConfigValidatorFactory)
            : this(customName, (IOnlineInfo)axis, axisConfigValidatorFactory, moduleConfigValidatorFactory)
        {
            // When the axis is already online, watch itself performs a refresh with true before
            // the one below.
            watch(axis);

            UpdateSettingValuesByAxis(false);

            WatchInnerSettingsConfigChange();
        }

        #endregion

        /// <summary>
        /// Fixes the base class's module kind for every axis config.
        /// </summary>
        public override ModuleType ModuleType => ModuleType.Axis;

        /// <summary>
        /// "Axis.Resolution"
        /// 轴设计分辨率
        /// 脉冲数/单位
        /// </summary>
        public Setting<uint> Resolution { get; }

        /// <summary>
        /// "Axis.Unit"
        /// 轴的使用的单位
        /// </summary>
        public UnitConfig Unit { get; }

        /// <summary>
        /// "Axis.InternalUnit"
        /// 轴的内部使用的单位
        /// </summary>
        public UnitConfig InternalUnit { get; }

        /// <summary>
        /// "Axis.PosToVelRatio"
        /// </summary>
        public Setting<double> PosToVelRatio { get; }

        /// <summary>
        /// Axis.TorqueReverse: 控制信号是否反向
        /// </summary>
        public Setting<bool> TorqueReverse { get; }

        /// <summary>
        /// Axis.EnablePositiveSoftLimit: 是否开启正向软线限位.
        /// </summary>
        public Setting<bool> EnablePositiveSoftLimit { get; }
        /// <summary>
        /// Axis.EnableNegativeSoftLimit: 是否开启反向软线限位.
        /// </summary>
        public Setting<bool> EnableNegativeSoftLimit { get; }

        /// <summary>
        /// Axis.PositiveSoftLimit: 正向软线限位的值.
        /// </summary>
        public Setting<double> PositiveSoftLimit { get; }

        /// <summary>
        /// Axis.NegativeSoftLimit: 反向软线限位的值.
        /// </summary>
        public Setting<double> NegativeSoftLimit { get; }

        /// <summary>
        /// Negative hardware limit sensor, copied from the axis by updateSwitch.
        /// </summary>
        public SensorConfig NegativeLimit { get; }

        /// <summary>
        /// Positive hardware limit sensor, copied by the same rules as NegativeLimit.
        /// </summary>
        public SensorConfig PositiveLimit { get; }
        /// <summary>
        /// "Axis.HomingSwitch"
        /// </summary>
        public SensorConfig HomingSwitch { get; }

        /// <summary>
        /// "Axis.Motion.HomingMaximumVelocity"
        /// Maximum homing velocity in units/s.
        /// 最大原点速度
        /// 如果原点速度达到这个值则认为原点失败.
        /// </summary>
        public Setting<double> HomingMaximumVelocity { get; }

        /// <summary>
        /// "Axis.Motion.HomingMinimumVelocity"
        /// 最小原点速度
        /// 如果原点速度小于这个值则认为原点失败.
        /// </summary>
        public Setting<double> HomingMinimumVelocity { get; }

        /// <summary>
        /// "Axis.Motion.HomingAcceleration"
        /// 原点加速度
        /// </summary>
        public Setting<double> HomingAcceleration { get; }

        /// <summary>
        /// "Axis.Motion.HomingDeceleration"
        /// 原点减速度
        /// </summary>
        public Setting<double> HomingDeceleration { get; }

        /// <summary>
        /// "Axis.SlaveHomingMode"
        /// 在动力学控制模式下作为slave时使用的原点模式
        /// <see cref="RennoLix.KINGSTAR.Class.Axis.SlaveHomingMode"/>
        /// </summary>
        public Setting<int> SlaveHomingMode { get; }

        /// <summary>
        /// Homing mode held as a HomingModeWrapper around the axis's raw value.
        /// </summary>
        public Setting<HomingModeWrapper> HomingMode { get; }

        /// <summary>
        /// Homing direction wrapper built from the axis's HomingDirection.
        /// </summary>
        public Setting<MC_DirectionWrapper> HomingDirection { get; }

        /// <summary>
        /// Profile type wrapper built from the axis's MotionProfile.Type.
        /// </summary>
        public Setting<MotionProfileTypeWrapper> MotionProfileType { get; }

        /// <summary>
        /// "Axis.MaxVelocity"
        /// </summary>
        public Setting<double> MaxVelocity { get; }

        /// <summary>
        /// "Axis.MinVelocity"
        /// </summary>
        public Setting<double> MinVelocity { get; }

        /// <summary>
        /// "Axis.MaxTorquePid"
        /// </summary>
        public Setting<double> MaxTorquePid { get; }

        /// <summary>
        /// "Axis.MaxAcceleration"
        /// </summary>
        public Setting<double> MaxAcceleration { get; }

        /// <summary>
        /// "Axis.MaxDeceleration"
        /// </summary>
        public Setting<double> MaxDeceleration { get; }

        /// <summary>
        /// "Axis.MaxJerk"
        /// </summary>
        public Setting<double> MaxJerk { get; }

        /// <summary>
        /// "Axis.MAXJOLT"
        /// </summary>
        public Setting<double> MaxJolt { get; }

        /// <summary>
        /// "Axis.MaxVelocityPid"
        /// </summary>
        public Setting<double> MaxVelocityPid { get; }

        /// <summary>
        /// "Axis.MAXPOS_LAG_PULSES"
        /// </summary>
        public Setting<double> MaxPositionLag { get; }

        /// <summary>
        /// "Axis.INTARGET_RANGE"
        /// </summary>
        public Setting<double> IntargetRange { get; }

        /// <summary>
        /// "Axis.VelocityPid"
        /// </summary>
        public PidConfig VelocityPid { get; }

        /// <summary>
        /// Torque PID group; the torque PID's MaximumOutput feeds MaxTorquePid, and its
        /// position-lag and in-target limits take priority over the velocity PID's when nonzero.
        /// </summary>
        public PidConfig TorquePid { get; }

        #region watch axis object, and update these settings when it's changed (another way is reload all settings)


        /// <summary>
        /// Created once in the constructor and bound into the callbacks of most settings and of the
        /// unit and PID groups.
        /// </summary>
        private IAxisConfigValidator _axisConfigValidator;

        /// <summary>
        /// The model being mirrored; set by watch and read by every refresh, so it must be non-null
        /// before UpdateSettingValuesByAxis runs.
        /// </summary>
        private IAxisModel _axis;

        /// <summary>
        /// These fields record the last sub-object instance Axis_PropertyChanged saw for each
        /// replaceable part. They start null and are filled only when the axis reports that part
        /// replaced, so the handler can detach from the stored instance before attaching to the new
        /// one.
        /// </summary>
        private UnitConversion _unit;
        private UnitConversion _internalUnit;
        private RennoLix.KINGSTAR.Class.ISensor _homingSwitch;
        private RennoLix.KINGSTAR.Class.ISensor _positiveLimitSwitch;
        private RennoLix.KINGSTAR.Class.ISensor _negativeLimitSwitch;
        /// <summary>
        /// PID instances are tracked the same way; replacing either PID on the axis moves the inner
        /// subscription to the new object.
        /// </summary>
        private Pid _velocityPid;
        private Pid _torquePid;

        /// <summary>
        /// watch axis model, and register events
        /// </summary>
        /// <param name="axis"></param>
        private void watch(IAxisModel axis)
        {
            // Detach block for an axis that was watched before; the constructor reaches watch with
            // _axis still null, so on that path this block is skipped.
            if (_axis != null)
            {
                _axis.PropertyChanged -= Axis_PropertyChanged;
                _axis.Unit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.InternalUnit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.HomingSwitch.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.PositiveLimit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.NegativeLimit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                _axis.VelocityPid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.TorquePid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
            }

            // Subscriptions are made only if the axis is online at this moment; an offline axis is
            // stored but not subscribed, so its later changes produce no refresh through these
            // handlers.
            _axis = axis;
            if (_axis.IsOnline)
            {
                // Copies values before subscribing, so the settings are already current when the
                // first event arrives.
                UpdateSettingValuesByAxis(true);
                // The axis itself reports replacement of whole sub-objects, while the seven
                // sub-object subscriptions report changes inside them; both routes end in a full
                // refresh.
                _axis.PropertyChanged += Axis_PropertyChanged;
                _axis.Unit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.InternalUnit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.HomingSwitch.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.PositiveLimit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.NegativeLimit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.VelocityPid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                _axis.TorquePid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
            }
        }

        /// <summary>
        /// Handles a property change on the axis itself. For the seven parts that can be swapped
        /// out, it moves the inner subscription from the stored instance to the one now on the
        /// axis. Every property name, listed or not, then ends in a full refresh.
        /// </summary>
        private void Axis_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Each case follows the same pattern: detach from the stored instance if there is
                // one, store the axis's current instance, attach to it.
                case "Unit":
                    if (_unit != null)
                    {
                        _unit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _unit = _axis.Unit;
                    _unit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case "InternalUnit":
                    if (_internalUnit != null)
                    {
                        _internalUnit.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _internalUnit = _axis.InternalUnit;
                    _internalUnit.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case "HomingSwitch":
                    if (_homingSwitch != null)
                    {
                        _homingSwitch.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _homingSwitch = _axis.HomingSwitch;
                    _homingSwitch.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case "PositiveLimit":
                    if (_positiveLimitSwitch != null)
                    {
                        _positiveLimitSwitch.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _positiveLimitSwitch = _axis.PositiveLimit;
                    _positiveLimitSwitch.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case "NegativeLimit":
                    if (_negativeLimitSwitch != null)
                    {
                        _negativeLimitSwitch.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _negativeLimitSwitch = _axis.NegativeLimit;
                    _negativeLimitSwitch.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case "VelocityPid":
                    if (_velocityPid != null)
                    {
                        _velocityPid.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _velocityPid = _axis.VelocityPid;
                    _velocityPid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                case "TorquePid":
                    if (_torquePid != null)
                    {
                        _torquePid.PropertyChanged -= AxisComplexTypeProperty_PropertyChanged;
                    }
                    _torquePid = _axis.TorquePid;
                    _torquePid.PropertyChanged += AxisComplexTypeProperty_PropertyChanged;
                    break;
                // Other properties need no resubscription; the refresh below still runs for them.
                default:
                    break;
            }

            // Refreshes everything rather than the one changed property, passing true like the
            // other event path.
            UpdateSettingValuesByAxis(true);
        }

        /// <summary>
        /// 如果是UnitConverison的变化，可能是复杂类型内部属性 或者 整个类被替换。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AxisComplexTypeProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Sender and property name are ignored: any change inside a unit, sensor or PID object
            // triggers a full re-read of the axis.
            UpdateSettingValuesByAxis(true);
        }


        /// <summary>
        /// 读取Axis的值
        /// 更新轴配置界面对应的设置
        /// </summary>
        public void UpdateSettingValuesByAxis(bool updateActualValueOnly)
        {
            // Builds a label that carries the flag, so the start and end debug lines show which
            // path called; the constructor passes false and the event handlers pass true.
            var func = $"{nameof(UpdateSettingValuesByAxis)} updateActualValueOnly:{updateActualValueOnly}";
            _logger.Debug($"{func} start");
            // Copies the fields common to all modules through the base class first. Each
            // UpdateValues call below pairs one setting with the value read from _axis and
            // forwards the flag unchanged.
            UpdateValuesByModule(_axis, updateActualValueOnly);

            UpdateValues(Resolution, _axis.Resolution, updateActualValueOnly);

            UpdateValues(PosToVelRatio, _axis.PosToVelRatio, updateActualValueOnly);

            UpdateValues(TorqueReverse, _axis.TorqueReverse, updateActualValueOnly);

            //Unit
            UpdateValues(Unit.Enable, _axis.Unit.Enable, updateActualValueOnly);
            // Numerator and denominator are copied as separate settings; no ratio is computed
            // here.
            UpdateValues(Unit.Numerator, _axis.Unit.Numerator, updateActualValueOnly);
            UpdateValues(Unit.Denominator, _axis.Unit.Denominator, updateActualValueOnly);
            UpdateValues(Unit.Reverse, _axis.Unit.Reverse, updateActualValueOnly);

            //InternalUnit
            UpdateValues(InternalUnit.Enable, _axis.InternalUnit.Enable, updateActualValueOnly);
            UpdateValues(InternalUnit.Numerator, _axis.InternalUnit.Numerator, updateActualValueOnly);
            UpdateValues(InternalUnit.Denominator, _axis.InternalUnit.Denominator, updateActualValueOnly);
            UpdateValues(InternalUnit.Reverse, _axis.InternalUnit.Reverse, updateActualValueOnly);

            // Soft limits are read straight from the axis, while the homing and profile values
            // further down come from _axis.MotionProfile.
            UpdateValues(EnablePositiveSoftLimit, _axis.EnablePositiveSoftLimit, updateActualValueOnly);
            UpdateValues(EnableNegativeSoftLimit, _axis.EnableNegativeSoftLimit, updateActualValueOnly);
            UpdateValues(PositiveSoftLimit, _axis.PositiveSoftLimit, updateActualValueOnly);
            UpdateValues(NegativeSoftLimit, _axis.NegativeSoftLimit, updateActualValueOnly);

            // All three sensors go through updateSwitch, which also resets the module fields when
            // a sensor has no module.
            updateSwitch(NegativeLimit, _axis.NegativeLimit, updateActualValueOnly);
            updateSwitch(PositiveLimit, _axis.PositiveLimit, updateActualValueOnly);
            updateSwitch(HomingSwitch, _axis.HomingSwitch, updateActualValueOnly);

            // Homing velocities and ramps come from the motion profile, while SlaveHomingMode,
            // HomingMode and HomingDirection are read from the axis itself.
            UpdateValues(HomingMaximumVelocity, _axis.MotionProfile.HomingMaximumVelocity, updateActualValueOnly);
            UpdateValues(HomingMinimumVelocity, _axis.MotionProfile.HomingMinimumVelocity, updateActualValueOnly);
            UpdateValues(HomingAcceleration, _axis.MotionProfile.HomingAcceleration, updateActualValueOnly);
            UpdateValues(HomingDeceleration, _axis.MotionProfile.HomingDeceleration, updateActualValueOnly);
            UpdateValues(SlaveHomingMode, _axis.SlaveHomingMode, updateActualValueOnly);
            // The raw values are wrapped fresh on each refresh to match the settings' wrapper
            // types.
            UpdateValues(HomingMode, new HomingModeWrapper(_axis.HomingMode), updateActualValueOnly);
            UpdateValues(HomingDirection, new MC_DirectionWrapper(_axis.HomingDirection), updateActualValueOnly);
            UpdateValues(MotionProfileType, new MotionProfileTypeWrapper(_axis.MotionProfile.Type), updateActualValueOnly);

            // Velocity limits, acceleration, deceleration, jerk and jolt come from the motion
            // profile; the two PID output limits come from each PID's MaximumOutput.
            UpdateValues(MaxVelocity, _axis.MotionProfile.MaximumVelocity, updateActualValueOnly);
            UpdateValues(MinVelocity, _axis.MotionProfile.MinimumVelocity, updateActualValueOnly);
            UpdateValues(MaxTorquePid, _axis.TorquePid.MaximumOutput, updateActualValueOnly);
            UpdateValues(MaxAcceleration, _axis.MotionProfile.Acceleration, updateActualValueOnly);
            UpdateValues(MaxDeceleration, _axis.MotionProfile.Deceleration, updateActualValueOnly);
            UpdateValues(MaxJerk, _axis.MotionProfile.Jerk, updateActualValueOnly);           
            UpdateValues(MaxJolt, _axis.MotionProfile.Jolt, updateActualValueOnly);
            UpdateValues(MaxVelocityPid, _axis.VelocityPid.MaximumOutput, updateActualValueOnly);
            // A torque-PID limit of zero counts as unset and falls back to the velocity PID.
            // Example: torque 0 and velocity 500 gives 500; torque 20 gives 20 whatever the
            // velocity PID holds. A negative torque value is nonzero, so it is used.
            UpdateValues(MaxPositionLag, _axis.TorquePid.PositionLagErrorLimit != 0
              ? _axis.TorquePid.PositionLagErrorLimit : _axis.VelocityPid.PositionLagErrorLimit, updateActualValueOnly);
            // Same fallback rule for the in-target range: the velocity PID's value is used only
            // when the torque PID's is exactly zero.
            UpdateValues(IntargetRange, _axis.TorquePid.InTargetErrorLimit != 0
                ? _axis.TorquePid.InTargetErrorLimit : _axis.VelocityPid.InTargetErrorLimit, updateActualValueOnly);

            //VelocityPid
            updatePid(VelocityPid, _axis.VelocityPid, updateActualValueOnly);

            //TorquePid
            updatePid(TorquePid, _axis.TorquePid, updateActualValueOnly);

            // Logged only after every field and both PID groups are copied; an exception from any
            // read above skips this line.
            _logger.Debug($"{func} end");
        }

        /// <summary>
        /// Copies one sensor into its config group. Enabled and Invert are always copied. The
        /// module fields come from the sensor's module when it has one and are reset to the
        /// SensorConfig defaults otherwise, so a sensor that loses its module does not keep old
        /// index, type or offset values.
        /// </summary>
        private void updateSwitch(SensorConfig sensorConfig, ISensor sensor, bool updateActualValueOnly)
        {
            UpdateValues(sensorConfig.Enabled, sensor.Enable, updateActualValueOnly);
            UpdateValues(sensorConfig.Invert, sensor.Invert, updateActualValueOnly);

            // Index and module kind are copied only when a module is linked; BitOffset is read
            // from the sensor itself, not from the module.
            if (sensor.Module != null)
            {
                UpdateValues(sensorConfig.Index, sensor.Module.Index, updateActualValueOnly);
                // The module is reduced to an axis-or-IO kind through getType.
                UpdateValues(sensorConfig.ModuleType, new ModuleTypeWrapper(getType(sensor.Module)), updateActualValueOnly);
                UpdateValues(sensorConfig.BitOffset, sensor.BitOffset, updateActualValueOnly);
            }

            // Records whether a module is linked; exactly one of the two branches around this
            // writes the index, type and offset.
            UpdateValues(sensorConfig.IsModuleSettingExist, sensor.Module != null, updateActualValueOnly);
            if (sensor.Module == null)
            {
                // Writes the SensorConfig default index, type and bit offset when no module is
                // linked.
                UpdateValues(sensorConfig.Index, SensorConfig.DEFAULT_MODULE_INDEX, updateActualValueOnly);
                UpdateValues(sensorConfig.ModuleType, SensorConfig.DEFAULT_MODULE_TYPE_VALUE, updateActualValueOnly);
                UpdateValues(sensorConfig.BitOffset, SensorConfig.DEFAULT_BIT_OFFSET, updateActualValueOnly);
            }
        }

        /// <summary>
        /// Copies the thirteen PID fields one to one. MaximumOutput, PositionLagErrorLimit and
        /// InTargetErrorLimit are not part of this group; UpdateSettingValuesByAxis handles them as
        /// axis-level settings.
        /// </summary>
        private void updatePid(PidConfig pidConfig, Pid pid, bool updateActualValueOnly)
        {
            UpdateValues(pidConfig.ProportionalGain, pid.ProportionalGain, updateActualValueOnly);
            UpdateValues(pidConfig.DerivativeGain, pid.DerivativeGain, updateActualValueOnly);
            UpdateValues(pidConfig.AccelerationFeedforwardGain, pid.AccelerationFeedforwardGain, updateActualValueOnly);
            UpdateValues(pidConfig.DecelerationFeedforwardGain, pid.DecelerationFeedforwardGain, updateActualValueOnly);
            UpdateValues(pidConfig.VelocityFeedforwardGain, pid.VelocityFeedforwardGain, updateActualValueOnly);
            UpdateValues(pidConfig.IntegralGain, pid.IntegralGain, updateActualValueOnly);
            UpdateValues(pidConfig.DerivativeUseInternalPosition, pid.DerivativeUseInternalPosition, updateActualValueOnly);
            UpdateValues(pidConfig.IntegralGainReducedOnly, pid.IntegralGainReducedOnly, updateActualValueOnly);
            UpdateValues(pidConfig.ReducedGainDelay, pid.ReducedGainDelay, updateActualValueOnly);
            UpdateValues(pidConfig.ReducedGainFactor, pid.ReducedGainFactor, updateActualValueOnly);
            UpdateValues(pidConfig.IntegralErrorLimit, pid.IntegralErrorLimit, updateActualValueOnly);
            UpdateValues(pidConfig.FeedbackDelay, pid.FeedbackDelay, updateActualValueOnly);
            UpdateValues(pidConfig.JerkFeedforwardGain, pid.JerkFeedforwardGain, updateActualValueOnly);
        }

        /// <summary>
        /// Classifies a sensor's module: anything implementing the base IAxis interface is Axis,
        /// and every other module, whatever its kind, is reported as IO.
        /// </summary>
        private static ModuleType getType(IModule module)
        {
            if (module is RennoLix.KINGSTAR.Base.Class.IAxis)
            {
                return ModuleType.Axis;
            }

            return ModuleType.IO;
        }

        #endregion
    }
}
