/*
 * Camp column view model that builds one input-tab and one output-tab view model over the same
 * IoCamp and framework. It also offers a command that rebuilds the IO variables from the global
 * PLC variables and shows a toast afterwards.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KScope;
using KsLanguage;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Camp column VM
    /// </summary>
    public sealed class AfIoVM : PropertyChangedBase
    {
        private readonly AlFramework _alframewrok;

        private readonly IIoVarFactory _ioVarFactory;

        private readonly IModules _modules;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="io"></param>
        /// <param name="modules"></param>
        /// <param name="alframework"></param>
        /// <param name="ioVarFactory"></param>
        public AfIoVM(IoCamp io, IModules modules, AlFramework alframework, IIoVarFactory ioVarFactory)
        {
            _modules = modules;

            _alframewrok = alframework;

            _ioVarFactory = ioVarFactory;

            // Both child view models share the same camp, and each subscribes to that camp's
            // length configs and variable list in its own constructor.
            this.AfInputVM = new AfInputVM(io, _alframewrok);

            this.AfOutputVM = new AfOutputVM(io, _alframewrok);
        }

        /// <summary>
        /// AF input variables
        /// </summary>
        private AfInputVM _afInputVM;

        public AfInputVM AfInputVM
        {
            get
            {
                return _afInputVM;
            }
            set
            {
                // Equals guards against notifying when the same instance is set again.
                if (Equals(_afInputVM, value))
                    return;

                _afInputVM = value;

                this.RaisePropertyChanged("AfInputVM");
            }
        }

        /// <summary>
        /// AF output variables
        /// </summary>
        private AfOutputVM _afOutputVM;

        public AfOutputVM AfOutputVM
        {
            get
            {
                return _afOutputVM;
            }
            set
            {
                if (Equals(_afOutputVM, value))
                    return;

                _afOutputVM = value;

                RaisePropertyChanged("AfOutputVM");
            }
        }

        private RelayCommand _updateVarListsCommand;

        /// <summary>
        /// The command is created once on first access.
        /// </summary>
        public RelayCommand UpdateVarListsCommand => _updateVarListsCommand ??
            (_updateVarListsCommand = new RelayCommand(() =>
            {
                // The framework is passed as both of the first two arguments. The toast is shown
                // only after this call returns; if it throws, the exception leaves the command and
                // no toast appears.
                IoHelper.RecreateIoVars_ByGlobalPlcVars(_alframewrok, _alframewrok,
                                                        _modules, _ioVarFactory);

                Locator.ToastMessageShower.ShowToastMessage(LAN.UPDATE_SUCCESS, MessageDuration.Medium);
            }));


    }
}
