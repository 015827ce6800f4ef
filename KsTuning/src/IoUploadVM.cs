/*
 * Exposes a diff flag and an upload command for a single IO config. The constructor binds IsDiff
 * to the modification state. The command asks the user to confirm before calling
 * UpdateSettingValuesByIO on that config.
 */
using System.Reflection;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System.Windows;


namespace KsTuning
{
    using KsLanguage;

    /// <summary>
    /// The IO download upload vm.
    /// </summary>
    public class IoUploadVM : PropertyChangedBase, IIoUploadVM
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IoConfig _ioConfig;
        private IModificationState _ioModState;
        private bool _isDiff;
        private RelayCommand _uploadCommand;

        public IoUploadVM(
            IoConfig ioConfig,
            IModificationState ioModState)
        {
            _ioConfig = ioConfig;
            _ioModState = ioModState;
            // The binding is made once here, so IsDiff follows _ioModState for the life of this
            // object. Because the setter is private, nothing else in this class changes the value.
            this.BindProperty(_ioModState, "IsDiff", "IsDiff", default(BindingMethod));
        }

        /// <summary>Determines whether there is any difference between the setting values on the IO in the Slaves and the ones in the IO config settings.</summary>
        public bool IsDiff
        {
            get
            {
                return _isDiff;
            }

            private set
            {
                // Skips the notification when the value has not changed, so a repeated value from
                // the binding does not raise PropertyChanged.
                if (_isDiff == value) return;
                _isDiff = value;
                this.RaisePropertyChanged("IsDiff");
            }
        }

        public RelayCommand UploadCommand
        {
            get
            {
                // The command is built on the first read and then cached, so every later read
                // returns the same instance.
                return _uploadCommand
                       ?? (_uploadCommand = new RelayCommand(
                           () =>
                           {
                               var messageBoxResult = KMessageBox.Show(
                                   Locator.MainWindow,
                                   LAN.READ_PARAM_FROM_KS_TO_IO_QUESTION,
                                   MessageBoxButton.YesNo);

                               // Any result other than Yes leaves the config unchanged.
                               if (messageBoxResult == MessageBoxResult.Yes)
                               {
                                   _ioConfig.UpdateSettingValuesByIO();
                               }
                           }));
            }
        }
    }
}
