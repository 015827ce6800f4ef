/*
 * Exposes a diff flag and two commands that let the user pick axes in a dialogue. One command
 * downloads settings to each chosen axis. The other loads each chosen axis's values into its
 * configuration. IsDiff mirrors the injected diff state, and each command is created on first
 * access and reused afterwards.
 */
using System.Linq;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxesDownloadUploadVM : PropertyChangedBase, IAxesDownloadUploadVM
    {
        private readonly IDiffState _axesModState;
        private readonly IModules _modules;
        private readonly ISelectMultipleAxesDownloadDialogueService _downloadDialogueService;
        private readonly ISelectMultipleAxesUploadDialogueService _uploadDialogueService;

        private bool _isDiff;
        public bool IsDiff
        {
            get
            {
                return _isDiff;
            }
            // Raises change notification only when the value changes; the constructor links it to
            // the diff state's IsDiff through SyncFromSource.
            private set
            {
                if (_isDiff == value)
                {
                    return;
                }
                _isDiff = value;
                RaisePropertyChanged(nameof(IsDiff));
            }
        }

        public AxesDownloadUploadVM(IDiffState axesModState, IModules modules, 
            ISelectMultipleAxesDownloadDialogueService downloadDialogueService, ISelectMultipleAxesUploadDialogueService uploadDialogueService)
        {
            _axesModState = axesModState;
            _modules = modules;
            _downloadDialogueService = downloadDialogueService;
            _uploadDialogueService = uploadDialogueService;
            this.SyncFromSource(nameof(IsDiff), _axesModState, nameof(IDiffState.IsDiff));
        }

        private RelayCommand _downloadCommand;
        public RelayCommand DownloadCommand => _downloadCommand ?? (_downloadCommand = new RelayCommand(async () => 
        {
            // A false result means the dialogue was not confirmed, and nothing is downloaded.
            var (result, candidatesResult) = _downloadDialogueService.ShowDialogue(_modules.Axes);

            if (result)
            {
                var toBeDownloaded = candidatesResult.Where(
                    a => a.IsSelected).Select(a => a.Axis.AxisDownloader);
                // Downloads run one axis at a time, each awaited before the next starts; because
                // the lambda is async, command execution returns to the caller at the first await.
                foreach (var axis in toBeDownloaded)
                {
                    await axis.DownloadSettings(DialogueOption.PopupErrors);
                }
            }
        }));

        private RelayCommand _uploadCommand;
        public RelayCommand UploadCommand => _uploadCommand ?? (_uploadCommand = new RelayCommand(() => 
        {
            var (result, candidatesResult) = _uploadDialogueService.ShowDialogue(_modules.Axes);

            if (result)
            {
                var toBeUploaded = candidatesResult.Where(
                    a => a.IsSelected).Select(a => a.Axis.AxisConfig);
                // Unlike the download loop, this one is synchronous; each selected axis config is
                // refreshed from its axis with UpdateTarget.ConfigInputAndActual.
                foreach (var axis in toBeUploaded)
                {
                    axis.UpdateSettingValuesByAxis(UpdateTarget.ConfigInputAndActual);
                }
            }
        }));
    }
}
