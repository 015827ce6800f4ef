/*
 * Wraps an axis object as a bindable model for the tuning UI: most members forward to the wrapped
 * axis, and setters skip unchanged values, log the new value, write it through and raise
 * PropertyChanged. Change notifications from the axis, its ControlStatus and its MotionProfile are
 * relayed into this model's own PropertyChanged. Some of them refresh private cache properties,
 * whose setters then raise notifications for the derived flags (IsRunning, IsAlarming,
 * IsInOnlineMotionMode and others) that read those caches. Inject can replace the wrapped axis at
 * runtime, moving the subscriptions and the live-data model onto the new one. Power control runs
 * either through the axis Power command with a timeout, or through direct control-word writes and
 * status-word polling on the API.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    using AppCore;
    using Base;
    using Base.Class;
    using KsLanguage;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading.Tasks;
    using GalaSoft.MvvmLight.Messaging;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Derived state flags are computed from cached copies of state, control mode, online and OP,
    /// not straight from the axis. The cache setters are the single place that decides which
    /// dependent properties must be re-announced when one input changes.
    /// </summary>
    public class AxisModel : ModuleModel, IAxisModel
    {
        /// <summary>
        /// The _live field initializer has already run, so Inject can hand it the control status.
        /// The online and OP caches are seeded only after Inject, once the axis is in place. The
        /// self-subscription keeps those two caches current whenever the base raises IsOnline or
        /// IsOp. It also broadcasts a mode-change message whenever IsInMotionMode is raised, which
        /// the ControlModeCache setter does on every control-mode change.
        /// </summary>
        public AxisModel(IAxis axis, Base.Api.IApi api)
        {
            _api = api;
            Inject(axis);

            IsOnlineCache = IsOnline;
            IsOpCache = IsOp;
            // This handler also sees the notifications this class raises itself. So raising
            // IsInMotionMode from any setter is enough to send the messenger broadcast.
            PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(IsOnline):
                        IsOnlineCache = IsOnline;
                        break;
                    case nameof(IsOp):
                        IsOpCache = IsOp;
                        break;
                    case nameof(IsInMotionMode):
                        Messenger.Default.Send(new AxisMotionOrManualModeChangedMessage(this));
                        break;
                }
            };
        }

        /// <summary>
        /// Can be called repeatedly to retarget the model at another axis. Handlers are detached
        /// from the previous axis before _axis is overwritten, so old axis events stop reaching
        /// this model. On the first call from the constructor _axis is still null, and the detach
        /// step is skipped.
        /// </summary>
        public void Inject(IAxis axis)
        {
            base.Inject(axis);

            if (_axis != null)
            {
                _axis.PropertyChanged -= AxisPropertyChanged;
                _axis.ControlStatus.PropertyChanged -= ControlStatusPropertyChanged;
            }

            _axis = axis;
            // The same AxisLiveModel instance is kept and re-pointed at the new axis's control
            // status. Bindings that hold Live stay valid across Inject.
            _live.Inject(axis.ControlStatus);

            // Re-reading the caches here raises the dependent flag notifications if the new axis
            // differs from the old one in state or control mode.
            StateCache = State;
            ControlModeCache = ControlMode;

            _axis.PropertyChanged += AxisPropertyChanged;
            _axis.ControlStatus.PropertyChanged += ControlStatusPropertyChanged;
            _axis.MotionProfile.PropertyChanged += MotionProfile_PropertyChanged;
        }

        /// <summary>
        /// IsRunningOrDirectTorque depends on the commanded torque in direct-torque mode. A change
        /// in SetTorque can flip it without any state or mode change.
        /// </summary>
        private void ControlStatusPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ControlStatus.SetTorque))
                RaisePropertyChanged(nameof(IsRunningOrDirectTorque));
        }

        /// <summary>
        /// The acceleration, jerk and jolt unit strings switch between rate units and seconds based
        /// on the profile type. They have to be re-announced when it changes.
        /// </summary>
        private void MotionProfile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MotionProfile.ProfileType))
                RaiseUnitPropertiesChanged();
        }

        /// <summary>
        /// Central relay for axis notifications. Most property names are re-raised unchanged so
        /// bindings on this model follow the axis. Some also update a cache or the unit labels.
        /// </summary>
        private void AxisPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Direction is not relayed as a property change. It is reported only through the
            // DirectionChanged event, and that event carries null event args.
            if (e.PropertyName == nameof(AxisModel.Direction))
            {
                DirectionChanged?.Invoke(this, null);
                return;
            }

            RaisePropertyChanged(e.PropertyName);
            switch (e.PropertyName)
            {
                case nameof(AxisModel.State):
                    StateCache = State;
                    break;
                case nameof(AxisModel.ControlMode):
                    ControlModeCache = ControlMode;
                    break;
                case nameof(AxisModel.UnitConversion):
                    RaiseUnitPropertiesChanged();
                    break;
                // A replaced profile makes the unit labels stale. The handler must also be moved
                // onto the new profile object.
                case nameof(AxisModel.MotionProfile):
                    RaiseUnitPropertiesChanged();
                    //因为MotionProfile被Replace了，所以重新订阅
                    _axis.MotionProfile.PropertyChanged -= MotionProfile_PropertyChanged;
                    _axis.MotionProfile.PropertyChanged += MotionProfile_PropertyChanged;
                    break;
            }
        }

        /// <summary>
        /// Holds the last axis state seen. The setter compares first, so repeated State
        /// notifications with the same value raise nothing. A real change re-announces every flag
        /// that reads the state.
        /// </summary>
        private AxisState StateCache
        {
            get { return _stateCache; }
            set
            {
                if (_stateCache == value) return;
                _stateCache = value;
                RaisePropertyChanged(nameof(IsAlarming));
                RaisePropertyChanged(nameof(IsRunning));
                RaisePropertyChanged(nameof(IsRunningOrDirectTorque));
                RaisePropertyChanged(nameof(StateCache));
            }
        }

        /// <summary>
        /// Holds the last control mode seen. Many flags and PowerOn are gated on motion mode, so a
        /// mode change re-announces all of them. That includes IsInMotionMode, which also triggers
        /// the messenger broadcast in the constructor's handler.
        /// </summary>
        private McControlMode ControlModeCache
        {
            get { return _currentControlModeCache; }
            set
            {
                if (_currentControlModeCache == value) return;
                _currentControlModeCache = value;
                RaisePropertyChanged(nameof(IsInManualOrNotSetMode));
                RaisePropertyChanged(nameof(IsManualAndOp));
                RaisePropertyChanged(nameof(IsInMotionMode));
                RaisePropertyChanged(nameof(IsAlarming));
                RaisePropertyChanged(nameof(IsInOnlineMotionMode));
                RaisePropertyChanged(nameof(IsOpMotion));
                RaisePropertyChanged(nameof(IsRunning));
                RaisePropertyChanged(nameof(IsRunningOrDirectTorque));
                RaisePropertyChanged(nameof(PowerOn));
                RaisePropertyChanged(nameof(ControlModeCache));
            }
        }

        /// <summary>
        /// Cached copy of the base IsOnline, updated from the constructor's self-subscription. Only
        /// IsInOnlineMotionMode depends on it.
        /// </summary>
        private bool IsOnlineCache
        {
            get { return _isOnlineCache; }
            set
            {
                if (_isOnlineCache == value) return;
                _isOnlineCache = value;
                RaisePropertyChanged(nameof(IsInOnlineMotionMode));
                RaisePropertyChanged(nameof(IsOnlineCache));
            }
        }

        /// <summary>
        /// Cached copy of the base IsOp. IsManualAndOp and IsOpMotion are the flags built from it.
        /// </summary>
        private bool IsOpCache
        {
            get { return _isOpCache; }
            set
            {
                if (_isOpCache == value) return;
                _isOpCache = value;
                RaisePropertyChanged(nameof(IsManualAndOp));
                RaisePropertyChanged(nameof(IsOpMotion));
                RaisePropertyChanged(nameof(IsOpCache));
            }
        }

        /// <summary>
        /// True when the axis is OP while in manual or not-set control mode. It is the counterpart
        /// of IsOpMotion, which needs motion mode.
        /// </summary>
        public bool IsManualAndOp
        {
            get { return IsInManualOrNotSetMode && IsOpCache; }
        }

        /// <summary>
        /// Raised from AxisPropertyChanged when the axis reports a Direction change. Subscribers
        /// get this model as sender and null args.
        /// </summary>
        public event EventHandler DirectionChanged;

        #region IAxisModel

        /// <summary>
        /// Only counts in motion mode. An axis in manual or not-set mode is never alarming,
        /// whatever its state. axisLocked counts as alarming here and also as running in IsRunning.
        /// </summary>
        public bool IsAlarming
        {
            get
            {
                return IsInMotionMode && (StateCache == AxisState.axisMotionError || StateCache == AxisState.axisLocked);
            }
        }

        /// <summary>
        /// AxisModeHelper decides which modes count as manual or not set. Every other mode is
        /// treated as motion mode by IsInMotionMode.
        /// </summary>
        public bool IsInManualOrNotSetMode
        {
            get { return AxisModeHelper.IsManualOrNotSet(ControlModeCache); }
        }

        public bool IsInMotionMode
        {
            get { return !IsInManualOrNotSetMode; }
        }

        /// <summary>
        /// 是否在运动模式，且在线。
        /// </summary>
        public bool IsInOnlineMotionMode
        {
            get { return IsInMotionMode && IsOnlineCache; }
        }

        /// <summary>
        /// True only when the control mode is a motion mode and the cached OP flag is set.
        /// </summary>
        public bool IsOpMotion
        {
            get { return IsInMotionMode && IsOpCache; }
        }

        /// <summary>
        /// Running means a motion mode plus one of four states: discrete motion, locked, homing or
        /// continuous motion. Example: state axisHoming in a motion mode gives true, but the same
        /// state in manual mode gives false.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return IsInMotionMode && (StateCache == AxisState.axisDiscreteMotion || StateCache == AxisState.axisLocked || StateCache == AxisState.axisHoming || StateCache == AxisState.axisContinuousMotion);
            }
        }

        /// <summary>
        /// Also true in direct-torque mode whenever any nonzero torque is commanded, even if the
        /// state is not a running one. Example: modeDirectTor with SetTorque -0.5 gives Abs 0.5
        /// &gt; 0, so true. This is why SetTorque changes are relayed from ControlStatus.
        /// </summary>
        public bool IsRunningOrDirectTorque
        {
            get { return IsRunning || (ControlModeCache == McControlMode.modeDirectTor && System.Math.Abs(ControlStatus.SetTorque) > 0); }
        }

        /// <summary>
        /// Distance is shown in user units when unit conversion is on, otherwise in encoder counts.
        /// </summary>
        public string DistanceUnit
        {
            get { return UnitConversion ? LAN.USER_UNITS : LAN.ENCODER_COUNTS; }
        }

        public string VelocityUnit
        {
            get { return UnitConversion ? LAN.USER_UNIT_SECOND : LAN.COUNT_SECOND; }
        }

        /// <summary>
        /// Under the per-second profile type this is a rate unit in user units or counts. Under any
        /// other profile type the parameter is a time, so seconds are shown. Jerk and jolt below
        /// follow the same rule.
        /// </summary>
        public string AccelerationAndDecelerationUnit
        {
            get { return MotionProfile.ProfileType == McProfileType.profileUnitPerSecond ? (UnitConversion ? LAN.USER_UNIT_SECOND_SQUARE : LAN.COUNT_SECOND_SQUARE) : LAN.SECONDS; }
        }

        public string JerkUnit
        {
            get { return MotionProfile.ProfileType == McProfileType.profileUnitPerSecond ? (UnitConversion ? LAN.USER_UNIT_SECOND_CUBE : LAN.COUNT_SECOND_CUBE) : LAN.SECONDS; }
        }

        public string JoltUnit
        {
            get { return MotionProfile.ProfileType == McProfileType.profileUnitPerSecond ? (UnitConversion ? LAN.USER_UNIT_SECOND_QUAD : LAN.COUNT_SECOND_QUAD) : LAN.SECONDS; }
        }

        /// <summary>
        /// Live values read from the current axis's control status. The instance stays the same
        /// across Inject.
        /// </summary>
        public IAxisLive Live
        {
            get { return _live; }
        }

        /// <summary>
        /// Without unit conversion the encoder resolution itself is returned, one count being one
        /// unit. With conversion the resolution is divided by counts per unit. Example: Resolution
        /// 10000 and a ratio of 100 counts per unit give 100 units per revolution. A negative
        /// result is logged and throws in debug or unit-test runs. Zero or negative falls back to
        /// the default constant, so callers never receive a non-positive value.
        /// </summary>
        public double GetUnitPerRevolution()
        {
            var unit = _axis.UnitConversion ? Resolution / GetCountPerUnit() : Resolution;
            if (unit < 0)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                _logger.Error($"Count per revolution should not be {unit}");
            }

            if (unit <= 0)
                return Constants.DEFAULT_UNIT_PER_REVOLUTION;
            else
                return unit;
        }

        /// <summary>
        /// Counts per user unit as Numerator / Denominator of the Unit setting. When conversion is
        /// off this is 1.0, so values in counts pass through unscaled.
        /// </summary>
        public double GetCountPerUnit()
        {
            if (!_axis.UnitConversion)
                return 1.0;
            return Unit.Numerator / Unit.Denominator;
        }

        /// <summary>
        /// Powers the drive down by writing control word 0 directly through the API, bypassing the
        /// axis Power command. In simulation there is no status to poll, so a fixed 150 ms wait
        /// stands in.
        /// </summary>
        public async Task PowerOffByControlWordAsync()
        {
            _logger.Debug($"{Index}Axis.PowerOffByControlWordAsync");

            _api.WriteAxisControlWord(_axis.IndexAlias, 0);
            if (Simulation)
            {
                await Task.Delay(150);
            }
            else
            {
                // Polls the status word every 10 ms until its masked bits match one of the two
                // accepted patterns. After 51 waits, roughly half a second, the method returns
                // normally and raises no error, so callers cannot tell a timeout from success.
                var status = _api.ReadAxisStatusWord(_axis.IndexAlias).Value;
                int count = 0;
                while ((Convert.ToInt32(status) & 0x4F) != 0x40 && (Convert.ToInt32(status) & 0x6F) != 0x21)
                {
                    if (count > 50)
                        return;

                    await Task.Delay(10);
                    status = _api.ReadAxisStatusWord(_axis.IndexAlias).Value;
                    count++;
                }
            }
        }

        /// <summary>
        /// Re-announces all five unit labels. Used when unit conversion, the profile object or its
        /// profile type changes.
        /// </summary>
        private void RaiseUnitPropertiesChanged()
        {
            RaisePropertyChanged(nameof(DistanceUnit));
            RaisePropertyChanged(nameof(VelocityUnit));
            RaisePropertyChanged(nameof(AccelerationAndDecelerationUnit));
            RaisePropertyChanged(nameof(JerkUnit));
            RaisePropertyChanged(nameof(JoltUnit));
        }

        /// <summary>
        /// Awaits the axis Power command with a timeout from AppConfig. Any failure, timeout
        /// included, is logged and replaced by a plain Exception with a translated power-on or
        /// power-off message. When the failure is a KsException, the translated error code is added
        /// in parentheses. The original exception is kept only in the log.
        /// </summary>
        public async Task PowerAsync(bool enable, bool enablePositive, bool enableNegative)
        {
            try
            {
                await Power(enable, enablePositive, enableNegative).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond, true);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                var msg = enable ? LAN.UNABLE_TO_POWERON_AXIS : LAN.UNABLE_TO_POWEROFF_AXIS;
                var extra = (ex is KsException e) ? $" ({e.Error.ToTranslation()})" : "";
                throw new Exception(msg + extra);
            }
        }

        /// <summary>
        /// 轴是否存在错误
        /// </summary>
        public bool HasError()
        {
            // Either a nonzero axis error code or an alarming state counts. The alarming part only
            // applies in motion mode.
            return Error != (ushort)AxisError.None || IsAlarming;
        }

        /// <summary>
        /// 获得错误的文本总结
        /// </summary>
        public string GetErrorSummary()
        {
            // Builds text such as "<state>. <error code text> <description>". Example: state
            // axisLocked with Error Jump gives the translated locked state, a period, the
            // formatted code and the JUMP text. Unlike IsAlarming, the state prefix reads State
            // directly and is not gated on motion mode. Codes not named in the switch are reported
            // as vendor specific.
            string error = "";
            if (State == AxisState.axisMotionError || State == AxisState.axisLocked)
                error = State.ToTranslation() + ". ";
            error += string.Format(LAN.ERROR_CODE + " ", Error);
            switch ((AxisError)Error)
            {
                case AxisError.None:
                    error += LAN.NO_ERROR;
                    break;
                case AxisError.CommunicationError:
                    error += LAN.COMMUNICATION_ERROR_IN_PARENTHESES;
                    break;
                case AxisError.PositionLagError:
                    error += LAN.POSITION_LAG_ERROR;
                    break;
                case AxisError.Jump:
                    error += LAN.JUMP;
                    break;
                default:
                    error += LAN.VENDOR_SPECIFIC_ERROR;
                    break;
            }
            return error;
        }

        #endregion

        #region IAxis

        public bool Warning
        {
            get { return _axis.Warning; }
        }

        public AxisState State
        {
            get { return _axis.State; }
        }

        /// <summary>
        /// Switching conversion changes every unit label. All five are re-announced after the value
        /// is written, together with UnitConversion itself.
        /// </summary>
        public bool UnitConversion
        {
            get { return _axis.UnitConversion; }
            set
            {
                if (UnitConversion == value) return;
                _logger.Debug($"{Index}Axis.UnitConversion value:{value}");
                _axis.UnitConversion = value;
                RaisePropertyChanged(nameof(DistanceUnit));
                RaisePropertyChanged(nameof(VelocityUnit));
                RaisePropertyChanged(nameof(AccelerationAndDecelerationUnit));
                RaisePropertyChanged(nameof(JerkUnit));
                RaisePropertyChanged(nameof(JoltUnit));
                RaisePropertyChanged(nameof(UnitConversion));
            }
        }

        public override ModuleType Type
        {
            get { return _axis.Type; }
        }

        public bool PowerOnPositive => _axis.PowerOnPositive;

        public bool PowerOnNegative => _axis.PowerOnNegative;

        public McControlMode ControlMode => _axis.ControlMode;

        public ReadOnlyCollection<McControlMode> AvailableControlModes => _axis.AvailableControlModes;

        public bool CommunicationReady => _axis.CommunicationReady;

        public McDirection Direction => _axis.Direction;

        /// <summary>
        /// Like the other setters in this region, an unchanged value is ignored before logging, so
        /// bindings that re-send the same value cause no log line and no notification.
        /// </summary>
        public bool EnableNegativeSoftLimit
        {
            get { return _axis.EnableNegativeSoftLimit; }
            set
            {
                if (EnableNegativeSoftLimit == value) return;
                _logger.Debug($"{Index}Axis.EnableNegativeSoftLimit value:{value}");
                _axis.EnableNegativeSoftLimit = value;
                RaisePropertyChanged(nameof(EnableNegativeSoftLimit));
            }
        }

        public bool EnablePositiveSoftLimit
        {
            get { return _axis.EnablePositiveSoftLimit; }
            set
            {
                if (EnablePositiveSoftLimit == value) return;
                _logger.Debug($"{Index}Axis.EnablePositiveSoftLimit value:{value}");
                _axis.EnablePositiveSoftLimit = value;
                RaisePropertyChanged(nameof(EnablePositiveSoftLimit));
            }
        }

        public ushort Error => _axis.Error;

        public bool HomeAbsSwitch => _axis.HomeAbsSwitch;

        public Switch HomeSwitch => _axis.HomeSwitch;

        /// <summary>
        /// Compared with Equals, so an equal conversion object does not trigger a write.
        /// </summary>
        public Base.Class.UnitConversion SecondEncoder
        {
            get { return _axis.SecondEncoder; }
            set
            {
                if (Equals(SecondEncoder, value)) return;
                _logger.Debug($"{Index}Axis.SecondEncoder Numerator:{value.Numerator} Denominator:{value.Denominator}");
                _axis.SecondEncoder = value;
                RaisePropertyChanged(nameof(SecondEncoder));
            }
        }

        public double Interpolation
        {
            get { return _axis.Interpolation; }
            set
            {
                if (Interpolation == value) return;
                _logger.Debug($"{Index}Axis.Interpolation value:{value}");
                _axis.Interpolation = value;
                RaisePropertyChanged(nameof(Interpolation));
            }
        }

        public bool IsHomed => _axis.IsHomed;

        public bool LimitSwitchNegative => _axis.LimitSwitchNegative;

        public bool LimitSwitchPositive => _axis.LimitSwitchPositive;

        /// <summary>
        /// Only the three profile-dependent unit labels are raised here. Moving the ProfileType
        /// subscription onto the new profile happens in AxisPropertyChanged, and only when the
        /// wrapped axis reports MotionProfile.
        /// </summary>
        public McProfileSettings MotionProfile
        {
            get { return _axis.MotionProfile; }
            set
            {
                if (Equals(MotionProfile, value)) return;
                _axis.MotionProfile = value;
                RaisePropertyChanged(nameof(AccelerationAndDecelerationUnit));
                RaisePropertyChanged(nameof(JerkUnit));
                RaisePropertyChanged(nameof(JoltUnit));
                RaisePropertyChanged(nameof(MotionProfile));
            }
        }

        public McMotionState MotionState => _axis.MotionState;

        public Switch NegativeLimit => _axis.NegativeLimit;

        public double NegativeSoftLimit
        {
            get { return _axis.NegativeSoftLimit; }
            set
            {
                if (NegativeSoftLimit == value) return;
                _logger.Debug($"{Index}Axis.NegativeSoftLimit value:{value}");
                _axis.NegativeSoftLimit = value;
                RaisePropertyChanged(nameof(NegativeSoftLimit));
            }
        }

        public Base.Class.McOverride Override
        {
            get { return _axis.Override; }
            set
            {
                if (Equals(Override, value)) return;
                _logger.Debug($"{Index}Axis.Override value:{value}");
                _axis.Override = value;
                RaisePropertyChanged(nameof(Override));
            }
        }

        public Switch PositiveLimit => _axis.PositiveLimit;

        public double PositiveSoftLimit
        {
            get { return _axis.PositiveSoftLimit; }
            set
            {
                if (PositiveSoftLimit == value) return;
                _logger.Debug($"{Index}Axis.PositiveSoftLimit value:{value}");
                _axis.PositiveSoftLimit = value;
                RaisePropertyChanged(nameof(PositiveSoftLimit));
            }
        }

        public double PosToVelRatio
        {
            get { return _axis.PosToVelRatio; }
            set
            {
                if (PosToVelRatio == value) return;
                _logger.Debug($"{Index}Axis.PosToVelRatio value:{value}");
                _axis.PosToVelRatio = value;
                RaisePropertyChanged(nameof(PosToVelRatio));
            }
        }

        /// <summary>
        /// Reports false in manual or not-set mode even when the axis itself is powered. It is
        /// re-announced on every control-mode change.
        /// </summary>
        public bool PowerOn
        {
            get { return IsInMotionMode && _axis.PowerOn; }
        }

        public bool ReadyForPowerOn => _axis.ReadyForPowerOn;

        /// <summary>
        /// Encoder counts per revolution. GetUnitPerRevolution uses it as the count basis.
        /// </summary>
        public uint Resolution => _axis.Resolution;

        public bool SlaveControlLimit
        {
            get { return _axis.SlaveControlLimit; }
            set
            {
                if (SlaveControlLimit == value) return;
                _logger.Debug($"{Index}Axis.SlaveControlLimit value:{value}");
                _axis.SlaveControlLimit = value;
                RaisePropertyChanged(nameof(SlaveControlLimit));
            }
        }

        public double SlaveHomeOffset => _axis.SlaveHomeOffset;

        public int SlaveHomingMode => _axis.SlaveHomingMode;

        public double TorqueOffset
        {
            get { return _axis.TorqueOffset; }
            set
            {
                if (TorqueOffset == value) return;
                _logger.Debug($"{Index}Axis.TorqueOffset value:{value}");
                _axis.TorqueOffset = value;
                RaisePropertyChanged(nameof(TorqueOffset));
            }
        }

        public double FeedbackDelay
        {
            get { return _axis.FeedbackDelay; }
            set
            {
                if (FeedbackDelay == value) return;
                _logger.Debug($"{Index}Axis.FeedbackDelay value:{value}");
                _axis.FeedbackDelay = value;
                RaisePropertyChanged(nameof(FeedbackDelay));
            }
        }

        /// <summary>
        /// Compared with Equals and written through without logging, unlike the scalar setters.
        /// </summary>
        public McPidSettings TorquePid
        {
            get { return _axis.TorquePid; }
            set
            {
                if (Equals(TorquePid, value)) return;
                _axis.TorquePid = value;
                RaisePropertyChanged(nameof(TorquePid));
            }
        }

        public McPolarity TorqueReverse
        {
            get { return _axis.TorqueReverse; }
            set
            {
                if (TorqueReverse == value) return;
                _logger.Debug($"{Index}Axis.TorqueReverse value:{value}");
                _axis.TorqueReverse = value;
                RaisePropertyChanged(nameof(TorqueReverse));
            }
        }

        /// <summary>
        /// Numerator and Denominator here give counts per user unit in GetCountPerUnit, which also
        /// scales GetUnitPerRevolution.
        /// </summary>
        public Base.Class.UnitConversion Unit
        {
            get { return _axis.Unit; }
            set
            {
                if (Equals(Unit, value)) return;
                _logger.Debug($"{Index}Axis.Unit Numerator:{value.Numerator} Denominator:{value.Denominator}");
                _axis.Unit = value;
                RaisePropertyChanged(nameof(Unit));
            }
        }

        public McPidSettings VelocityPid
        {
            get { return _axis.VelocityPid; }
            set
            {
                if (Equals(VelocityPid, value)) return;
                _axis.VelocityPid = value;
                RaisePropertyChanged(nameof(VelocityPid));
            }
        }

        #endregion

        #region EtherCatMaster.Base.ITuningBase

        /// <summary>
        /// Taken from the current axis on each read. After Inject it refers to the new axis's
        /// status.
        /// </summary>
        public IControlStatus ControlStatus
        {
            get { return _axis.ControlStatus; }
        }

        public IIoStatus IoStatus
        {
            get { return _axis.IoStatus; }
        }

        public bool EnableModulo
        {
            get { return _axis.EnableModulo; }
            set
            {
                if (EnableModulo == value) return;
                _logger.Debug($"{Index}Axis.EnableModulo value:{value}");
                _axis.EnableModulo = value;
                RaisePropertyChanged(nameof(EnableModulo));
            }
        }

        public double ModuloValue
        {
            get { return _axis.ModuloValue; }
            set
            {
                if (ModuloValue == value) return;
                _logger.Debug($"{Index}Axis.ModuloValue value:{value}");
                _axis.ModuloValue = value;
                RaisePropertyChanged(nameof(ModuloValue));
            }
        }

        /// <summary>
        /// Limits are shorts, so the setter's equality check and write follow the axis's short
        /// range.
        /// </summary>
        public short MaxTorque
        {
            get { return _axis.MaxTorque; }
            set
            {
                if (MaxTorque == value) return;
                _logger.Debug($"{Index}Axis.MaxTorque value:{value}");
                _axis.MaxTorque = value;
                RaisePropertyChanged(nameof(MaxTorque));
            }
        }

        public short MaxCurrent
        {
            get { return _axis.MaxCurrent; }
            set
            {
                if (MaxCurrent == value) return;
                _logger.Debug($"{Index}Axis.MaxCurrent value:{value}");
                _axis.MaxCurrent = value;
                RaisePropertyChanged(nameof(MaxCurrent));
            }
        }

        public McEncoder Encoder
        {
            get { return _axis.Encoder; }
            set
            {
                if (Encoder == value) return;
                _logger.Debug($"{Index}Axis.Encoder value:{value}");
                _axis.Encoder = value;
                RaisePropertyChanged(nameof(Encoder));
            }
        }

        public bool EnablePositionLagMonitoring
        {
            get { return _axis.EnablePositionLagMonitoring; }
            set
            {
                if (EnablePositionLagMonitoring == value) return;
                _logger.Debug($"{Index}Axis.EnablePositionLagMonitoring value:{value}");
                _axis.EnablePositionLagMonitoring = value;
                RaisePropertyChanged(nameof(EnablePositionLagMonitoring));
            }
        }

        /// <summary>
        /// The commands from here on forward to the wrapped axis and return its command object
        /// unchanged. Most write a debug log line with the arguments first.
        /// </summary>
        public void SetVirtualAxis(VirtualAxis virtualAxis)
        {
            _logger.Debug($"{Index}Axis.SetVirtualAxis virtualAxis:{virtualAxis}");
            _axis.SetVirtualAxis(virtualAxis);
        }

        /// <summary>
        /// Returns the axis command without waiting for it. PowerAsync is the wrapper that awaits
        /// it with a timeout and translates failures.
        /// </summary>
        public IKsCommand Power(bool enable, bool enablePositive, bool enableNegative)
        {
            _logger.Debug($"{Index}Axis.Power enable:{enable} enablePositive:{enablePositive} enableNegative:{enableNegative}");
            return _axis.Power(enable, enablePositive, enableNegative);
        }

        public IKsCommand Reset()
        {
            _logger.Debug($"{Index}Axis.Reset");
            return _axis.Reset();
        }

        public void SetPositionOffset(double position, bool relative)
        {
            _logger.Debug($"{Index}Axis.SetPositionOffset position:{position} relative:{relative}");
            _axis.SetPositionOffset(position, relative);
        }

        public void CancelHome()
        {
            _logger.Debug($"{Index}Axis.CancelHome");
            _axis.CancelHome();
        }
        /// <summary>
        /// The new mode is not applied to ControlModeCache here. The cache follows only when the
        /// axis later reports ControlMode through AxisPropertyChanged.
        /// </summary>
        public IKsCommand SetControlMode(McControlMode mode)
        {
            _logger.Debug($"{Index}Axis.SetControlMode mode:{mode}");
            return _axis.SetControlMode(mode);
        }

        public IKsCommand SetSlaveHomingMode(int slaveHomingMode)
        {
            _logger.Debug($"{Index}Axis.SetSlaveHomingMode slaveHomingMode:{slaveHomingMode}");
            return _axis.SetSlaveHomingMode(slaveHomingMode);
        }

        public IKsCommand SetSlaveHomeOffset(double slaveHomeOffset)
        {
            _logger.Debug($"{Index}Axis.SetSlaveHomeOffset slaveHomeOffset:{slaveHomeOffset}");
            return _axis.SetSlaveHomeOffset(slaveHomeOffset);
        }

        public uint ReadCustomInput1()
        {
            _logger.Debug($"{Index}Axis.ReadCustomInput1");
            return _axis.ReadCustomInput1();
        }

        public uint ReadCustomInput2()
        {
            _logger.Debug($"{Index}Axis.ReadCustomInput2");
            return _axis.ReadCustomInput2();
        }

        public void WriteCustomOutput1(uint value)
        {
            _logger.Debug($"{Index}Axis.WriteCustomOutput1 value:{value}");
            _axis.WriteCustomOutput1(value);
        }

        public void WriteCustomOutput2(uint value)
        {
            _logger.Debug($"{Index}Axis.WriteCustomOutput2 value:{value}");
            _axis.WriteCustomOutput2(value);
        }

        /// <summary>
        /// Only the call is logged. The switch, output and track lists go to the axis as given.
        /// </summary>
        public void DigitalCamSwitch(IList<McCamSwitch> switches, IList<McOutput> outputs, IList<McTrack> tracks, uint enableMask, McSource valueSource)
        {
            _logger.Debug($"{Index}Axis.DigitalCamSwitch");
            _axis.DigitalCamSwitch(switches, outputs, tracks, enableMask, valueSource);
        }

        public void CancelDigitalCamSwitch()
        {
            _logger.Debug($"{Index}Axis.CancelDigitalCamSwitch");
            _axis.CancelDigitalCamSwitch();
        }

        public bool ReadDigitalInput(int offset)
        {
            _logger.Debug($"{Index}Axis.ReadDigitalInput offset:{offset}");
            return _axis.ReadDigitalInput(offset);
        }

        public void WriteDigitalOutput(int offset, bool value)
        {
            _logger.Debug($"{Index}Axis.WriteDigitalOutput offset:{offset} value:{value}");
            _axis.WriteDigitalOutput(offset, value);
        }

        public void ForceDigitalInput(int offset, bool value)
        {
            _logger.Debug($"{Index}Axis.ForceDigitalInput offset:{offset} value:{value}");
            _axis.ForceDigitalInput(offset, value);
        }

        public IHomeCommand Home(double position, double velocity, double endVelocity, double acceleration, double deceleration, double jerk, McDirection direction, McHomingMode homingMode)
        {
            _logger.Debug($"{Index}Axis.Home position:{position} velocity:{velocity} endVelocity:{endVelocity} acceleration:{acceleration} deceleration:{deceleration} jerk:{jerk} direction:{direction} homingMode:{homingMode}");
            return _axis.Home(position, velocity, endVelocity, acceleration, deceleration, jerk, direction, homingMode);
        }

        public IHaltCommand Halt(double deceleration, double jerk, McBufferMode bufferMode)
        {
            _logger.Debug($"{Index}Axis.Halt deceleration:{deceleration} jerk:{jerk} bufferMode:{bufferMode}");
            return _axis.Halt(deceleration, jerk, bufferMode);
        }

        public IStopCommand Stop(double deceleration, double jerk)
        {
            _logger.Debug($"{Index}Axis.Stop deceleration:{deceleration} jerk:{jerk}");
            return _axis.Stop(deceleration, jerk);
        }

        public IMoveAbsoluteCommand MoveAbsolute(double position, double velocity, double acceleration, double deceleration, double jerk, McDirection direction, McBufferMode bufferMode)
        {
            _logger.Debug($"{Index}Axis.MoveAbsolute");
            return _axis.MoveAbsolute(position, velocity, acceleration, deceleration, jerk, direction, bufferMode);
        }

        public IMoveRelativeCommand MoveRelative(double distance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            _logger.Debug($"{Index}Axis.MoveRelative");
            return _axis.MoveRelative(distance, velocity, acceleration, deceleration, jerk, bufferMode);
        }

        public IMoveAdditiveCommand MoveAdditive(double distance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            _logger.Debug($"{Index}Axis.MoveAdditive");
            return _axis.MoveAdditive(distance, velocity, acceleration, deceleration, jerk, bufferMode);
        }

        public IMoveVelocityCommand MoveVelocity(double velocity, double acceleration, double deceleration, double jerk, McDirection direction, McBufferMode bufferMode)
        {
            _logger.Debug($"{Index}Axis.MoveVelocity");
            return _axis.MoveVelocity(velocity, acceleration, deceleration, jerk, direction, bufferMode);
        }

        public IJogCommand Jog(double velocity, double acceleration, double deceleration, double jerk, McDirection direction)
        {
            _logger.Debug($"{Index}Axis.Jog velocity:{velocity} acceleration:{acceleration} deceleration:{deceleration} jerk:{jerk} direction:{direction} ");
            return _axis.Jog(velocity, acceleration, deceleration, jerk, direction);
        }

        public IInchCommand Inch(double distance, double velocity, double acceleration, double deceleration, double jerk, McDirection direction)
        {
            _logger.Debug($"{Index}Axis.Inch");
            return _axis.Inch(distance, velocity, acceleration, deceleration, jerk, direction);
        }

        public ITestCommand Test(double amplitude)
        {
            _logger.Debug($"{Index}Axis.Test amplitude:{amplitude}");
            return _axis.Test(amplitude);
        }

        /// <summary>
        /// The continuous-move, cam, gear, probe and cyclic-switch commands are forwarded without a
        /// log line.
        /// </summary>
        public IMoveContinuousAbsoluteCommand MoveContinuousAbsolute(double position, double velocity, double endVelocity, double acceleration, double deceleration, double jerk, McDirection direction, McBufferMode bufferMode)
        {
            return _axis.MoveContinuousAbsolute(position, velocity, endVelocity, acceleration, deceleration, jerk, direction, bufferMode);
        }

        public IMoveContinuousRelativeCommand MoveContinuousRelative(double distance, double velocity, double endVelocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            return _axis.MoveContinuousRelative(distance, velocity, endVelocity, acceleration, deceleration, jerk, bufferMode);
        }

        public ICamCommand Cam(IAxis master, ICamTable table, bool permanent, double masterOffset, double slaveOffset, double masterScaling, double slaveScaling, McCamStartMode startMode, double startParameter, McSource masterValueSource, McBufferMode bufferMode)
        {
            return _axis.Cam(master, table, permanent, masterOffset, slaveOffset, masterScaling, slaveScaling, startMode, startParameter, masterValueSource, bufferMode);
        }

        public IGearCommand Gear(IAxis master, bool permanent, double ratio, McSource masterValueSource, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            return _axis.Gear(master, permanent, ratio, masterValueSource, acceleration, deceleration, jerk, bufferMode);
        }

        public IGearInPosCommand GearInPos(IAxis master, bool permanent, double ratio, McSource masterValueSource, double masterSyncPosition, double slaveSyncPosition, McSyncMode syncMode, double masterStartDistance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            return _axis.GearInPos(master, permanent, ratio, masterValueSource, masterSyncPosition, slaveSyncPosition, syncMode, masterStartDistance, velocity, acceleration, deceleration, jerk, bufferMode);
        }

        public IKsCommand<double> TouchProbe(McProbeTrigger triggerInput, bool windowOnly, double firstPosition, double lastPosition)
        {
            return _axis.TouchProbe(triggerInput, windowOnly, firstPosition, lastPosition);
        }

        public IKsCommand CyclicSwitch(McOutput output, double startPosition, McCamSwitch cyclicSwitch, McLengthType intervalType, double interval, McLengthType durationType, double duration, McSource valueSource)
        {
            return _axis.CyclicSwitch(output, startPosition, cyclicSwitch, intervalType, interval, durationType, duration, valueSource);
        }

        /// <summary>
        /// This model does not forward trigger waits. Every call throws NotSupportedException.
        /// </summary>
        public IKsCommand WaitForTrigger(int index, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ITunable

        /// <summary>
        /// Casts the wrapped axis to ITunable on each call. An axis that does not implement it
        /// causes an InvalidCastException here rather than at Inject.
        /// </summary>
        public ITuningCommand Tune(int loopType, bool SingleDirection, bool TcurveReversed, double TcurveDis, double TcurveVel, double TcurveAcc, double TcurveDec, double TargetOvershoot, double TargetTime)
        {
            return ((ITunable)_axis).Tune(loopType, SingleDirection, TcurveReversed, TcurveDis, TcurveVel, TcurveAcc, TcurveDec, TargetOvershoot, TargetTime);
        }

        #endregion

        #region Object

        /// <summary>
        /// Index plus control mode, read from the axis at the time of the call.
        /// </summary>
        public override string ToString()
        {
            return $"Index:{Index} ControlMode:{ControlMode}";
        }

        #endregion

        #region Private Field

        /// <summary>
        /// One logger shared by all instances and named after this type.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created once per model and re-pointed by each Inject, never replaced.
        /// </summary>
        private readonly AxisLiveModel _live = new AxisLiveModel();
        /// <summary>
        /// Replaced by Inject. All forwarding members read it at call time, so they follow the
        /// latest injected axis.
        /// </summary>
        private IAxis _axis;
        /// <summary>
        /// Used only for the direct control-word and status-word access in
        /// PowerOffByControlWordAsync.
        /// </summary>
        private readonly Base.Api.IApi _api;
        private AxisState _stateCache;
        private McControlMode _currentControlModeCache;

        private bool _isOnlineCache;

        private bool _isOpCache;
        #endregion
    }
}
