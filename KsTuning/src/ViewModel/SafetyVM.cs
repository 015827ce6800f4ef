/*
 * Presents the negative and positive limit-switch settings of a SafetyUI: soft-limit text inputs,
 * enable switches, and a live description of each switch's input. Turning a switch on when no
 * module setting exists first opens the digital-input selection dialog through EditSensor, and the
 * switch turns on only if that dialog is confirmed. OnVisible starts a polling loop that refreshes
 * both descriptions through the switch helper. OnHidden clears the shared flag that ends the loop.
 * Changes to either Enabled setting made elsewhere are relayed as changes of the matching switch
 * property.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using KsTuning.View;

namespace KsTuning.ViewModel
{
    public class SafetyVM : ValidatableViewModelBase
    {
        private ISwitchHelper _switchHelper;

        public SafetyVM(SafetyUI safetyUI, ISwitchHelper switchHelper)
        {
            SafetyUI = safetyUI;
            _switchHelper = switchHelper;
            BindSetting(SafetyUI.NegativeSoftLimit, "NegativeSoftLimitInput");
            BindSetting(SafetyUI.PositiveSoftLimit, "PositiveSoftLimitInput");
            // Only ConfigValue changes are relayed, which keeps the switch property in step when
            // Enabled changes outside this view model.
            SafetyUI.NegativeLimit.Enabled.PropertyChanged += (s, e) => { if (e.PropertyName == "ConfigValue") RaisePropertyChanged("EnableNegativeLimitSwitch"); };
            SafetyUI.PositiveLimit.Enabled.PropertyChanged += (s, e) => { if (e.PropertyName == "ConfigValue") RaisePropertyChanged("EnablePositiveLimitSwitch"); };
        }

        public SafetyUI SafetyUI { get; }

        string _negativeSoftLimitInput;
        public string NegativeSoftLimitInput
        {
            get { return _negativeSoftLimitInput; }
            set
            {
                if (string.Equals(_negativeSoftLimitInput, value, StringComparison.Ordinal))
                    return;
                _negativeSoftLimitInput = value;
                RaisePropertyChanged();
            }
        }

        string _positiveSoftLimitInput;
        public string PositiveSoftLimitInput
        {
            get { return _positiveSoftLimitInput; }
            set
            {
                if (string.Equals(_positiveSoftLimitInput, value, StringComparison.Ordinal))
                    return;
                _positiveSoftLimitInput = value;
                RaisePropertyChanged();
            }
        }

        string _negativeLimitDesc;
        public string NegativeLimitDesc
        {
            get { return _negativeLimitDesc; }
            set
            {
                if (string.Equals(_negativeLimitDesc, value, StringComparison.Ordinal))
                    return;
                _negativeLimitDesc = value;
                RaisePropertyChanged();
            }
        }

        string _positiveLimitDesc;
        public string PositiveLimitDesc
        {
            get { return _positiveLimitDesc; }
            set
            {
                if (string.Equals(_positiveLimitDesc, value, StringComparison.Ordinal))
                    return;
                _positiveLimitDesc = value;
                RaisePropertyChanged();
            }
        }

        public bool EnableNegativeLimitSwitch
        {
            // The switch has no field of its own; it reads and writes the Enabled setting
            // directly.
            get { return SafetyUI.NegativeLimit.Enabled.ConfigValue; }
            set
            {
                if (EnableNegativeLimitSwitch == value)
                    return;
                // The value is written unless the user is turning the switch on, no module setting
                // exists, and the dialog is cancelled. Because of short-circuiting, EditSensor
                // runs only in that case. Turning off, or turning on when a module setting already
                // exists, is written at once. When the write is skipped, RaisePropertyChanged
                // still fires, so the bound switch re-reads false and flips back.
                if (!(value && SafetyUI.NegativeLimit.IsModuleSettingExist.ConfigValue == false && EditSensor(SafetyUI.NegativeLimit) == false))
                    SafetyUI.NegativeLimit.Enabled.ConfigValue = value;
                RaisePropertyChanged();
            }
        }

        public bool EnablePositiveLimitSwitch
        {
            get { return SafetyUI.PositiveLimit.Enabled.ConfigValue; }
            set
            {
                if (EnablePositiveLimitSwitch == value)
                    return;
                if (!(value && SafetyUI.PositiveLimit.IsModuleSettingExist.ConfigValue == false && EditSensor(SafetyUI.PositiveLimit) == false))
                    SafetyUI.PositiveLimit.Enabled.ConfigValue = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shows the selection dialog modally, owned by the main window, with the sensor's current
        /// input preselected. Only on a true dialog result are the chosen module type, index and
        /// offset written to the sensor, with its Invert value carried over. Returns whether that
        /// write happened.
        /// </summary>
        public bool EditSensor(SensorConfig sensor)
        {
            var win = new SelectDigitalInput();
            Locator.MainWindow.OwnWindow(win);
            var inputVM = new SelectDigitalInputVM(Locator.Slaves, Locator.SubsystemConfig, sensor.GetSensorInfo());
            win.DataContext = inputVM;
            var result = win.ShowDialog();
            if (result == true)
                sensor.UpdateConfigValues(inputVM.SelectedConfig.ModuleType, inputVM.SelectedConfig.Index.ConfigValue, true, inputVM.OffsetInputVal.Value,
                    true, sensor.Invert.ConfigValue);
            return result == true;
        }

        bool _enableAutoUpdate;
        /// <summary>
        /// Each pass reads both descriptions, blanking any whose module setting is missing, then
        /// waits about 100 ms. The flag is checked only at the top of a pass. Each call starts its
        /// own loop, and all loops end on the same flag.
        /// </summary>
        private async void startAutoUpdatingSwitchValue()
        {
            _enableAutoUpdate = true;
            while (_enableAutoUpdate)
            {
                if (!SafetyUI.NegativeLimit.IsModuleSettingExist.ConfigValue)
                    NegativeLimitDesc = string.Empty;
                else
                    NegativeLimitDesc = await _switchHelper.GetDesc(SafetyUI.NegativeLimit.ModuleType.ConfigValue.Value, SafetyUI.NegativeLimit.Index.ConfigValue, SafetyUI.NegativeLimit.BitOffset.ConfigValue);

                if (!SafetyUI.PositiveLimit.IsModuleSettingExist.ConfigValue)
                    PositiveLimitDesc = string.Empty;
                else
                    PositiveLimitDesc = await _switchHelper.GetDesc(SafetyUI.PositiveLimit.ModuleType.ConfigValue.Value, SafetyUI.PositiveLimit.Index.ConfigValue, SafetyUI.PositiveLimit.BitOffset.ConfigValue);
                await Task.Delay(100);
            }
        }

        public override void OnVisible()
        {
            startAutoUpdatingSwitchValue();
        }

        /// <summary>
        /// Clearing the flag does not stop a pass already in progress, and the returned task does
        /// not wait for the loop to finish.
        /// </summary>
        public override Task OnHidden()
        {
            _enableAutoUpdate = false;
            return Task.Run(() =>
            {
            });
        }

        #region remove commands
        RelayCommand _removeNegativeSensorCommand;
        public RelayCommand RemoveNegativeSensorCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance.
                return _removeNegativeSensorCommand ?? (_removeNegativeSensorCommand = new RelayCommand(() => { SafetyUI.NegativeLimit.RemoveSensorAndDisable(); }));
            }
        }

        RelayCommand _removePositiveSensorCommand;
        public RelayCommand RemovePositiveSensorCommand
        {
            get
            {
                return _removePositiveSensorCommand ?? (_removePositiveSensorCommand = new RelayCommand(() => { SafetyUI.PositiveLimit.RemoveSensorAndDisable(); }));
            }
        }
        #endregion

    }
}
