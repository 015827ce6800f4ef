/*
 * Maps a two-level navigation selection onto bool properties that views can bind to like radio
 * buttons: a main function and, under the device-functions page, a device function. Each bool
 * getter is derived from two private enum properties, and each bool setter writes those enums
 * back. The enum setters then raise PropertyChanged for every flag that depends on them. ISlaves
 * events move the device function when the kind of selected slave no longer fits it. The
 * subsystem's Started event sends the view to general configuration when the subsystem stops. The
 * constructor subscribes before it sets the initial selection, so startup goes through the same
 * setters.
 */
using System.Linq;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.Class;
using System.ComponentModel;

namespace KsTuning.ViewModel
{
    public sealed class FunctionsVM : ViewModelBase
    {
        private ISubsystemInfo _subsystemInfo;
        private ISlaves _slaves;
        public FunctionsVM(ISubsystemInfo subsystemInfo, ISlaves slaves)
        {
            _slaves = slaves;
            _subsystemInfo = subsystemInfo;

            _subsystemInfo.PropertyChanged += Subsystem_PropertyChanged;

            // Keeps the device function consistent with the slave kind selected elsewhere. The
            // axis- and IO-gated flags read ISlaves directly, so they have to be re-announced
            // here: no setter in this class runs when only the slave selection changes.
            _slaves.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(ISlaves.IsAxisSelected):
                        RaisePropertyChanged(nameof(IsAxisConfigSelected));
                        RaisePropertyChanged(nameof(IsAxisInputFunctionSelected));

                        // An offline axis cannot stay on the input/output page, so the view falls
                        // back to Config. The return only leaves this handler, and the axis flags
                        // were already raised above it.
                        if (_slaves.IsOfflineAxisSelected && SelectedDeviceFunction == DeviceFunction.InputOutput)
                        {
                            SelectedDeviceFunction = DeviceFunction.Config;
                            return;
                        }
                        break;
                    case nameof(ISlaves.IsIoSelected):
                        RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));

                        // Selecting an IO slave moves Config, Testing or Tuning to InputOutput,
                        // while SDO and None are left as they are. Example: with Tuning active and
                        // IsIoSelected turning true, SelectedDeviceFunction becomes InputOutput
                        // and IsIoInputOutputFunctionSelected then reads true.
                        if (_slaves.IsIoSelected &&
                            new[] { DeviceFunction.Config, DeviceFunction.Testing, DeviceFunction.Tuning }.Contains(SelectedDeviceFunction))
                        {
                            SelectedDeviceFunction = DeviceFunction.InputOutput;
                        }
                        break;
                }
            };

            // Config is set first, so when the main function is chosen on the next line, the
            // device flags it raises already read the right sub-page.
            SelectedDeviceFunction = DeviceFunction.Config;
            // _selectedMainFunction starts at None, the first MainFuntion member. Either choice
            // here differs from it, so the full set of notifications fires.
            SelectedMainFunction = _subsystemInfo.Started ? MainFuntion.DeviceFunctions : MainFuntion.StartPage;
        }

        private void Subsystem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ISubsystemInfo.Started):
                    // Only a stop is acted on: the view leaves the device pages for general
                    // configuration and the device sub-page resets to Config. A start changes
                    // nothing here.
                    if (!_subsystemInfo.Started)
                    {
                        SelectedMainFunction = MainFuntion.GeneralConfig;
                        SelectedDeviceFunction = DeviceFunction.Config;
                    }
                    break;
            }
        }

        private MainFuntion _selectedMainFunction;
        /// <summary>
        /// Private, so views change it only through the bool properties. Every dependent flag is
        /// raised on change, device-level ones included, because each device flag is also gated by
        /// IsDeviceFunctionsSelected.
        /// </summary>
        private MainFuntion SelectedMainFunction
        {
            get { return _selectedMainFunction; }
            set
            {
                // The equality check keeps the several bool setters that write this value from
                // raising notifications when nothing changed.
                if (_selectedMainFunction == value) return;

                _selectedMainFunction = value;

                RaisePropertyChanged(nameof(IsDeviceFunctionsSelected));
                RaisePropertyChanged(nameof(IsDeviceConfigSelected));
                RaisePropertyChanged(nameof(IsAxisConfigSelected));
                RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
                RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
                RaisePropertyChanged(nameof(IsAxisInputFunctionSelected));
                RaisePropertyChanged(nameof(IsSdoFunctionSelected));
                RaisePropertyChanged(nameof(IsAxisTestingSelected));
                RaisePropertyChanged(nameof(IsAxisTuningSelected));
                RaisePropertyChanged(nameof(IsGeneralConfigSelected));
                RaisePropertyChanged(nameof(IsExportSettingsSelected));
                RaisePropertyChanged(nameof(IsStartPageSelected));
                RaisePropertyChanged(nameof(SelectedMainFunction));
            }
        }

        private DeviceFunction _selectedDeviceFunction;
        /// <summary>
        /// Also private. It raises only the device-level flags, because the main-level flags do not
        /// read it.
        /// </summary>
        private DeviceFunction SelectedDeviceFunction
        {
            get { return _selectedDeviceFunction; }
            set
            {
                if (_selectedDeviceFunction == value) return;

                _selectedDeviceFunction = value;

                RaisePropertyChanged(nameof(IsDeviceConfigSelected));
                RaisePropertyChanged(nameof(IsAxisConfigSelected));
                RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
                RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
                RaisePropertyChanged(nameof(IsAxisInputFunctionSelected));
                RaisePropertyChanged(nameof(IsSdoFunctionSelected));
                RaisePropertyChanged(nameof(IsAxisTestingSelected));
                RaisePropertyChanged(nameof(IsAxisTuningSelected));
                RaisePropertyChanged(nameof(SelectedDeviceFunction));
            }
        }

        /// <summary>
        /// True selects the device-functions page. False clears the main selection to None rather
        /// than picking another page.
        /// </summary>
        public bool IsDeviceFunctionsSelected
        {
            get
            {

                return SelectedMainFunction == MainFuntion.DeviceFunctions;
            }
            set
            {
                if (IsDeviceFunctionsSelected == value) return;
                SelectedMainFunction = value ? MainFuntion.DeviceFunctions : MainFuntion.None;

                RaisePropertyChanged(nameof(IsDeviceConfigSelected));
                RaisePropertyChanged(nameof(IsAxisConfigSelected));
                RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
                RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
                RaisePropertyChanged(nameof(IsAxisInputFunctionSelected));
                RaisePropertyChanged(nameof(IsSdoFunctionSelected));
                RaisePropertyChanged(nameof(IsAxisTestingSelected));
                RaisePropertyChanged(nameof(IsAxisTuningSelected));
                RaisePropertyChanged(nameof(IsDeviceFunctionsSelected));
            }
        }
        /// <summary>
        /// Each main-page flag follows the same pattern: true selects that page and false sets
        /// None. When the page changes, SelectedMainFunction raises this flag as well.
        /// </summary>
        public bool IsGeneralConfigSelected
        {
            get
            {
                return SelectedMainFunction == MainFuntion.GeneralConfig;
            }
            set
            {
                if (IsGeneralConfigSelected == value) return;
                SelectedMainFunction = value ? MainFuntion.GeneralConfig : MainFuntion.None;
                RaisePropertyChanged(nameof(IsGeneralConfigSelected));
            }
        }
        public bool IsExportSettingsSelected
        {
            get { return SelectedMainFunction == MainFuntion.ExportSettings; }
            set
            {
                if (IsExportSettingsSelected == value) return;
                SelectedMainFunction = value ? MainFuntion.ExportSettings : MainFuntion.None;
                RaisePropertyChanged(nameof(IsExportSettingsSelected));
            }
        }
        public bool IsStartPageSelected
        {
            get { return SelectedMainFunction == MainFuntion.StartPage; }
            set
            {
                if (IsStartPageSelected == value) return;
                SelectedMainFunction = value ? MainFuntion.StartPage : MainFuntion.None;
                RaisePropertyChanged(nameof(IsStartPageSelected));
            }
        }
        public bool IsDeviceConfigSelected
        {
            get { return IsDeviceFunctionsSelected && SelectedDeviceFunction == DeviceFunction.Config; }
            set
            {
                if (IsDeviceConfigSelected == value) return;
                // Device-level setters write the device function first and then force the main
                // function to DeviceFunctions, even when value is false. Example: with
                // GeneralConfig active, setting this to true makes the device Config, then the
                // main page DeviceFunctions, and the enum setters raise every dependent flag.
                SelectedDeviceFunction = value ? DeviceFunction.Config : DeviceFunction.None;
                SelectedMainFunction = MainFuntion.DeviceFunctions;
                RaisePropertyChanged(nameof(IsAxisConfigSelected));
                RaisePropertyChanged(nameof(IsDeviceConfigSelected));
            }
        }
        /// <summary>
        /// Read-only. It is true only on the Config page while an axis slave is selected, and it is
        /// refreshed from the ISlaves handler and from the enum setters.
        /// </summary>
        public bool IsAxisConfigSelected
        {
            get { return IsDeviceConfigSelected && _slaves.IsAxisSelected; }
        }
        /// <summary>
        /// This flag and IsAxisInputFunctionSelected share the single InputOutput device state and
        /// differ only in which slave kind must be selected, so each setter delegates to
        /// IsInputOutputFunctionSelected.
        /// </summary>
        public bool IsIoInputOutputFunctionSelected
        {
            get { return _slaves.IsIoSelected && IsInputOutputFunctionSelected; }
            set
            {
                // The check compares the gated value. With no IO slave selected the getter is
                // false, so setting true still writes IsInputOutputFunctionSelected and selects
                // InputOutput.
                if (IsIoInputOutputFunctionSelected == value) return;

                IsInputOutputFunctionSelected = value;
                RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
            }
        }
        public bool IsAxisInputFunctionSelected
        {
            get { return _slaves.IsAxisSelected && IsInputOutputFunctionSelected; }
            set
            {
                if (IsAxisInputFunctionSelected == value) return;

                IsInputOutputFunctionSelected = value;
                RaisePropertyChanged(nameof(IsAxisInputFunctionSelected));
            }
        }
        public bool IsInputOutputFunctionSelected
        {
            get { return IsDeviceFunctionsSelected && SelectedDeviceFunction == DeviceFunction.InputOutput; }
            set
            {
                if (IsInputOutputFunctionSelected == value) return;
                // Setting false leaves no device page selected (None), while the main page stays
                // on device functions.
                SelectedDeviceFunction = value ? DeviceFunction.InputOutput : DeviceFunction.None;
                SelectedMainFunction = MainFuntion.DeviceFunctions;
                RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
                RaisePropertyChanged(nameof(IsAxisInputFunctionSelected));
                RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
            }
        }
        /// <summary>
        /// SDO, Testing and Tuning use the same order as IsDeviceConfigSelected: write the device
        /// function, then the main function.
        /// </summary>
        public bool IsSdoFunctionSelected
        {
            get { return IsDeviceFunctionsSelected && SelectedDeviceFunction == DeviceFunction.SDO; }
            set
            {
                if (IsSdoFunctionSelected == value) return;
                SelectedDeviceFunction = value ? DeviceFunction.SDO : DeviceFunction.None;
                SelectedMainFunction = MainFuntion.DeviceFunctions;
                RaisePropertyChanged(nameof(IsSdoFunctionSelected));
            }
        }
        public bool IsAxisTestingSelected
        {
            get { return IsDeviceFunctionsSelected && SelectedDeviceFunction == DeviceFunction.Testing; }
            set
            {
                if (IsAxisTestingSelected == value) return;
                SelectedDeviceFunction = value ? DeviceFunction.Testing : DeviceFunction.None;
                SelectedMainFunction = MainFuntion.DeviceFunctions;
                RaisePropertyChanged(nameof(IsAxisTestingSelected));
            }
        }
        public bool IsAxisTuningSelected
        {
            get { return IsDeviceFunctionsSelected && SelectedDeviceFunction == DeviceFunction.Tuning; }
            set
            {
                if (IsAxisTuningSelected == value) return;
                SelectedDeviceFunction = value ? DeviceFunction.Tuning : DeviceFunction.None;
                SelectedMainFunction = MainFuntion.DeviceFunctions;
                RaisePropertyChanged(nameof(IsAxisTuningSelected));
            }
        }
    }
}
