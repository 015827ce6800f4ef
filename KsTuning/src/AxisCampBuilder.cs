/*
 * Creates fully wired AxisCamp instances, either from identity data for an axis that is not
 * connected or from an existing axis model. Both public methods first build an AxisConfig with a
 * variable name. They then share buildCampInternal, which constructs the UI state, downloader,
 * control-mode manager and view models in dependency order and passes them to the AxisCamp
 * constructor. The injected slaves, subsystem info and other services are kept in fields and
 * reused for every camp built.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using KScope;
using KsTuning.ViewModel;

namespace KsTuning
{
    public class AxisCampBuilder : IAxisCampBuilder
    {
        private IApiSubsystem _apiSubsystem;
        private ITuningEsiParser _esiParser;
        private ISdoFactory _sdoFactory;
        private ISlaves _slaves;
        private ISubsystemInfo _subsystemInfo;
        private ISwitchHelper _switchHelper;

        public AxisCampBuilder(ISlaves slaves, ISwitchHelper switchHelper, ISubsystemInfo subsystemInfo, ISdoFactory sdoFactory, ITuningEsiParser esiParser, IApiSubsystem apiSubsystem)
        {
            _slaves = slaves;
            _switchHelper = switchHelper;
            _subsystemInfo = subsystemInfo;
            _sdoFactory = sdoFactory;
            _esiParser = esiParser;
            _apiSubsystem = apiSubsystem;
        }

        /// <summary>
        /// The custom name is used as given for the configuration. The offline axis is filled with
        /// default values, including its control modes, before it is wrapped in AxisModel.
        /// </summary>
        public AxisCamp BuildCampForOfflineAxis(string customName, int index, uint vendorId, uint productCode, uint revision, uint serialNumber, string name)
        {
            var axis = new OfflineAxis(vendorId, productCode, revision, serialNumber, index, name);
            axis.InitWithDefaultValues(addAxisControlModes: true);
            var axisModel = new AxisModel(axis);
            var axisConfig = new AxisConfig(customName, axisModel, new AxisConfigValidatorFactory(_slaves), new ModuleConfigValidatorFactory(_slaves));

            return buildCampInternal(axisModel, axisConfig);
        }

        public AxisCamp BuildCampForOnlineAxis(IAxisModel axis)
        {
            // The axis's own name is turned into a valid variable name by ToValidVariableName. The
            // check it uses rejects any candidate that collides with a name returned by
            // _slaves.GetAllVarNames().
            var axisConfig = new AxisConfig(VarNameHelper.ToValidVariableName(axis.Name, nameToCheck => VarNameValidator.ValidateNewNameForVariable(nameToCheck, excluedIModuleObj: null, excludedVariables: _slaves.GetAllVarNames()).IsValid),
                axis, new AxisConfigValidatorFactory(_slaves), new ModuleConfigValidatorFactory(_slaves));

            return buildCampInternal(axis, axisConfig);
        }

        /// <summary>
        /// Each camp gets its own UI state, downloader, control-mode manager and view models. Only
        /// the injected services are shared across camps.
        /// </summary>
        private AxisCamp buildCampInternal(IAxisModel axis, AxisConfig axisConfig)
        {
            var axisUI = new AxisUI(axisConfig);
            var axisDownloader = new AxisDownloader(axisConfig, axis, axisUI, _slaves);    //Download this first, since ControlMode always comes first
            // This one manager instance goes to the feedback, tuning and testing view models and
            // to the camp, so all of them observe the same selected control mode.
            var axisUiControlModeManager = new AxisUiControlModeManager(axis, _subsystemInfo);
            var axisDownloadUploadVM = new AxisDownloadUploadVM(axisDownloader, axisConfig, axisUI);
            var axisVM = new AxisVM(axis, axisConfig);

            var IG_AxisControl = axisUI.AxisConfigurationUI;

            var feedbackVM = new FeedbackVM(
                IG_AxisControl.FeedbackUI, axis, _subsystemInfo, axisUiControlModeManager, axisDownloader);
            var safetyVM = new SafetyVM(IG_AxisControl.SafetyUI, _switchHelper);
            var homingVM = new HomingVM(IG_AxisControl.HomingUI, _switchHelper);
            var controllingVM = new MotionVM(
                IG_AxisControl.MotionUI,
                axisConfig);


            // One ScopeVM is created per camp and shared by the position, velocity and torque
            // tuning view models.
            var scopeVM = new ScopeVM(_subsystemInfo, _apiSubsystem);
            var posTuningVM = new PosTuningVM(
                axisUI.TuningUI, axisUiControlModeManager, axis, scopeVM, _subsystemInfo, axisDownloader, axisConfig, axisDownloadUploadVM);
            var velTuningVM = new VelTuningVM(
                axisUI.TuningUI, axisUiControlModeManager, axis, scopeVM, _subsystemInfo, axisDownloader, axisConfig, axisDownloadUploadVM);
            var torTuningVM = new TorTuningVM(
                axisUI.TuningUI, axisUiControlModeManager, axis, scopeVM, _subsystemInfo, axisDownloader, axisDownloadUploadVM);

            // The testing view model receives the same homingVM instance that the camp exposes as
            // HomingVM.
            var testingVM = new AxisTestingVM(axisVM, axis, homingVM, axisUiControlModeManager, axisDownloadUploadVM, axisDownloader);
            var sdoVM = new SdoVM(axis, axisConfig, _sdoFactory, _esiParser);
            var axisIO = new AxisIoVM(axis, _subsystemInfo);

            return new AxisCamp(axis, axisConfig, axisVM, axisUI, axisDownloader, axisUiControlModeManager,
                feedbackVM, safetyVM, homingVM, controllingVM, posTuningVM, torTuningVM, velTuningVM, testingVM, sdoVM, axisIO, axisDownloadUploadVM);
        }
    }
}
