/*
 * Backs a dialog that picks a digital input, meaning a module configuration from a list plus a bit
 * offset within it, and shows the live value of that input. The list holds the I/O module
 * configurations, with the axis configurations added when axis input is enabled in the subsystem
 * config. The live value is refreshed when the selection or the offset changes. A background loop
 * also refreshes it every 500 ms until StopUpdatingCurrentValue is set. The value is read only
 * when the selected module's slave is in the EtherCAT OP state and the offset text parses to a
 * number.
 */
using RennoLix.KINGSTAR.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning.ViewModel
{
    public class SelectDigitalInputVM : ValidatableViewModelBase
    {
        private IModules _slaves;

        public SelectDigitalInputVM(IModules slaves, ISubsystemConfig subsystemConfig, SensorInfo? targetSensor)
        {
            _slaves = slaves;
            IsServoInputEnabled = subsystemConfig.AxisInput.ConfigValue;

            // Modules is a deferred LINQ query, so each Any, Single, FirstOrDefault or binding
            // enumerates the slave lists again.
            Modules = slaves.IoModules.Select(d => d.IoConfig).Cast<IModuleConfig>();
            if (IsServoInputEnabled)
                Modules = slaves.Axes.Select(d => d.AxisConfig).Union(Modules);
            // Subscribed before the initial selection, so setting SelectedConfig below already
            // triggers a first read of the input.
            PropertyChanged += SelectDigitalInputVM_PropertyChanged;

            // A sensor is matched by index and module type only. Single throws if more than one
            // module matches. With no match, the first module is selected, or null if the list is
            // empty.
            if (targetSensor.HasValue && Modules.Any(d => areTheSame(d, targetSensor.Value)))
            {
                SelectedConfig = Modules.Single(d => areTheSame(d, targetSensor.Value));
                OffsetInput = targetSensor.Value.BitOffset.ToString();
            }
            else
                SelectedConfig = Modules.FirstOrDefault();
            // Runs on the thread pool and keeps polling until StopUpdatingCurrentValue becomes
            // true.
            Task.Run(async () =>
            {
                while (!StopUpdatingCurrentValue)
                {
                    await UpdateCurrentValue();
                    await Task.Delay(500);
                }

            });
        }

        static bool areTheSame(IModuleConfig module, SensorInfo sensor)
        {
            return module.Index.ConfigValue == sensor.Index && module.ModuleType == sensor.ModuleType;
        }

        bool _isServoInputEnabled;
        public bool IsServoInputEnabled
        {
            get
            {
                return _isServoInputEnabled;
            }
            set
            {
                if (_isServoInputEnabled == value)
                    return;
                _isServoInputEnabled = value;
                RaisePropertyChanged();
            }
        }

        bool _stopUpdatingCurrentValue;
        public bool StopUpdatingCurrentValue
        {
            get
            {
                return _stopUpdatingCurrentValue;
            }
            set
            {
                if (_stopUpdatingCurrentValue == value)
                    return;
                _stopUpdatingCurrentValue = value;
                RaisePropertyChanged();
            }
        }
        public bool IsCurrentValueVisible
        {
            get
            {
                // Example: if the selected axis's slave is in any state other than ecatOP, the
                // value is hidden and UpdateCurrentValue clears it.
                return SelectedModule != null && SelectedModule.SlaveState == EthercatState.ecatOP;
            }
        }

        async void SelectDigitalInputVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "OffsetInputVal":
                case "SelectedConfig":
                    await UpdateCurrentValue();
                    break;
            }

        }

        /// <summary>
        /// This method contains no await, so it runs synchronously. Both the property handler and
        /// the polling loop call it.
        /// </summary>
        async System.Threading.Tasks.Task UpdateCurrentValue()
        {
            if (!IsCurrentValueVisible)
            {
                InputValue = "";
                return;
            }
            if (OffsetInputVal.HasValue == false)
                InputValue = "";
            else
            {
                var val = SelectedModule.ReadDigitalInput(OffsetInputVal.Value);
                InputValue = val;
            }


        }

        IEnumerable<IModuleConfig> _modules;
        public IEnumerable<IModuleConfig> Modules
        {
            get { return _modules; }
            set
            {
                if (Equals(_modules, value))
                    return;
                _modules = value;
                RaisePropertyChanged();
            }
        }

        IModuleConfig _selectedModule;
        public IModuleConfig SelectedConfig
        {
            get { return _selectedModule; }
            set
            {
                if (Equals(_selectedModule, value))
                    return;
                _selectedModule = value;
                RaisePropertyChanged("SelectedModule");
                RaisePropertyChanged("IsCurrentValueVisible");
                RaisePropertyChanged("IsOkBtnEnabled");
                RaisePropertyChanged();
            }
        }

        public IModuleModel SelectedModule
        {
            get
            {
                if (SelectedConfig == null)
                    return null;
                // Servo modules are looked up among the axes and every other type among the IoModules,
                // by the same config index.
                if (SelectedConfig.ModuleType == ModuleType.Axis)
                    return _slaves.GetAxis(SelectedConfig.Index.ConfigValue).Axis;
                return _slaves.GetIO(SelectedConfig.Index.ConfigValue).IO;
            }
        }


        string _offsetInput;
        public string OffsetInput
        {
            get { return _offsetInput; }
            set
            {
                if (string.Equals(_offsetInput, value, StringComparison.Ordinal))
                    return;
                _offsetInput = value;
                // Raising OffsetInputVal also makes the PropertyChanged handler re-read the input
                // at the new offset.
                RaisePropertyChanged("OffsetInputVal");
                RaisePropertyChanged("IsOkBtnEnabled");
                RaisePropertyChanged();
                Validator.ValidateCaller("OffsetInput");
            }
        }

        public int? OffsetInputVal
        {
            // ToInt parses the text again on every read. A null result clears the live value and
            // disables OK.
            get { return OffsetInput.ToInt(); }
        }

        string _inputValue;
        public string InputValue
        {
            get { return _inputValue; }
            set
            {
                if (string.Equals(_inputValue, value, StringComparison.Ordinal))
                    return;
                _inputValue = value;
                RaisePropertyChanged();
            }
        }

        public bool IsOkBtnEnabled
        {
            get
            {
                if (SelectedConfig == null || OffsetInputVal.HasValue == false)
                    return false;
                // The offset must be below the module's InputLength. With InputLength 8, offset 7
                // enables OK and offset 8 does not.
                return OffsetInputVal.Value < SelectedConfig.InputLength.ConfigValue;
            }
        }
    }
}
