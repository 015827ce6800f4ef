/*
 * Direction indicator for one axis. It recomputes three flags whenever the axis raises
 * DirectionChanged or reports a change to State. IsNone depends only on State, while IsForwarding
 * and IsBackwarding follow Direction on their own, so IsNone can be true together with one of
 * them. The constructor does not compute the flags, so all three stay false until the first event
 * arrives.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class DirectionState : PropertyChangedBase
    {
        private readonly IAxisModel _axis;
        private bool _isBackwarding;
        private bool _isForwarding;
        private bool _isNone;

        public DirectionState(IAxisModel axis)
        {
            _axis = axis;
            axis.DirectionChanged += (s, e) => UpdateProperties();
            axis.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(axis.State))
                {
                    UpdateProperties();
                }
            };
        }

        /// <summary>
        /// For example, an axis at standstill whose last Direction is positive gets IsNone true and
        /// IsForwarding true.
        /// </summary>
        private void UpdateProperties()
        {
            IsNone = _axis.State == AxisState.axisOffline
                || _axis.State == AxisState.axisCommunicationError
                || _axis.State == AxisState.axisMotionError
                || _axis.State == AxisState.axisDisabled
                || _axis.State == AxisState.axisStandStill;
            IsBackwarding = _axis.Direction == McDirection.mcNegativeDirection;
            IsForwarding = _axis.Direction == McDirection.mcPositiveDirection;

        }

        public string DisplayText => KsLanguage.LAN.DIR;

        public bool IsBackwarding
        {
            get => _isBackwarding;
            private set
            {
                if (_isBackwarding == value)
                {
                    return;
                }
                _isBackwarding = value;
                RaisePropertyChanged(nameof(IsBackwarding));
            }
        }
        public bool IsForwarding
        {
            get => _isForwarding;
            private set
            {
                if (_isForwarding == value)
                {
                    return;
                }
                _isForwarding = value;
                RaisePropertyChanged(nameof(IsForwarding));
            }
        }
        public bool IsNone
        {
            get => _isNone;
            private set
            {
                if (_isNone == value)
                {
                    return;
                }
                _isNone = value;
                RaisePropertyChanged(nameof(StateToolTip));
                RaisePropertyChanged(nameof(IsNone));
            }
        }

        /// <summary>
        /// When IsNone is true, the tooltip is the generic moving-direction text. Otherwise it
        /// formats DIRECTION_DESC with the translated current direction.
        /// </summary>
        public string StateToolTip => IsNone ? KsLanguage.LAN.MOVING_DIRECTION : string.Format(KsLanguage.LAN.DIRECTION_DESC, _axis.Direction.ToTranslation());
    }

    /// <summary>
    /// Fixed values with the same property names as DirectionState, so a view can be rendered
    /// without an axis.
    /// </summary>
    public class DirectionViewDesignVM
    {
        #region 方向輔助物件 Implements ============================================
        public string DisplayText => "DIR";

        public bool IsBackwarding { get; } = false;

        public bool IsForwarding { get; } = true;

        public bool IsNone { get; } = false;

        public string StateToolTip { get; } = "ToolTip";

        #endregion

    }
}
