/*
 * A view model that mirrors an IO difference flag and offers a command to refresh the IO
 * configuration's settings from the IO after a yes/no confirmation. IsDiff has a private setter
 * and is wired to the diff state's IsDiff through SyncFromSource in the constructor, so callers
 * cannot set it directly. The upload command is built on first access and the same instance is
 * returned afterwards.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIoUploadVM : INotifyPropertyChanged
    {
        bool IsDiff { get; }
        RelayCommand UploadCommand { get; }
    }

    public class IoUploadVM : PropertyChangedBase, IIoUploadVM
    {
        #region 필드

        private readonly IIoConfig _ioConfig;
        private readonly IDiffState _ioModState;
        private readonly IKMessageBoxService _messageBoxService;

        private bool _isDiffIO = false;
        private RelayCommand _uploadCommand;

        #endregion

        #region 생성자

        public IoUploadVM(IIoConfig ioConfig, IDiffState ioModState, IKMessageBoxService messageBoxService)
        {
            _ioConfig = ioConfig;
            _ioModState = ioModState;
            _messageBoxService = messageBoxService;

            this.SyncFromSource(nameof(IsDiff), _ioModState, nameof(_ioModState.IsDiff));
        }

        #endregion

        #region 속성

        public bool IsDiff
        {
            get => _isDiffIO;
            private set
            {
                // Returning early on an unchanged value keeps repeated syncs from raising
                // redundant change notifications.
                if (_isDiffIO == value)
                    return;
                _isDiffIO = value;
                RaisePropertyChanged(nameof(IsDiff));
            }
        }

        public RelayCommand UploadCommand => _uploadCommand ?? (_uploadCommand = new RelayCommand(() =>
        {
            // Only a Yes answer triggers the update, and it targets both the configured input and
            // the actual values. Any other answer does nothing.
            if (_messageBoxService.ShowDialogue(KsLanguage.LAN.READ_PARAM_FROM_KS_TO_IO_QUESTION, System.Windows.MessageBoxButton.YesNo) ==
                System.Windows.MessageBoxResult.Yes)
                _ioConfig.UpdateSettingValuesByIO(UpdateTarget.ConfigInputAndActual);

        }));

        #endregion
    }
}
