/*
 * View model for one I/O device's download and upload commands. IsDiff is linked to the device's
 * diff state through SyncFromSource. Download shows a dialogue with the device's custom name and
 * then calls DownloadSettings with errors as popups. Upload asks a yes/no question and then calls
 * UpdateSettingValuesByIO targeting config input and actual values.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Windows;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class IoDownloadUploadVM : PropertyChangedBase, IIoDownloadUploadVM
    {
        private readonly IIoDownloader _downloader;
        private readonly IIoConfig _ioConfig;
        private readonly IDiffState _ioModState;
        private readonly ISingleDeviceDownloadDialogueService _downloadDialogueService;
        private readonly IKMessageBoxService _messageBoxService;

        public IoDownloadUploadVM(IIoDownloader downloader,IIoConfig ioConfig,IDiffState ioModState, ISingleDeviceDownloadDialogueService downloadDialogueService,IKMessageBoxService messageBoxService)
        {
            this._downloader = downloader;
            this._ioConfig = ioConfig;
            this._ioModState = ioModState;
            this._downloadDialogueService = downloadDialogueService;
            this._messageBoxService = messageBoxService;
            // Runs after the fields are assigned, because the link reads _ioModState. The IsDiff
            // setter is private, so this link is the only writer shown.
            this.SyncFromSource(nameof(IsDiff), this._ioModState, nameof(IDiffState.IsDiff));
        }

        /// <summary>
        /// 是否有配置
        /// </summary>
        public bool IsDiff
        {
            get { return _isDiff; }
            // An equal value raises no change notification.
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


        #region Command
        private RelayCommand _downloadCommand;

        /// <summary>
        /// 下载设置命令
        /// </summary>
        public RelayCommand DownloadCommand
        {
            get
            {
                // Built on first read and cached, so every binding gets the same command instance.
                return _downloadCommand ??
                    (_downloadCommand = new RelayCommand(async () =>
                    {
                        // Download starts only when the dialogue returns true. RelayCommand runs
                        // the async lambda without waiting for it, so the command returns before
                        // the download ends.
                        if(this._downloadDialogueService.ShowDialogue(this._ioConfig.CustomName.ConfigValue, false))
                            await this._downloader.DownloadSettings(DialogueOption.PopupErrors);
                    }));
            }
        }

        private RelayCommand _uploadCommand;
        private bool _isDiff;

        /// <summary>
        /// 上传设置命令
        /// </summary>
        public RelayCommand UploadCommand
        {
            get
            {
                return _uploadCommand ??
                    (_uploadCommand = new RelayCommand(() =>
                    {
                        // Only a Yes answer reads the values back; any other result leaves the
                        // config as it was.
                        if(this._messageBoxService.ShowDialogue(KsLanguage.LAN.READ_PARAM_FROM_KS_TO_IO_QUESTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            this._ioConfig.UpdateSettingValuesByIO(UpdateTarget.ConfigInputAndActual);
                    }));
            }
        }
        #endregion
    }
}
