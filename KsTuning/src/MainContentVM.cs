/*
 * Holds the visibility flags for the main content area, deriving them from the selected function,
 * the module collection and the cam object repository. The constructor links each source property
 * to the flags computed from it. A change to a device or cam selection then re-raises the matching
 * flag for the view.
 */
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class MainContentVM : ValidatableViewModel
    {
        private FunctionSelection functionSelection;

        public MainContentVM(IModules modules, FunctionSelection functionsVM, ICamObjectRepository camObjectRepository)
        {
            Modules = modules;
            FunctionSelection = functionsVM;
            CamObjectRepository = camObjectRepository;

            // Each link below subscribes to the instance passed in here, and re-raises a flag
            // whenever one of the inputs that flag reads changes.
            this
                .RaiseNotificationWhenValueChanged(FunctionSelection, nameof(FunctionSelection.IsDevicesFunctionSelected), nameof(ShowSelectDeviceMessage));

            this
                .RaiseNotificationWhenValueChanged(Modules, nameof(Modules.IsModuleSelected), nameof(ShowSelectDeviceMessage));

            this
                .RaiseNotificationWhenValueChanged(FunctionSelection, nameof(FunctionSelection.IsCamFunctionSelected), nameof(ShowSelectCamTableMessage));

            this
                .RaiseNotificationWhenValueChanged(CamObjectRepository, nameof(CamObjectRepository.IsCamObjectSelected), nameof(ShowSelectCamTableMessage));

            this.RaiseNotificationWhenValueChanged(FunctionSelection, nameof(FunctionSelection.IsCamFunctionSelected), nameof(ShowCamEditorUI));
            this.RaiseNotificationWhenValueChanged(CamObjectRepository, nameof(CamObjectRepository.IsCamObjectSelected), nameof(ShowCamEditorUI));
        }

        public FunctionSelection FunctionSelection
        {
            get => functionSelection;
            set
            {
                // Assigning the same instance returns before any notification. A new instance
                // re-raises all three flags, because each of them reads FunctionSelection.
                if (Equals(functionSelection, value))
                {
                    return;
                }

                functionSelection = value;
                RaisePropertyChanged(nameof(ShowSelectDeviceMessage));
                RaisePropertyChanged(nameof(ShowSelectCamTableMessage));
                RaisePropertyChanged(nameof(ShowCamEditorUI));
                RaisePropertyChanged(nameof(FunctionSelection));
            }
        }

        public ICamObjectRepository CamObjectRepository { get; }

        private IModules modules;

        public IModules Modules
        {
            get => modules;
            set
            {
                if (Equals(modules, value))
                {
                    return;
                }

                modules = value;
                RaisePropertyChanged(nameof(ShowSelectDeviceMessage));
                RaisePropertyChanged(nameof(Modules));
            }
        }

        /// <summary>
        /// For example, with the devices function selected and no module selected this is true;
        /// selecting a module turns it false.
        /// </summary>
        public bool ShowSelectDeviceMessage => FunctionSelection.IsDevicesFunctionSelected && !Modules.IsModuleSelected;
        /// <summary>
        /// This flag and ShowCamEditorUI differ only in the cam-object test, so at most one of them
        /// is true. Both are false when the cam function is not selected.
        /// </summary>
        public bool ShowSelectCamTableMessage => FunctionSelection.IsCamFunctionSelected && !CamObjectRepository.IsCamObjectSelected;
        public bool ShowCamEditorUI => FunctionSelection.IsCamFunctionSelected && CamObjectRepository.IsCamObjectSelected;
    }
}
