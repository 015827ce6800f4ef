using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System.Windows;


namespace KsTuning
{
    using KsLanguage;

    /// <summary>
    /// The galvodor download upload vm.
    /// </summary>
    public class GalvoDorUploadVM : PropertyChangedBase, IIOsUploadVM
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IModificationState _galvodorModState;
        private ISlaves _slaves;
        private bool _isDiff;
        private RelayCommand _uploadCommand;

        public GalvoDorUploadVM(
            IModificationState galvodorModState,
            ISlaves slaves)
        {
            _galvodorModState = galvodorModState;
            _slaves = slaves;
            // Keeps IsDiff in step with the IO modification state; nothing else sets it.
            this.BindProperty(_galvodorModState, "IsDiff", "IsDiff", default(BindingMethod));
        }

        /// <summary>Determines whether there is any difference between the setting values on the galvodor in the Slaves and the ones in the GalvoDor config settings.</summary>
        public bool IsDiff
        {
            get
            {
                return _isDiff;
            }

            private set
            {
                // Notifies only on an actual change of the difference flag.
                if (_isDiff == value) return;
                _isDiff = value;
                this.RaisePropertyChanged("IsDiff");
            }
        }

        public RelayCommand UploadCommand
        {
            get
            {
                // Built lazily on first get and reused afterwards.
                return _uploadCommand
                       ?? (_uploadCommand = new RelayCommand(
                           () =>
                           {
                               var dialogue = new SelectMultipleGalvoDorUploadDialogue(_slaves.GalvoDor);

                               // The dialog is owned by the main window so it stays above it while
                               // modal.
                               Locator.MainWindow.OwnWindow(dialogue);

                               var dialogueResult = dialogue.ShowDialog();
                               // Only an explicit true from ShowDialog continues; false or null
                               // leaves all IO configs as they are.
                               if (dialogueResult != true) return;
                               // If this point is reached, the user wants to upload the selected configs.
                               // To do that we get the configs of all selected GalvoDor and update them from the slaves.
                               var slaveConfigs = dialogue.Candidates
                                   .Where(d => d.IsSelected)
                                   .Select(d => d.IO.IoConfig);
                               // The selection filter runs here, after the dialog has closed, and
                               // each selected IO config is read back from its module in turn.
                               foreach (var slaveConfig in slaveConfigs)
                               {
                                   slaveConfig.UpdateSettingValuesByIO();
                               }
                           }));
            }
        }
    }
}
