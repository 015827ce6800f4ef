/*
 * View model for the subsystem connection settings. It offers a download command, an upload
 * command and an IsDiff flag for the view. The constructor binds IsDiff to the modification state,
 * so the view can tell whether the edited settings differ. Download passes the config to the
 * downloader and turns any exception into a log entry plus a message box. Upload first asks for
 * confirmation and then has the config update its values from the subsystem.
 */
using System;
using System.Reflection;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using log4net;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SubsystemDownloadUploadVM : PropertyChangedBase, ISubsystemDownloadUploadVM
    {
        /// <summary>
        /// The logger is named after the declaring type, which is found through reflection when the
        /// class is first used.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IDiffState _modificationState;
        private readonly ISubsystemDownloader _downloader;
        private readonly ISubsystemConfig _subsystemConfig;
        private readonly IKMessageBoxService _messageBoxService;
        private bool _isDiff;
        private RelayCommand _downloadCommand;
        private RelayCommand _uploadCommand;

        public SubsystemDownloadUploadVM(ISubsystemConfig subsystemConfig, IDiffState subsystemModificationState, ISubsystemDownloader subsystemDownloader, IKMessageBoxService messageBoxService)
        {
            _subsystemConfig = subsystemConfig;
            _modificationState = subsystemModificationState;
            _downloader = subsystemDownloader;
            _messageBoxService = messageBoxService;
            // This binds the IsDiff property of this view model to the IsDiff property of the
            // modification state, through the SyncFromSource helper.
            this.SyncFromSource(nameof(IsDiff), _modificationState, nameof(IsDiff));
        }

        public bool IsDiff
        {
            get { return _isDiff; }
            // The setter is private because only the sync with the modification state should
            // change the value. The equality check prevents duplicate change notifications.
            private set
            {
                if (_isDiff == value)
                    return;

                _isDiff = value;
                RaisePropertyChanged(nameof(IsDiff));
            }
        }

        public RelayCommand DownloadCommand
        {
            get
            {
                // The command is created the first time it is read and then cached, so every
                // binding gets the same instance.
                return _downloadCommand ?? (_downloadCommand = new RelayCommand(() =>
                {
                    try
                    {
                        _downloader.DownloadConnectionSettings();
                    }
                    catch (KsException e)
                    {
                        // For a KsException, the full exception is logged and the message box
                        // shows the failure text followed by the translated error. Nothing is
                        // rethrown, so the command itself never fails.
                        _logger.Error(e.ToString());
                        _messageBoxService.ShowDialogue(KsLanguage.LAN.ACTION_FAILED + " " + TranslationHelper.ToTranslationWithOriginalValue(e.Error));
                    }
                    catch (Exception e)
                    {
                        // Any other exception is logged too, but the user sees only the generic
                        // failure text.
                        _logger.Error(e.ToString());
                        _messageBoxService.ShowDialogue(KsLanguage.LAN.ACTION_FAILED);
                    }
                }));
            }
        }

        public RelayCommand UploadCommand {
            get
            {
                // Like DownloadCommand, this command is created once on first access and then
                // reused.
                return _uploadCommand ?? (_uploadCommand = new RelayCommand(
                        () =>
                        {
                            var messageResult = _messageBoxService.ShowDialogue(KsLanguage.LAN.READ_PARAM_FROM_SUBSYSTEM_QUESTION, System.Windows.MessageBoxButton.YesNo);
                            // Only a Yes answer triggers the update. Any other result leaves the
                            // configuration unchanged.
                            if (messageResult == System.Windows.MessageBoxResult.Yes)
                            {
                                _subsystemConfig.UpdateValuesBySubsystem(false);
                            }
                        }
                    )
                );
            }
        }
    }
}
