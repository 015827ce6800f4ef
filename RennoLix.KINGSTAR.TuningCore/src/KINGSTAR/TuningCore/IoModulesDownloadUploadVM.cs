/*
 * Handles download and upload for several I/O modules at once. Each command opens a selection
 * dialogue over all I/O modules. When the dialogue is confirmed, the selected entries are mapped
 * to their downloader or config, and each one is run in turn. IsDiff is linked to the shared
 * modules diff state through SyncFromSource.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 多个IO的下载上传
    /// </summary>
    public class IoModulesDownloadUploadVM : PropertyChangedBase, IIOsDownloadUploadVM
    {

        private readonly ISelectMultipleIoModulesUploadDialogueService _uploadDialogueService;
        private readonly ISelectMultipleIoModulesDownloadDialogueService _downloadDialogueService;

        public IoModulesDownloadUploadVM(IDiffState ioModulesModState,IModules modules, ISelectMultipleIoModulesUploadDialogueService multipleIoModulesUploadDialogueService,ISelectMultipleIoModulesDownloadDialogueService downloadDialogueService)
        {
            this._ioModulesModState = ioModulesModState;
            this._modules = modules;
            this._uploadDialogueService = multipleIoModulesUploadDialogueService;
            this._downloadDialogueService = downloadDialogueService;
            // Runs after the fields are assigned, because the link reads _ioModulesModState.
            this.SyncFromSource(nameof(IsDiff), this._ioModulesModState, nameof(IDiffState.IsDiff));
        }

        /// <summary>
        /// 是否有配置
        /// </summary>
        public bool IsDiff
        {
            get { return _isDiff; }
            private set
            {
                // Skips notification when the value is unchanged.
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
        private readonly IDiffState _ioModulesModState;
        private readonly IModules _modules;

        /// <summary>
        /// 下载设置命令
        /// </summary>
        public RelayCommand DownloadCommand
        {
            get
            {
                // Built once on first access and reused afterwards.
                return _downloadCommand ??
                    (_downloadCommand = new RelayCommand(() =>
                    {
                        // The dialogue returns a flag and the entries it showed. A false flag ends
                        // here without touching any module.
                        var (ok, collection) = this._downloadDialogueService.ShowDialogue(this._modules.IoModules);
                        if (!ok)
                            return;
                        // Where and Select are deferred, so the IsSelected flags are read only
                        // when the loop below runs.
                        var selectedValues = collection.Where(a => a.IsSelected);
                        var ioModules = selectedValues
                            .Select(a => a.IO.IoDownloader);
                        foreach (var item in ioModules)
                        {
                            // The returned task is neither awaited nor kept, so each download
                            // starts without waiting for the previous one to finish.
                            item.DownloadSettings(DialogueOption.PopupErrors);
                        }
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
                        var (ok, collection) = this._uploadDialogueService.ShowDialogue(this._modules.IoModules);
                        if (!ok)
                            return;
                        var selectedValues = collection.Where(a => a.IsSelected);
                        var ioModules = selectedValues
                            .Select(a => a.IO.IoConfig);
                        foreach (var item in ioModules)
                        {
                            // Each selected module runs UpdateSettingValuesByIO with
                            // ConfigInputAndActual, in the dialogue's order.
                            item.UpdateSettingValuesByIO(UpdateTarget.ConfigInputAndActual);
                        }
                    }));
            }
        }
        #endregion
    }
}
