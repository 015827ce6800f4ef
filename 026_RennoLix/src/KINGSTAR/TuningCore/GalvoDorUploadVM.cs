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

    public class GalvoDorUploadVM : PropertyChangedBase, IIOsUploadVM
    {
        #region 필드

        private readonly IDiffState _galvodorModState;
        private readonly IModules _modules;
        private readonly ISelectMultipleGalvoDorUploadDialogueService _multipleGalvoDorUploadDialogueService;

        private bool _isDiffGalvoDor = false;
        private RelayCommand _uploadCommand;

        #endregion

        #region 생성자

        public GalvoDorUploadVM(IDiffState galvodorModState, IModules modules, ISelectMultipleGalvoDorUploadDialogueService multipleGalvoDorUploadDialogueService)
        {
            _galvodorModState = galvodorModState;
            _modules = modules;
            _multipleGalvoDorUploadDialogueService = multipleGalvoDorUploadDialogueService;

            // Mirrors the source's IsDiff into this property, so the view follows changes without
            // polling.
            this.SyncFromSource(nameof(IsDiff), _galvodorModState, nameof(_galvodorModState.IsDiff));
        }

        #endregion

        #region 속성

        public bool IsDiff
        {
            get => _isDiffGalvoDor;
            // Private because IsDiff is only driven by the synced diff state, never by the view.
            private set
            {
                if (_isDiffGalvoDor == value)
                    return;
                _isDiffGalvoDor = value;
                RaisePropertyChanged(nameof(IsDiff));
            }
        }

        public RelayCommand UploadCommand => _uploadCommand ?? (_uploadCommand = new RelayCommand(() =>
        {
            // The dialogue returns both its outcome and the candidate list the user edited.
            var (result, galvodorUploadCandidates) = _multipleGalvoDorUploadDialogueService.ShowDialogue(_modules.IoModules);

            // On cancel nothing is read back, even if candidates were ticked.
            if (result)
            {
                // Only ticked modules are updated; each reads its settings back from its own
                // module.
                foreach (var ioConfig in galvodorUploadCandidates.Where(io => io.IsSelected).Select(io => io.IO.IoConfig))
                    ioConfig.UpdateSettingValuesByIO(UpdateTarget.ConfigInputAndActual);
            }
        }));

        #endregion
    }
}
