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
    /// The axes download upload vm.
    /// </summary>
    public class AxesDownloadUploadVM : PropertyChangedBase, IAxesDownloadUploadVM
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IModificationState _axesModState;
        private ISlaves _slaves;
        private bool _isDiff;
        private RelayCommand _downloadCommand;
        private RelayCommand _uploadCommand;

        public AxesDownloadUploadVM(
            IModificationState axesModState,
            ISlaves slaves)
        {
            _axesModState = axesModState;
            _slaves = slaves;
            // IsDiff mirrors the modification state's IsDiff through this binding; its setter is
            // private so only the binding changes it.
            this.BindProperty(_axesModState, "IsDiff", "IsDiff", default(BindingMethod));
        }

        /// <summary>Determines whether there is any difference between the setting values on the axes in the Slaves and the ones in the axes config settings.</summary>
        public bool IsDiff
        {
            get
            {
                return _isDiff;
            }

            private set
            {
                // Raising only on real changes keeps the bound buttons from refreshing on every
                // state notification.
                if (_isDiff == value) return;
                _isDiff = value;
                this.RaisePropertyChanged("IsDiff");
            }
        }

        public RelayCommand DownloadCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding shares one
                // instance.
                return _downloadCommand
                       ?? (_downloadCommand = new RelayCommand(
                           () =>
                           {
                               var dialogue = new SelectMultipleAxesDownloadDialogue(_slaves.Axes);

                               // Owning the dialog by the main window keeps it modal over and
                               // centred on that window.
                               Locator.MainWindow.OwnWindow(dialogue);

                               var dialogueResult = dialogue.ShowDialog();
                               // ShowDialog returns a nullable bool; cancel or closing the window
                               // gives false or null, and both abort without touching any axis.
                               if (dialogueResult != true) return;
                               // If this point is reached, the user wants to download the selected configs.
                               // To do that we get the downloaders of all selected axes and download the settings to the slaves.
                               var downloaders = dialogue.Candidates
                                   .Where(d => d.IsSelected)
                                   .Select(d => d.Axis.AxisDownloader);
                               // The query is lazy, so selection is read here, after the dialog
                               // closed; axes are downloaded one after another and errors pop up
                               // per axis.
                               foreach (var downloader in downloaders)
                               {
                                   downloader.DownlaodSettings(DownloadOption.PopupErrors);
                               }

                           }));
            }
        }

        public RelayCommand UploadCommand
        {
            get
            {
                return _uploadCommand
                       ?? (_uploadCommand = new RelayCommand(
                           () =>
                           {
                               var dialogue = new SelectMultipleAxesUploadDialogue(_slaves.Axes);

                               Locator.MainWindow.OwnWindow(dialogue);

                               var dialogueResult = dialogue.ShowDialog();
                               if (dialogueResult != true) return;
                               // If this point is reached, the user wants to upload the selected configs.
                               // To do that we get the configs of all selected axes and update them from the slaves.
                               var slaveConfigs = dialogue.Candidates
                                   .Where(d => d.IsSelected)
                                   .Select(d => d.Axis.AxisConfig);
                               foreach (var slaveConfig in slaveConfigs)
                               {
                                   // Each selected axis config is refreshed from its slave in
                                   // turn; an empty selection does nothing.
                                   slaveConfig.UpdateSettingValuesByAxis(false);
                               }
                           }));
            }
        }
    }
}
