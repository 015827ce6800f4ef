/*
 * Loads saved module data into the configuration of the axis and I/O modules, and can then
 * download the changed settings to the connected modules. LoadModulesDataToConfig handles axes
 * first and then I/O modules, and adds an offline module for any saved index that has no module
 * yet. LoadModulesDataAndDownload runs that load and then checks the diff flags of the I/O and
 * axes UI objects. I/O modules are downloaded before axes, and each group goes either
 * automatically or after the user confirms a dialogue. Only modules that are not offline receive
 * settings.
 */
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModulesDataLoader : IModulesDataLoader
    {
        private readonly IModules _modules;

        private readonly IModulesAdder _modulesAdder;

        private readonly IDataLoader _dataLoader;

        private readonly AxesUI _axesUI;

        private readonly IoModulesUI _ioModulesUI;

        private readonly IAskToDownloadMultipleAxesDialogueService _askToDownloadMultipleAxesDialogue;

        public ModulesDataLoader(IModules modules, IModulesAdder modulesAdder, IDataLoader dataLoader, AxesUI axesUI, IoModulesUI ioModulesUI, IAskToDownloadMultipleAxesDialogueService askToDownloadMultipleAxesDialogueService)
        {
            _modules = modules;
            _modulesAdder = modulesAdder;
            _dataLoader = dataLoader;
            _axesUI = axesUI;
            _ioModulesUI = ioModulesUI;
            _askToDownloadMultipleAxesDialogue = askToDownloadMultipleAxesDialogueService;
        }

        public async Task LoadModulesDataToConfig(ModulesData modulesData)
        {
            foreach (var axisData in modulesData.Axes)
            {
                // A null result means no module exists at the saved index. An offline axis is then
                // built from the saved mode and identity fields, so the data still has a target.
                var axisCamp = _modules.GetAxis(axisData.Index);
                if (axisCamp == null)
                {
                   axisCamp =  _modulesAdder.AddOfflineAxis(
                        AxisModeHelper.GetAxisMode(axisData.InitialControlMode),
                        axisData.VendorId,
                        axisData.ProductCode,
                        axisData.RevisionNumber,
                        axisData.SerialNumber,
                        axisData.Name,
                        axisData.Simulation);
                }

                // This copies the saved values into the axis configuration. It needs axisCamp to
                // be non-null, which the lookup or add above ensures.
                _dataLoader.LoadAxisDataToConfig(axisCamp.AxisConfig, axisCamp.Axis, axisData);

                // For an offline axis whose loaded mode is Manual, the control mode is also set to
                // manual on the axis itself. That call is awaited before the next axis is
                // processed.
                if (axisCamp.Axis.IsOffline && axisCamp.AxisConfig.AxisMode_ConfigValue == AxisMode.Manual)
                {
                    await axisCamp.Axis.SetControlMode(Base.McControlMode.modeManual).WaitAsync();
                }
            }
           
            foreach (var ioData in modulesData.IoModules)
            {
                // I/O modules follow the same look up or add offline, then load pattern as axes,
                // but there is no control-mode step.
                var ioCamp = _modules.GetIO(ioData.Index);
                if (ioCamp == null)
                {
                    ioCamp = _modulesAdder.AddOfflineIO(
                        ioData.VendorId,
                        ioData.ProductCode,
                        ioData.RevisionNumber,
                        ioData.SerialNumber,
                        ioData.Name,
                        ioData.Simulation);
                }

                _dataLoader.LoadIoDataToConfig(ioCamp.IoConfig, ioCamp.IO, ioData);
            }
        }

        /// <summary>
        /// The config is loaded first, so both IsDiff checks below see the new values. With Auto,
        /// each changed group downloads without asking. Otherwise the same dialogue service is
        /// asked once per group, with false for I/O and true for axes.
        /// </summary>
        public async Task LoadModulesDataAndDownload(ModulesData modulesData, DownloadBehavior downloadBehavior)
        {
            await LoadModulesDataToConfig(modulesData);

            if (_ioModulesUI.IsDiff)
            {
                if (downloadBehavior == DownloadBehavior.Auto || _askToDownloadMultipleAxesDialogue.ShowDialogue(false))
                {
                    await downloadConfigToIoModules(modulesData);
                }
            }

            if (_axesUI.IsDiff)
            {
                if (downloadBehavior == DownloadBehavior.Auto || _askToDownloadMultipleAxesDialogue.ShowDialogue(true))
                {
                    await downloadConfigToAxes(modulesData);
                }
            }
        }

        /// <summary>
        /// Each online I/O module is downloaded in turn and awaited one at a time. Errors are
        /// reported as popups.
        /// </summary>
        private async Task downloadConfigToIoModules(ModulesData modulesData)
        {
            foreach (var io in _modules.IoModules)
            {
                if (!io.Module.IsOffline)
                {
                    var ioData = modulesData.IoModules.SingleOrDefault(a => a.Index == io.IO.Index);
                    await io.IoDownloader.DownloadSettings(DialogueOption.PopupErrors);
                }
            }
        }

        /// <summary>
        /// Each online axis is downloaded in sequence, and errors are shown as popups. Offline axes
        /// added by the load step are skipped.
        /// </summary>
        private async Task downloadConfigToAxes(ModulesData modulesData)
        {
            foreach (var axisCamp in _modules.Axes)
            {
                if (!axisCamp.Module.IsOffline)
                {
                    await axisCamp.AxisDownloader.DownloadSettings(DialogueOption.PopupErrors);
                }
            }
        }
    }
}
