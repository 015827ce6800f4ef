/*
 * A view model for refreshing the settings of several IO modules in one action. The constructor
 * ties its difference flag to a module diff state through SyncFromSource. It also exposes a lazily
 * created upload command. That command passes the module list to a selection dialogue. If the
 * dialogue reports success, the command updates each candidate whose IsSelected is still true.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIOsUploadVM : INotifyPropertyChanged
    {
        bool IsDiff { get; }
        RelayCommand UploadCommand { get; }
    }

    public class IoModulesUploadVM : PropertyChangedBase, IIOsUploadVM
    {
        #region 필드

        private readonly IDiffState _ioModulesModState;
        private readonly IModules _modules;
        private readonly ISelectMultipleIoModulesUploadDialogueService _multipleIoModulesUploadDialogueService;

        private bool _isDiffIoModules = false;
        private RelayCommand _uploadCommand;

        #endregion

        #region 생성자

        public IoModulesUploadVM(IDiffState ioModulesModState, IModules modules, ISelectMultipleIoModulesUploadDialogueService multipleIoModulesUploadDialogueService)
        {
            _ioModulesModState = ioModulesModState;
            _modules = modules;
            _multipleIoModulesUploadDialogueService = multipleIoModulesUploadDialogueService;

            this.SyncFromSource(nameof(IsDiff), _ioModulesModState, nameof(_ioModulesModState.IsDiff));
        }

        #endregion

        #region 속성

        public bool IsDiff
        {
            get => _isDiffIoModules;
            private set
            {
                // Skipping unchanged values avoids redundant notifications when the source state
                // reports the same flag again.
                if (_isDiffIoModules == value)
                    return;
                _isDiffIoModules = value;
                RaisePropertyChanged(nameof(IsDiff));
            }
        }

        public RelayCommand UploadCommand => _uploadCommand ?? (_uploadCommand = new RelayCommand(() =>
        {
            // The dialogue returns a success flag along with the candidate list whose IsSelected
            // values decide which modules get updated.
            var (result, ioModulesUploadCandidates) = _multipleIoModulesUploadDialogueService.ShowDialogue(_modules.IoModules);

            if (result)
            {
                // Each selected candidate's IO configuration is refreshed with both the configured
                // input and the actual values. With three candidates and one unchecked, two
                // updates run. A false result skips the loop entirely.
                foreach (var ioConfig in ioModulesUploadCandidates.Where(io => io.IsSelected).Select(io => io.IO.IoConfig))
                    ioConfig.UpdateSettingValuesByIO(UpdateTarget.ConfigInputAndActual);
            }
        }));

        #endregion
    }
}
