using System.Linq;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class DeviceMatchingTrigger : IDeviceMatchingTrigger
    {
        private readonly IModules modules;
        private readonly IVariableNameValidator variableNameValidator;

        public DeviceMatchingTrigger(IModules modules, IVariableNameValidator variableNameValidator)
        {
            this.modules = modules;
            this.variableNameValidator = variableNameValidator;
        }

        /// <summary>
        /// Returns Skipped without opening the dialog when the axes and IoModules pass
        /// CheckIfDevicesMatch against the project. Returns UserCanceled if the dialog gives no
        /// result. Otherwise returns Finished with the chosen modules and whether they differ from
        /// the project.
        /// </summary>
        public MatchingResult MatchingDevices(ModulesData projectModules)
        {
            // Both comparisons must pass. The && means the IO comparison is skipped once the axes
            // fail.
            bool isSameModuleNum =
                DeviceMatcher.CheckIfDevicesMatch(modules.GetAxisModels().Cast<IModuleComparisonInfo>().ToList(), projectModules.Axes.Cast<IModuleComparisonInfo>().ToList()) &&
                DeviceMatcher.CheckIfDevicesMatch(modules.GetIoModels().Cast<IModuleComparisonInfo>().ToList(), projectModules.IoModules.Cast<IModuleComparisonInfo>().ToList());

            if (isSameModuleNum)
            {
                return new MatchingResult(DeviceMatchingEndedBy.Skipped, projectModules, false);
            }

            ModulesData newModule = deviceMatchingCore(projectModules);
            // A null dialog result means the wizard was closed without saving.
            if(newModule == null) return new MatchingResult(DeviceMatchingEndedBy.UserCanceled, projectModules, false);
            return new MatchingResult(DeviceMatchingEndedBy.Finished, newModule, isProjectModulesMatchToDifferentOrNone(projectModules, newModule));
        }

        /// <summary>
        /// True when either the axes or the IoModules of the dialog result fail CheckIfDevicesMatch
        /// against the project's.
        /// </summary>
        private static bool isProjectModulesMatchToDifferentOrNone(ModulesData projectModules, ModulesData matchResult)
        {
            return !DeviceMatcher.CheckIfDevicesMatch(projectModules.Axes.Cast<IModuleComparisonInfo>().ToList(), matchResult.Axes.Cast<IModuleComparisonInfo>().ToList()) || 
                !DeviceMatcher.CheckIfDevicesMatch(projectModules.IoModules.Cast<IModuleComparisonInfo>().ToList(), matchResult.IoModules.Cast<IModuleComparisonInfo>().ToList());
        }

        /// <summary>
        /// Every project slave and every online slave shares this one view model. The view model's
        /// MatchingResult is read only after the modal dialog returns.
        /// </summary>
        private ModulesData deviceMatchingCore(ModulesData projectModules)
        {
            var devicePairVM = new DeviceMatchingVM();

            var axisSlavesInProject = projectModules.Axes.Select(axisData => new DevSlave(axisData, devicePairVM, variableNameValidator)).ToList();
            var ioSlavesInProject = projectModules.IoModules.Select(ioData => new DevSlave(ioData, devicePairVM, variableNameValidator)).ToList();

            var axisSlavesFound = modules.GetOnlineAxes().Select(axisModel => new DevSlave(axisModel, devicePairVM, variableNameValidator)).ToList();
            var ioSlavesFound = modules.GetOnlineIoModules().Select(ioModel => new DevSlave(ioModel, devicePairVM, variableNameValidator)).ToList();

            // Index pairing is only the starting layout shown in the dialog.
            var axisPairs = PairMatcher<DevPair, DevSlave>.MatchByIndex(axisSlavesFound, axisSlavesInProject);
            var ioPairs = PairMatcher<DevPair, DevSlave>.MatchByIndex(ioSlavesFound, ioSlavesInProject);

            devicePairVM.Initialize(axisPairs, ioPairs, projectModules);

            var win = new DeviceMatchingView();

            win.DataContext = devicePairVM;
            
            Locator.MainWindow.OwnWindow(win);
            win.ShowDialog();

            return devicePairVM.MatchingResult;
        }
    }
}
