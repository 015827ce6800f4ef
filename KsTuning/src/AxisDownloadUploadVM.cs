/*
 * Exposes download and upload commands for one axis, plus an IsDiff flag that follows the axis
 * modification state for binding. DownloadCommand first shows a single-axis dialogue labelled with
 * the axis custom name. Only when that dialogue returns true does it push the settings through the
 * downloader, with errors shown as pop-ups. UploadCommand asks a yes/no question and, on Yes,
 * refreshes the configuration's setting values from the axis.
 */
using System.Reflection;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using KsLanguage;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace KsTuning
{
    public class AxisDownloadUploadVM : PropertyChangedBase, IAxisDownloadUploadVM
    {
        #region ----Member Variables----
        private IAxisConfig _axisConfig;
        private IModificationState _axisModState;
        private IAxisDownloader _downloader;
        #endregion

        #region ----Constructors & Methods----
        public AxisDownloadUploadVM(IAxisDownloader downloader, IAxisConfig axisConfig, IModificationState axisModState)
        {
            _downloader = downloader;
            _axisConfig = axisConfig;
            _axisModState = axisModState;

            // Links IsDiff on the modification state to IsDiff here, which is why the property's
            // setter can stay private.
            this.BindProperty(_axisModState, o => o.IsDiff, d => d.IsDiff);
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region ----Public Properties----
        public bool IsDiff
        {
            get { return _isdiff; }
            private set
            {
                // Equal values return early so PropertyChanged fires only on a real change.
                if (_isdiff == value) return;
                _isdiff = value;
                RaisePropertyChanged("IsDiff");
            }
    }
        #endregion

        #region ----Commands----

        private RelayCommand _downloadCommand;
        public RelayCommand DownloadCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return _downloadCommand ?? (_downloadCommand = new RelayCommand(
                    async () =>
                    {
                        var dialogue = new SingleAxisDownloadDialogue();
                        dialogue.AxisName = _axisConfig.CustomName.ConfigValue;
                        Locator.MainWindow.OwnWindow(dialogue);
                        // ShowDialog returns a nullable bool; closing or cancelling the dialogue
                        // gives false or null, and nothing is downloaded.
                        if (dialogue.ShowDialog() == true)
                        {
                            await _downloader.DownlaodSettings(DownloadOption.PopupErrors);
                        }
                    }
                    ));
            }
        }

        private RelayCommand _uploadCommand;
        public RelayCommand UploadCommand
        {
            get
            {
                return _uploadCommand ?? (_uploadCommand = new RelayCommand(
                    () =>
                    {
                        // Any answer other than Yes leaves the configuration untouched.
                        if (KMessageBox.Show(Locator.MainWindow, LAN.READ_PARAM_FROM_KS_TO_AXIS_QUESTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                             _axisConfig.UpdateSettingValuesByAxis(false);
                        }

                    }
                    ));
            }
        }
    
        private bool _isdiff;
        #endregion
    }
}
