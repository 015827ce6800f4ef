/*
 * Warns when the selected axis runs in a different mode and offers to switch it. The view model
 * follows the selected axis through messenger messages and watches that axis config for changes to
 * its actual mode. From that mode it derives a warning text and a button label, and the switch
 * command requests the default control mode of the opposite mode.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using KScope;

namespace KsTuning
{
    public class AxisModeMismatchVM : PropertyChangedBase
    {
        /// <summary>
        /// Set from the messenger callback only; both stay null until a message arrives with a
        /// non-null axis.
        /// </summary>
        readonly IControlModeSwitcher _controlModeSwitcher;
        IAxisConfig _axisConfig;
        IAxisModel _axis;
        public AxisModeMismatchVM(IControlModeSwitcher controlModeSwitcher)
        {
            _controlModeSwitcher = controlModeSwitcher;

            // With no axis yet, this evaluates to false, which equals the field's default, so
            // nothing is raised.
            UpdateIsActualMotionMode();
            Messenger.Default.Register<SelectedAxisChangedMessage>(this, msg =>
            {
                // Don't care about the TuningUI being selected But AxisVM being null
                if (msg.SelectdAxis == null) { return; }
                // Detaches from the previously selected config so that its mode changes no longer
                // update this view model.
                if (_axisConfig != null)
                {
                    _axisConfig.PropertyChanged -= AxisConfig_PropertyChanged;
                }
                _axisConfig = msg.SelectdAxis.AxisConfig;
                _axisConfig.PropertyChanged += AxisConfig_PropertyChanged;
                _axis = msg.SelectdAxis.Axis;

                UpdateIsActualMotionMode();
            });
        }

        void AxisConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // for selected axis
            if (e.PropertyName == nameof(_axisConfig.AxisMode_ActualValue))
            {
                UpdateIsActualMotionMode();
            }
        }

        bool _isActualMotionMode;
        /// <summary>
        /// The property is private but raises its own change too. Any flip also refreshes both text
        /// properties, which are derived from it.
        /// </summary>
        bool IsActualMotionMode
        {
            get => this._isActualMotionMode;
            set
            {
                if (this._isActualMotionMode == value) { return; }
                this._isActualMotionMode = value;
                RaisePropertyChanged(nameof(ModeMismatchWarning));
                RaisePropertyChanged(nameof(SwitchModeButtonText));
                RaisePropertyChanged(nameof(IsActualMotionMode));
            }
        }

        /// <summary>
        /// A missing config counts as not Motion, so before any axis is selected the manual-mode
        /// texts are shown.
        /// </summary>
        void UpdateIsActualMotionMode()
        {
            IsActualMotionMode = (_axisConfig != null)
                                    && (_axisConfig.AxisMode_ActualValue == AxisMode.Motion);
        }

        public string ModeMismatchWarning
        {
            get
            {
                return IsActualMotionMode == false
                    ? LAN.ACTUAL_MANUAL_DIFF_FROM_SELECTED
                    : LAN.ACTUAL_MOTION_DIFF_FROM_SELECTED;
            }
        }

        public object SwitchModeButtonText
        {
            get
            {
                return IsActualMotionMode == false
                    ? LAN.SWITCH_TO_MOTION
                    : LAN.SWITCH_TO_MANUAL;
            }
        }

        RelayCommand _switchModeCommand;
        public RelayCommand SwitchModeCommand
        {
            get
            {
                return _switchModeCommand ?? (_switchModeCommand = new RelayCommand(async () =>
                {
                    // Requests the opposite of the actual mode: an actual Manual axis (false) gets
                    // Motion's default control mode, and a Motion axis gets Manual's.
                    await _controlModeSwitcher.AskToSwitchControlModeIfNecessary(_axis, AxisModeHelper.GetDefaultControlMode(IsActualMotionMode == false ? AxisMode.Motion : AxisMode.Manual));
                }));
            }
        }
    }
}
