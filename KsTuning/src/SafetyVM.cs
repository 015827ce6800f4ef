/*
 * View model for one axis's safety settings. It exposes two soft-limit text inputs and enable
 * toggles for the negative and positive limit switches, all backed by the SafetyUI configuration.
 * Enabling a switch that has no module setting first opens a digital-input selection dialog, and
 * the switch is enabled only if that dialog is accepted. While the view is visible, a polling loop
 * started by OnVisible refreshes each switch's description and error text every 100 ms. OnHidden
 * clears the loop flag, and the loop exits after its current delay.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsTuning.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace KsTuning
{
    public class SafetyVM : ValidatableViewModel
    {
        /// <summary>
        /// Used only by the polling loop to turn each switch config into display text.
        /// </summary>
        private readonly ISensorDescriptionGetter _sensorDescGetter;
        private readonly ISensorErrorGetter _sensorErrorGetter;

        public SafetyVM(
            IAxisModel axis,
            SafetyUI safetyUI,
            ISensorDescriptionGetter sensorDescGetter,
            ISensorErrorGetter sensorErrorGetter)
        {
            Axis = axis;
            SafetyUI = safetyUI;
            _sensorDescGetter = sensorDescGetter;
            _sensorErrorGetter = sensorErrorGetter;
            // The second argument names an input property below as a string, so renaming those
            // properties means changing these strings too.
            BindSetting(SafetyUI.NegativeSoftLimit, "NegativeSoftLimitInput");
            BindSetting(SafetyUI.PositiveSoftLimit, "PositiveSoftLimitInput");
            // Raises a change for the toggle whenever the enabled config value changes outside
            // this view model's setter, so bound controls stay in step with the config.
            SafetyUI.NegativeLimit.Enabled.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "ConfigValue")
                {
                    RaisePropertyChanged(nameof(EnableNegativeLimitSwitch));
                }
            };
            SafetyUI.PositiveLimit.Enabled.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "ConfigValue")
                {
                    RaisePropertyChanged(nameof(EnablePositiveLimitSwitch));
                }
            };
        }

        public SafetyUI SafetyUI { get; }

        public IAxisModel Axis { get; }

        /// <summary>
        /// Each string setter below compares ordinally and returns early on an equal value, so
        /// identical assignments from the polling loop raise no notifications.
        /// </summary>
        private string _negativeSoftLimitInput;
        public string NegativeSoftLimitInput
        {
            get => _negativeSoftLimitInput;
            set
            {
                if (string.Equals(_negativeSoftLimitInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _negativeSoftLimitInput = value;
                RaisePropertyChanged(nameof(NegativeSoftLimitInput));
            }
        }

        private string _positiveSoftLimitInput;
        public string PositiveSoftLimitInput
        {
            get => _positiveSoftLimitInput;
            set
            {
                if (string.Equals(_positiveSoftLimitInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _positiveSoftLimitInput = value;
                RaisePropertyChanged(nameof(PositiveSoftLimitInput));
            }
        }

        private string _negativeLimitDesc;
        public string NegativeLimitDesc
        {
            get => _negativeLimitDesc;
            set
            {
                if (string.Equals(_negativeLimitDesc, value, StringComparison.Ordinal))
                {
                    return;
                }
                _negativeLimitDesc = value;
                RaisePropertyChanged(nameof(NegativeLimitDesc));
            }
        }

        private string _positiveLimitDesc;
        public string PositiveLimitDesc
        {
            get => _positiveLimitDesc;
            set
            {
                if (string.Equals(_positiveLimitDesc, value, StringComparison.Ordinal))
                {
                    return;
                }
                _positiveLimitDesc = value;
                RaisePropertyChanged(nameof(PositiveLimitDesc));
            }
        }

        private string _negativeLimitErrorDesc;
        public string NegativeLimitErrorDesc
        {
            get => _negativeLimitErrorDesc;
            set
            {
                if (string.Equals(_negativeLimitErrorDesc, value, StringComparison.Ordinal))
                {
                    return;
                }
                _negativeLimitErrorDesc = value;
                RaisePropertyChanged(nameof(NegativeLimitErrorDesc));
            }
        }

        private string _positiveLimitErrorDesc;
        public string PositiveLimitErrorDesc
        {
            get => _positiveLimitErrorDesc;
            set
            {
                if (string.Equals(_positiveLimitErrorDesc, value, StringComparison.Ordinal))
                {
                    return;
                }
                _positiveLimitErrorDesc = value;
                RaisePropertyChanged(nameof(PositiveLimitErrorDesc));
            }
        }

        /// <summary>
        /// Controls whether the error text is shown. The polling loop resets it to false, then sets
        /// it true only when the switch is enabled and an error exists.
        /// </summary>
        private bool _negativeLimitErrorDescIsVisible;
        public bool NegativeLimitErrorDescIsVisible
        {
            get => _negativeLimitErrorDescIsVisible;
            set
            {
                if (_negativeLimitErrorDescIsVisible == value)
                {
                    return;
                }
                _negativeLimitErrorDescIsVisible = value;
                RaisePropertyChanged(nameof(NegativeLimitErrorDescIsVisible));
            }
        }

        private bool _positiveLimitErrorDescIsVisible;
        public bool PositiveLimitErrorDescIsVisible
        {
            get => _positiveLimitErrorDescIsVisible;
            set
            {
                if (_positiveLimitErrorDescIsVisible == value)
                {
                    return;
                }
                _positiveLimitErrorDescIsVisible = value;
                RaisePropertyChanged(nameof(PositiveLimitErrorDescIsVisible));
            }
        }

        /// <summary>
        /// Has no backing field: the value is read from the config each time.
        /// </summary>
        public bool EnableNegativeLimitSwitch
        {
            get
            {
                return SafetyUI.NegativeLimit.Enabled.ConfigValue;
            }
            set
            {
                // A redundant assignment does nothing.
                if (EnableNegativeLimitSwitch == value)
                {
                    return;
                }
                // Disabling always applies. Enabling applies if a module setting already exists;
                // otherwise short-circuiting calls EditSensor, and enabling applies only if the
                // dialog is accepted.
                if (!value || SafetyUI.NegativeLimit.IsModuleSettingExist.ConfigValue || EditSensor(SafetyUI.NegativeLimit))
                {
                    SafetyUI.NegativeLimit.Enabled.ConfigValue = value;
                }
                // Raised even when the config was not written. For example, if the switch is off
                // with no module setting and the user checks it but cancels the dialog, the config
                // stays false and this notification makes the bound control revert.
                RaisePropertyChanged(nameof(EnableNegativeLimitSwitch));
            }
        }

        public bool EnablePositiveLimitSwitch
        {
            get
            {
                return SafetyUI.PositiveLimit.Enabled.ConfigValue;
            }
            set
            {
                if (EnablePositiveLimitSwitch == value)
                {
                    return;
                }
                if (!value || SafetyUI.PositiveLimit.IsModuleSettingExist.ConfigValue || EditSensor(SafetyUI.PositiveLimit))
                {
                    SafetyUI.PositiveLimit.Enabled.ConfigValue = value;
                }
                RaisePropertyChanged(nameof(EnablePositiveLimitSwitch));
            }
        }

        /// <summary>
        /// Opens a modal digital-input picker owned by the main window and seeded with the sensor's
        /// current info. On OK it writes the selected module type, index and offset back into the
        /// sensor, keeping the existing Invert value. The return value reports whether the dialog
        /// was accepted.
        /// </summary>
        public bool EditSensor(SwitchConfig sensor)
        {
            var win = new SelectDigitalInput();
            Locator.MainWindow.OwnWindow(win);
            var vm = new SelectDigitalInputVM(Locator.Modules, Locator.SubsystemConfig, sensor.GetSensorInfo());
            win.DataContext = vm;
            if (win.ShowDialog() == true)
            {
                sensor.UpdateConfigValues(vm.SelectedConfig.ModuleType, vm.SelectedConfig.Index.ConfigValue, true, vm.OffsetInputVal.Value, true, sensor.Invert.ConfigValue);
            }
            return win.DialogResult == true;
        }

        /// <summary>
        /// Keeps the polling loop running while true. It is set by the loop itself and cleared only
        /// by OnHidden.
        /// </summary>
        private bool _enableAutoUpdate = false;

        /// <summary>
        /// The async void loop cannot be awaited. Because each await resumes on the captured
        /// context, its property updates run on the thread that called OnVisible.
        /// </summary>
        private async void startAutoUpdatingSwitchValue()
        {
            _enableAutoUpdate = true;
            while (_enableAutoUpdate)
            {
                var negLimitModuleExist = SafetyUI.NegativeLimit.IsModuleSettingExist.ConfigValue;
                var posLimitModuleExist = SafetyUI.PositiveLimit.IsModuleSettingExist.ConfigValue;

                // Without a module setting, both texts are cleared but the visibility flag is left
                // as it was.
                if (!negLimitModuleExist)
                {
                    NegativeLimitDesc = string.Empty;
                    NegativeLimitErrorDesc = string.Empty;
                }
                else
                {
                    NegativeLimitDesc = _sensorDescGetter.GetDesc(SafetyUI.NegativeLimit);
                    NegativeLimitErrorDescIsVisible = false;
                    // When the switch is disabled, the error text keeps its last value but stays
                    // hidden, because the visibility flag was just reset.
                    if (EnableNegativeLimitSwitch)
                    {
                        NegativeLimitErrorDesc = _sensorErrorGetter.GetError(SafetyUI.NegativeLimit);
                        // Any result other than an empty string, including null, makes the error
                        // label visible.
                        if (NegativeLimitErrorDesc != string.Empty)
                        {
                            NegativeLimitErrorDescIsVisible = true;
                        }
                    }
                }

                if (!posLimitModuleExist)
                {
                    PositiveLimitDesc = string.Empty;
                    PositiveLimitErrorDesc = string.Empty;
                }
                else
                {
                    PositiveLimitDesc = _sensorDescGetter.GetDesc(SafetyUI.PositiveLimit);
                    PositiveLimitErrorDescIsVisible = false;
                    if (EnablePositiveLimitSwitch)
                    {
                        PositiveLimitErrorDesc = _sensorErrorGetter.GetError(SafetyUI.PositiveLimit);
                        if (PositiveLimitErrorDesc != string.Empty)
                        {
                            PositiveLimitErrorDescIsVisible = true;
                        }
                    }
                }
                // Gives about ten refreshes a second. The flag is checked only after this delay,
                // so a loop can run up to one more iteration after OnHidden.
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// Each call starts a new loop. If it is called again before an earlier loop has seen the
        /// cleared flag, that earlier loop also continues.
        /// </summary>
        public override void OnVisible()
        {
            startAutoUpdatingSwitchValue();
        }

        public override Task OnHidden()
        {
            // Returns at once without waiting for the loop to finish.
            _enableAutoUpdate = false;
            return Task.CompletedTask;
        }

        private RelayCommand _removeNegativeSensorCommand;
        public RelayCommand RemoveNegativeSensorCommand
        {
            get
            {
                // Created on first access and then reused. It has no CanExecute predicate, so it
                // is always enabled.
                return _removeNegativeSensorCommand ?? (_removeNegativeSensorCommand = new RelayCommand(() =>
                {
                    // Any change to the enabled config that this causes reaches the toggle through
                    // the handler subscribed in the constructor.
                    SafetyUI.NegativeLimit.RemoveSensorAndDisable();
                }));
            }
        }

        private RelayCommand _removePositiveSensorCommand;
        public RelayCommand RemovePositiveSensorCommand
        {
            get
            {
                // Mirrors the negative command for the positive switch, created once and always
                // enabled.
                return _removePositiveSensorCommand ?? (_removePositiveSensorCommand = new RelayCommand(() =>
                {
                    SafetyUI.PositiveLimit.RemoveSensorAndDisable();
                }));
            }
        }
    }
}
