/*
 * Bundles the services that tuning view models need into parameter objects, so each constructor
 * takes one argument instead of many. The base class holds the axis, its configuration, the scope,
 * the downloader, the main window and related services. The derived class copies all of these from
 * an existing base instance and adds the control-mode manager, the download/upload view model and
 * the two tuning factories. All properties are get-only and set once at construction.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class ResponseTestingVMDependencies
    {
        /// <summary>
        /// Stores each service as given and checks none of them for null.
        /// </summary>
        public ResponseTestingVMDependencies(ISubsystemModel subsystemInfo, IAxisModel axis, IAxisConfig axisConfig, KScope.IScopeVM scopeVM, IAxisDownloader axisDownloader, IWindow mainWindow, IAskForDownloadForActionService askForDownloadForActionService, IControlModeSwitcher controlModeSwitcher)
        {
            SubsystemInfo = subsystemInfo;
            Axis            = axis          ;
            AxisConfig      = axisConfig    ;
            ScopeVM         = scopeVM       ;
            AxisDownloader  = axisDownloader;
            MainWindow      = mainWindow;
            AskForDownloadForActionService = askForDownloadForActionService;
            ControlModeSwitcher = controlModeSwitcher;
        }

        public ISubsystemModel SubsystemInfo { get; }
        public IAxisModel Axis { get; }
        public IAxisConfig AxisConfig { get; }
        public KScope.IScopeVM ScopeVM { get; }
        public IAxisDownloader AxisDownloader { get; }
        public IWindow MainWindow { get; }
        public IAskForDownloadForActionService AskForDownloadForActionService { get; }
        public IControlModeSwitcher ControlModeSwitcher { get; }
    }
    
    public class AxisTuningVmDependencies: ResponseTestingVMDependencies
    {
        /// <summary>
        /// Reads every value out of the given dependencies, so a null argument fails here with a
        /// NullReferenceException. The new object shares the same service instances as the one
        /// passed in.
        /// </summary>
        public AxisTuningVmDependencies(IAxisUiControlModeManager axisUiControlModeMgr, IAxisDownloadUploadVM axisDownloadUploadVM, 
            IAutoTuningVmFactory autoTuningVmFactory, IManualTuneExecutorFactory manualTuneExecutorFactory, 
            ResponseTestingVMDependencies dependencies)
            :base(dependencies.SubsystemInfo, 
                dependencies.Axis, dependencies.AxisConfig, 
                dependencies.ScopeVM, dependencies.AxisDownloader, dependencies.MainWindow, 
                dependencies.AskForDownloadForActionService, 
                dependencies.ControlModeSwitcher)
        {
            AxisUiControlModeMgr = axisUiControlModeMgr;
            AxisDownloadUploadVM = axisDownloadUploadVM;
            AutoTuningVmFactory = autoTuningVmFactory;
            ManualTuneExecutorFactory = manualTuneExecutorFactory;
        }

        public IAxisUiControlModeManager AxisUiControlModeMgr { get; }
        public IAxisDownloadUploadVM AxisDownloadUploadVM { get; }
        public IAutoTuningVmFactory AutoTuningVmFactory { get; }
        public IManualTuneExecutorFactory ManualTuneExecutorFactory { get; }
    }
}
