/*
 * View model for one axis's download and upload buttons. Download pushes the edited configuration
 * to the device after a confirmation dialogue. Upload, after a yes/no message box, reads the
 * device's current values back into both the config input and the actual values. IsDiff mirrors
 * the diff state passed to the constructor, so the view can bind to this object alone.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;
using System.Windows;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisDownloadUploadVM : PropertyChangedBase, IAxisDownloadUploadVM
    {
        readonly IAxisConfig _axisConfig;
        readonly IDiffState _axisModState;
        readonly IAxisDownloader _downloader;
        readonly ISingleDeviceDownloadDialogueService _downloadDialogueService;
        readonly IKMessageBoxService _messageBoxService;

        public AxisDownloadUploadVM(
            IAxisDownloader downloader,
            IAxisConfig axisConfig,
            IDiffState axisModState,
            ISingleDeviceDownloadDialogueService axisDownloadDialogueService,
            IKMessageBoxService messageBoxService)
        {
            _downloader = downloader;
            _axisConfig = axisConfig;
            _axisModState = axisModState;
            _downloadDialogueService = axisDownloadDialogueService;
            _messageBoxService = messageBoxService;

            // Links IsDiff to the IsDiff property of the diff state by name, so the private setter
            // receives the source's changes and raises notifications only when the value flips.
            this.SyncFromSource(nameof(IsDiff), _axisModState, nameof(IDiffState.IsDiff));
        }

        bool _isDiff;
        public bool IsDiff
        {
            get => _isDiff;
            private set
            {
                if (_isDiff == value)
                    return;

                _isDiff = value;
                RaisePropertyChanged(nameof(IsDiff));
            }
        }

        #region ダウンロード&アップロードボタン
        RelayCommand _downloadCommand;
        /// <summary>
        /// The command is created on first access and cached. The dialogue shows the axis custom
        /// name, and the download runs only if the dialogue returns true. The downloader shows its
        /// own error popup, so the boolean it returns is not used here.
        /// </summary>
        public RelayCommand DownloadCommand =>
                   _downloadCommand ?? (_downloadCommand = new RelayCommand(async () =>
                   {
                       if (_downloadDialogueService.ShowDialogue(_axisConfig.CustomName.ConfigValue, true))
                       {
                           await _downloader.DownloadSettings(DialogueOption.PopupErrors);
                       }
                   }));

        RelayCommand _uploadCommand;
        public RelayCommand UploadCommand =>
            _uploadCommand ?? (_uploadCommand = new RelayCommand(() => {
                // Only a Yes answer triggers the read. ConfigInputAndActual updates both the
                // editable value and the recorded device value of each setting.
                if (_messageBoxService.ShowDialogue(LAN.READ_PARAM_FROM_KS_TO_AXIS_QUESTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    _axisConfig.UpdateSettingValuesByAxis(UpdateTarget.ConfigInputAndActual);
                }
            }));
        #endregion
    }

}
