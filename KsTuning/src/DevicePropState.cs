/*
 * A single status indicator: a fixed label, a predicate that is evaluated only on request, and a
 * type category. UpdateIsActive re-runs the predicate. When the result flips, it raises
 * notifications for IsActive, every derived flag and the tooltip. The four derived flags each
 * require the indicator to be active and of the matching type, so at most one is true.
 */
using RennoLix.KINGSTAR.AppCore;
using System;

namespace KsTuning
{
    public class DevicePropState : PropertyChangedBase
    {
        private readonly Func<bool> _getIsActive;
        private readonly Func<bool, string> _getToolTip;
        private readonly PropStateType _type;
        private bool _isActive;

        /// <summary>
        /// The constructor evaluates the predicate immediately, so whatever it reads must already
        /// be usable. _isActive starts false, so a false first result raises nothing.
        /// </summary>
        public DevicePropState(string displayText, Func<bool> getIsActive, PropStateType type, Func<bool, string> getToolTip = null)
        {
            DisplayText = displayText;
            _getIsActive = getIsActive;
            _getToolTip = getToolTip;
            _type = type;
            UpdateIsActive();
        }

        public string DisplayText { get; }
        /// <summary>
        /// Rebuilt on every read. It falls back to the label when no callback was given. It is
        /// re-notified only when IsActive flips.
        /// </summary>
        public string StateToolTip
        {
            get
            {
                if (_getToolTip != null)
                {
                    return _getToolTip.Invoke(IsActive);
                }
                return DisplayText;
            }
        }

        public bool IsActive
        {
            get => _isActive;
            // Every derived flag is notified, because any of them may change with IsActive.
            private set
            {
                if (_isActive == value)
                {
                    return;
                }
                _isActive = value;
                RaisePropertyChanged(nameof(StateToolTip));
                RaisePropertyChanged(nameof(IsOn));
                RaisePropertyChanged(nameof(IsError));
                RaisePropertyChanged(nameof(IsWarning));
                RaisePropertyChanged(nameof(IsAlarm));
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        public void UpdateIsActive()
        {
            IsActive = _getIsActive.Invoke();
        }

        public bool IsOn => IsActive && _type == PropStateType.OnOff;
        public bool IsError => IsActive && _type == PropStateType.Error;
        public bool IsWarning => IsActive && _type == PropStateType.Warning;
        public bool IsAlarm => IsActive && _type == PropStateType.Alarm;
    }
}
