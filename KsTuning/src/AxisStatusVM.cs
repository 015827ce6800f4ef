/*
 * Shows one axis's live status in the UI as a list of indicators (DevicePropState objects plus one
 * DirectionState) and as formatted readouts of position, velocity, torque and following error.
 * Each indicator holds a predicate over the axis model. The axis's PropertyChanged and its
 * ControlStatus's PropertyChanged send each changed property name to the indicators that depend on
 * it, and those indicators then re-evaluate and notify. The numeric readouts are not tied to
 * events: they change only when UpdateUiValues runs. OnVisible adds the view model to the
 * repository of UI updatables, and OnHidden removes it. Tooltip texts are built from the current
 * axis settings each time a tooltip is read.
 */
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class AxisStatusVM : ValidatableViewModel, IUiValuesUpdatable
    {
        private readonly ISensorDescriptionGetter _sensorDescriptionGetter;
        private readonly DevicePropState _errorState;
        private readonly DevicePropState _warningState;
        private readonly DevicePropState _accState;
        private readonly DevicePropState _decState;
        private readonly DirectionState _directionState;
        private readonly DevicePropState _inPositionState;
        private readonly DevicePropState _homeSwitchState;
        private readonly DevicePropState _positiveSwitchState;
        private readonly DevicePropState _negitiveSwitchState;
        private readonly DevicePropState _softPositiveLimitState;
        private readonly DevicePropState _softNegativeLimitState;
        private readonly IUiUpdatablesRepository _uiUpdatablesRepository;
        private List<object> _states;
        private string _actualPosition;
        private string _actualVelocity;
        private string _actualTorque;
        private string _followingError;
        private double _actualPositionValue;


        public AxisStatusVM(IAxisVM axisVM, IAxisModel axis, ISensorDescriptionGetter sensorDescriptionGetter
            , IUiUpdatablesRepository uiUpdatablesRepository)
        {
            AxisVM = axisVM;
            Axis = axis;
            _sensorDescriptionGetter = sensorDescriptionGetter;
            // The predicate calls HasError(), but the handler below re-evaluates it when either
            // Error or IsAlarming changes. The tooltip ignores the active flag and shows the axis
            // error summary.
            _errorState = new DevicePropState(KsLanguage.LAN.ERR, () => Axis.HasError(), PropStateType.Error, _ => Axis.GetErrorSummary());
            // GetToolTip returns a callback that renders the label with a yes or no text, chosen
            // by the indicator's current IsActive.
            _warningState = new DevicePropState(KsLanguage.LAN.WRN, () => Axis.Warning, PropStateType.Warning, GetToolTip(KsLanguage.LAN.WARNING_NO_SYMBOL));
            // Acceleration and deceleration are read from the motion state alone.
            _accState = new DevicePropState(KsLanguage.LAN.ACC, () => Axis.MotionState == McMotionState.mcAccelerating, PropStateType.OnOff, GetToolTip(KsLanguage.LAN.ACCELERATING));
            _decState = new DevicePropState(KsLanguage.LAN.DEC, () => Axis.MotionState == McMotionState.mcDecelerating, PropStateType.OnOff,
                GetToolTip(KsLanguage.LAN.DECELERATING));
            // DirectionState subscribes to the axis itself, so the handlers in this class never
            // touch it.
            _directionState = new DirectionState(Axis);
            // In-position is lit only while the axis stands still, whatever the distance to the
            // target.
            _inPositionState = new DevicePropState(KsLanguage.LAN.IPOS, () => Axis.State == AxisState.axisStandStill, PropStateType.OnOff,
                GetToolTip(KsLanguage.LAN.IN_POSITION));
            // The hardware switch indicators mirror the raw input flags. Their tooltips describe
            // the configured switch, or show the disabled text when the switch is not enabled.
            _homeSwitchState = new DevicePropState(KsLanguage.LAN.HOM, () => Axis.HomeAbsSwitch, PropStateType.OnOff, _ => GetHomeSwitchDescription());
            _positiveSwitchState = new DevicePropState(KsLanguage.LAN.LMT_P, () => Axis.LimitSwitchPositive, PropStateType.OnOff,
                _ => GetPositiveLimitSwitchDescription());
            _negitiveSwitchState = new DevicePropState(KsLanguage.LAN.LMT_N, () => Axis.LimitSwitchNegative, PropStateType.OnOff,
                _ => GetNegativeLimitSwitchDescription());
            // Active only while the soft limit is enabled and the actual position has reached or
            // passed it. The comparison is inclusive: with a limit of 100, a position of 100 is
            // active and 99.9 is not. Because the predicate reads ControlStatus, it is refreshed
            // from both event sources.
            _softPositiveLimitState = new DevicePropState(KsLanguage.LAN.SLMT_P, () => Axis.EnablePositiveSoftLimit && Axis.ControlStatus.ActualPosition >= Axis.PositiveSoftLimit, PropStateType.OnOff,
                _ => GetSoftPositiveLimitDescription());
            _softNegativeLimitState = new DevicePropState(KsLanguage.LAN.SLMT_N, () => Axis.EnableNegativeSoftLimit && Axis.ControlStatus.ActualPosition <= Axis.NegativeSoftLimit, PropStateType.OnOff,
                _ => GetSoftNegativeLimitDescription());
            // The handlers call UpdateIsActive on the state fields, so they are subscribed only
            // after every state has been constructed.
            Axis.PropertyChanged += Axis_PropertyChanged;
            Axis.ControlStatus.PropertyChanged += ControlStatus_PropertyChanged;
            // The list mixes DevicePropState and DirectionState, so it is typed as object.
            // Bindings enumerate the indicators in this order.
            States = new List<object>{_errorState,
                _warningState, _accState, _decState, _directionState, _inPositionState, _homeSwitchState,
                _positiveSwitchState, _negitiveSwitchState,
                    _softPositiveLimitState, _softNegativeLimitState};
            // The repository is only used by OnVisible and OnHidden.
            _uiUpdatablesRepository = uiUpdatablesRepository;
        }

        /// <summary>
        /// Maps each changed axis property to the indicators whose predicates read it. The
        /// soft-limit indicators react to changes in both their enable flag and their limit value.
        /// Names not listed here are ignored, including Direction, which DirectionState handles
        /// itself.
        /// </summary>
        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Axis.Error):
                case nameof(Axis.IsAlarming):
                    _errorState.UpdateIsActive();
                    break;
                case nameof(Axis.Warning):
                    _warningState.UpdateIsActive();
                    break;
                case nameof(Axis.MotionState):
                    _accState.UpdateIsActive();
                    _decState.UpdateIsActive();
                    break;
                case nameof(Axis.State):
                    _inPositionState.UpdateIsActive();
                    break;
                case nameof(Axis.HomeAbsSwitch):
                    _homeSwitchState.UpdateIsActive();
                    break;
                case nameof(Axis.LimitSwitchPositive):
                    _positiveSwitchState.UpdateIsActive();
                    break;
                case nameof(Axis.LimitSwitchNegative):
                    _negitiveSwitchState.UpdateIsActive();
                    break;
                case nameof(Axis.EnablePositiveSoftLimit):
                    _softPositiveLimitState.UpdateIsActive();
                    break;
                case nameof(Axis.EnableNegativeSoftLimit):
                    _softNegativeLimitState.UpdateIsActive();
                    break;
                case nameof(Axis.PositiveSoftLimit):
                    _softPositiveLimitState.UpdateIsActive();
                    break;
                case nameof(Axis.NegativeSoftLimit):
                    _softNegativeLimitState.UpdateIsActive();
                    break;
            }
        }

        /// <summary>
        /// nameof yields just "ActualPosition". Only the position feeds any indicator, so other
        /// ControlStatus changes are ignored here.
        /// </summary>
        private void ControlStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Axis.ControlStatus.ActualPosition))
            {
                _softPositiveLimitState.UpdateIsActive();
                _softNegativeLimitState.UpdateIsActive();
            }
        }

        public IAxisVM AxisVM { get; }

        public IAxisModel Axis { get; }

        /// <summary>
        /// List does not override Equals, so this is a reference check: assigning a new list with
        /// the same items still raises the notification.
        /// </summary>
        public List<object> States
        {
            get => _states;
            set
            {
                if (Equals(_states, value))
                {
                    return;
                }
                _states = value;
                RaisePropertyChanged(nameof(States));
            }
        }

        /// <summary>
        /// The readouts are compared as formatted strings. A change too small to alter the
        /// formatted text raises no notification.
        /// </summary>
        public string ActualPosition
        {
            get => _actualPosition;
            private set
            {
                if (string.Equals(_actualPosition, value))
                {
                    return;
                }
                _actualPosition = value;
                RaisePropertyChanged(nameof(ActualPosition));
            }
        }

        public string ActualVelocity
        {
            get => _actualVelocity;
            private set
            {
                if (string.Equals(_actualVelocity, value))
                {
                    return;
                }
                _actualVelocity = value;
                RaisePropertyChanged(nameof(ActualVelocity));
            }
        }

        public string ActualTorque
        {
            get => _actualTorque;
            private set
            {
                if (string.Equals(_actualTorque, value))
                {
                    return;
                }
                _actualTorque = value;
                RaisePropertyChanged(nameof(ActualTorque));
            }
        }

        public string FollowingError
        {
            get => _followingError;
            set
            {
                if (string.Equals(_followingError, value))
                {
                    return;
                }
                _followingError = value;
                RaisePropertyChanged(nameof(FollowingError));
            }
        }

        /// <summary>
        /// The unformatted position, for bindings that need a number. Exact double equality decides
        /// whether to notify.
        /// </summary>
        public double ActualPositionValue
        {
            get => _actualPositionValue;
            private set
            {
                if (_actualPositionValue == value)
                {
                    return;
                }
                _actualPositionValue = value;
                RaisePropertyChanged(nameof(ActualPositionValue));
            }
        }

        /// <summary>
        /// Registering makes the view model one of the repository's UI updatables while the view is
        /// shown.
        /// </summary>
        public override void OnVisible()
        {
            _uiUpdatablesRepository.Add(this);
        }

        public override Task OnHidden()
        {
            _uiUpdatablesRepository.Remove(this);
            return Task.CompletedTask;
        }

        /// <summary>
        /// All four readouts use the same AppConfig format string. Each setter notifies only when
        /// its text actually changes.
        /// </summary>
        public void UpdateUiValues()
        {
            ActualPosition = Axis.ControlStatus.ActualPosition.ToString(AppConfig.AxisStatusValueFormat);
            ActualVelocity = Axis.ControlStatus.ActualVelocity.ToString(AppConfig.AxisStatusValueFormat);
            ActualTorque = Axis.ControlStatus.ActualTorque.ToString(AppConfig.AxisStatusValueFormat);
            FollowingError = Axis.ControlStatus.FollowingError.ToString(AppConfig.AxisStatusValueFormat);
            ActualPositionValue = Axis.ControlStatus.ActualPosition;
        }

        /// <summary>
        /// For example, a friendly name "X" on an active indicator yields "X: " followed by the YES
        /// text.
        /// </summary>
        private static Func<bool, string> GetToolTip(string friendlyName)
        {
            return isActive => $"{friendlyName}: {(isActive ? KsLanguage.LAN.YES : KsLanguage.LAN.NO)}";
        }

        /// <summary>
        /// The limit value uses the default ToString, not the AppConfig readout format.
        /// </summary>
        private string GetSoftPositiveLimitDescription()
        {
            string value = Axis.EnablePositiveSoftLimit ? Axis.PositiveSoftLimit.ToString() : KsLanguage.LAN.DISABLED;
            return $"{KsLanguage.LAN.POSITIVE_SOFTWARE_LIMIT}: {value}";
        }

        private string GetSoftNegativeLimitDescription()
        {
            string value = Axis.EnableNegativeSoftLimit ? Axis.NegativeSoftLimit.ToString() : KsLanguage.LAN.DISABLED;
            return $"{KsLanguage.LAN.NEGATIVE_SOFTWARE_LIMIT}: {value}";
        }

        private string GetPositiveLimitSwitchDescription()
        {
            return GetSwitchDescription(Axis.PositiveLimit, KsLanguage.LAN.POSITIVE_LIMIT_SWITCH);
        }

        private string GetNegativeLimitSwitchDescription()
        {
            return GetSwitchDescription(Axis.NegativeLimit, KsLanguage.LAN.NEGATIVE_LIMIT_SWITCH);
        }

        private string GetHomeSwitchDescription()
        {
            return GetSwitchDescription(Axis.HomeSwitch, KsLanguage.LAN.HOME_SWITCH_NO_COLON);
        }

        /// <summary>
        /// When the switch is disabled, the sensor description getter is not consulted at all.
        /// </summary>
        private string GetSwitchDescription(Switch switchObject, string friendlyName)
        {
            string switchDescription = switchObject.Enable ? _sensorDescriptionGetter.GetDesc(switchObject) : KsLanguage.LAN.DISABLED;
            return $"{friendlyName}: {switchDescription}";
        }

    }
}
