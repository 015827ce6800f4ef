using System.Windows;

namespace KsTuning.ViewModel
{
    /// <summary>
    /// MainContentVM.
    /// </summary>
    public class MainContentVM : ValidatableViewModelBase
    {
        /// <summary>
        /// View model for the main content area; it decides when to show the hint asking the user
        /// to pick a device.
        /// </summary>
        private FunctionsVM _functionsVM;
        private ISlaves _slaves;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainContentVM"/> class.
        /// </summary>
        /// <param name="slaves">Modules(Axes and Galvodor).</param>
        /// <param name="functionsVM">FunctionsVM.</param>
        public MainContentVM(ISlaves slaves, FunctionsVM functionsVM)
        {
            Slaves = slaves;
            FunctionsVM = functionsVM;

            // These handlers are attached to the constructor arguments, so objects assigned later
            // to Slaves or FunctionsVM are not observed.
            slaves.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ISlaves.IsSlaveSelected)) RaisePropertyChanged(nameof(ShowSelectDeviceMessage)); };
            FunctionsVM.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(FunctionsVM.IsDeviceFunctionsSelected)) RaisePropertyChanged(nameof(ShowSelectDeviceMessage)); };
        }

        /// <summary>
        /// Gets or sets the FunctionsVM.
        /// </summary>
        public FunctionsVM FunctionsVM
        {
            get
            {
                return _functionsVM;
            }

            set
            {
                if (Equals(_functionsVM, value))
                {
                    return;
                }

                _functionsVM = value;
                // The hint depends on FunctionsVM, so it is refreshed whenever FunctionsVM is
                // replaced.
                RaisePropertyChanged(nameof(ShowSelectDeviceMessage));
                RaisePropertyChanged(nameof(FunctionsVM));
            }
        }

        /// <summary>
        /// Gets or sets the modules(Axes and Galvodor).
        /// </summary>
        public ISlaves Slaves
        {
            get
            {
                return _slaves;
            }

            set
            {
                if (Equals(_slaves, value))
                {
                    return;
                }

                _slaves = value;
                RaisePropertyChanged(nameof(ShowSelectDeviceMessage));
                RaisePropertyChanged(nameof(Slaves));
            }
        }

        /// <summary>
        /// Gets a value indicating whether showing select devices message.
        /// </summary>
        public bool ShowSelectDeviceMessage
        {
            // The hint shows only when device functions are selected but no device is; both
            // properties must be non-null.
            get { return FunctionsVM.IsDeviceFunctionsSelected && !Slaves.IsSlaveSelected; }
        }
    }
}
