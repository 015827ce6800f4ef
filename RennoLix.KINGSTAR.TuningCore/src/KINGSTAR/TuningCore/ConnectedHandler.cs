/*
 * Runs the steps that follow a connection to the subsystem. It resets modules to the online set
 * and turns alias addressing off. It then configures either from the backed-up project data or,
 * when that holds no slaves, by picking motion axes and downloading defaults. A cancel at that
 * point stops the subsystem and reverts modules and unsaved changes from the backup. Otherwise the
 * backed-up alias setting is restored, SDO init commands optionally run, hardware info is copied
 * into the configs, a request to refresh motion parameters is broadcast, and a toast reports
 * simulated devices.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using log4net;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ConnectedHandler : IConnectedHandler
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IModules _modules;
        private readonly ISubsystemModel _subsystemInfo;
        private readonly IConfigReverter _configReverter;
        private readonly IProgressWindow _progressWindow;
        private readonly IModulesResetter _modulesResetter;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IToastMessageShower _toastMessageShower;
        private readonly IWithProjectModulesConnectedHandler _withProjectModulesConnectedHandler;
        private readonly INoProjectModulesConnectedHandler _noProjectModulesConnectedHandler;
        private readonly IInitCommandExecutor _initCommandExecutor;
        private readonly IHardwareInfoUpdater _hardwareInfoUpdater;

        public ConnectedHandler(IModules modules, ISubsystemModel subsystemInfo, IConfigReverter configReverter,
            IProgressWindow progressWindow, IModulesResetter modulesResetter, IKMessageBoxService kMessageBoxService,
            IToastMessageShower toastMessageShower, IWithProjectModulesConnectedHandler withProjectModulesConnectedHandler,
            INoProjectModulesConnectedHandler noProjectModulesConnectedHandler, IInitCommandExecutor initCommandExecutor,
            IHardwareInfoUpdater hardwareInfoUpdater)
        {
            _modules = modules;
            _subsystemInfo = subsystemInfo;
            _configReverter = configReverter;
            _progressWindow = progressWindow;
            _modulesResetter = modulesResetter;
            _kMessageBoxService = kMessageBoxService;
            _toastMessageShower = toastMessageShower;
            _withProjectModulesConnectedHandler = withProjectModulesConnectedHandler;
            _noProjectModulesConnectedHandler = noProjectModulesConnectedHandler;
            _initCommandExecutor = initCommandExecutor;
            _hardwareInfoUpdater = hardwareInfoUpdater;
        }

        public async Task OnConnected(ConfigStateBackup backup, bool executeSdoInitCommands)
        {
            _modulesResetter.ResetByOnlineModules();
            // Alias is turned off for the duration of configuration; the backed-up value is
            // reapplied only after a configuration that was not cancelled.
            _subsystemInfo.Alias = false;

            //configuration
            var resultAction =
                backup.SubsystemData.HasSlaves() ?
                await _withProjectModulesConnectedHandler.ConfigureModulesByData(backup) :
                await _noProjectModulesConnectedHandler.SelectAxesForMotionAndDownloadDefaultSettings();

            if (resultAction == CancelAction.True)
            {
                // On cancel none of the later steps run: no alias restoration, init commands,
                // hardware info update or toast.
                await DisconnectAndRevertModulesAndDirtyChanges(backup);
                return;
            }

            //alias enabling
            try
            {
                //call always to come back from Alias to active address if it is inactive
                _subsystemInfo.Alias = backup.SubsystemData.Alias;
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.ToString());
                // A failure to enable shows the plain translated text, while a failure to disable
                // formats the exception message into its text; either way the method continues.
                string msg = backup.SubsystemData.Alias ? LAN.FAILED_ENABLE_ALIAS :
                    string.Format(LAN.FAILED_DISABLE_ALIAS, ex.Message);

                _kMessageBoxService.ShowDialogue(msg);
            }

            //init command execution
            if (executeSdoInitCommands)
            {
                using (_progressWindow.Show(LAN.EXECUTING_INIT_COMMANDS))
                {
                    // An empty or null string means no state change or command reported an error;
                    // otherwise the combined error text is shown while the progress window is
                    // still open.
                    string errors = await _initCommandExecutor.ExecuteInitCommands();
                    if (!string.IsNullOrEmpty(errors))
                    {
                        _kMessageBoxService.ShowDialogue(errors);
                    }
                }
            }

            // Runs after configuration and init commands so the copied identity values reflect the
            // modules as they are online now.
            _hardwareInfoUpdater.UpdateHardwareInfo();
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new RequestForUpdatingMotionParameters());

            ShowToastMessageForSimualtedDevicesCreated();
        }

        private async Task DisconnectAndRevertModulesAndDirtyChanges(ConfigStateBackup backup)
        {
            using (_progressWindow.Show(LAN.DISCONNECTING_FROM_KINGSTAR))
            {
                try
                {
                    // Only KsException is caught and shown; any other exception leaves this method
                    // before the revert below runs.
                    await _subsystemInfo.StopAsync();
                }
                catch (KsException e)
                {
                    _logger.Error(e.ToString());
                    _kMessageBoxService.ShowDialogue(e.Error.ToTranslationWithOriginalValue());
                }
            }
            // The revert runs after the progress window is closed, reverting modules and dirty
            // changes from the same backup that OnConnected received.
            await _configReverter.RevertModulesAndDirtyChanges(backup);
        }

        private void ShowToastMessageForSimualtedDevicesCreated()
        {
            // Only online modules flagged as simulated are counted; for example 2 such axes and no
            // IO modules yield the axes-only toast with 2.
            var simulatedAxesCount = _modules.Axes.Count(a => a.Module.IsOnline && a.Axis.Simulation);
            var simulatedIoCount = _modules.IoModules.Count(a => a.Module.IsOnline && a.IO.Simulation);

            // One toast only: a combined one when both axes and IoModules are simulated, otherwise one
            // for whichever kind exists.
            if (simulatedAxesCount > 0 && simulatedIoCount > 0)
            {
                _toastMessageShower.ShowToastMessage(string.Format(LAN.SIMULATED_AXES_GALVODOR_CREATED, simulatedAxesCount, simulatedIoCount));
            }
            else if (simulatedAxesCount > 0)
            {
                _toastMessageShower.ShowToastMessage(string.Format(LAN.SIMULATED_AXES_CREATED, simulatedAxesCount));
            }
            else if (simulatedIoCount > 0)
            {
                _toastMessageShower.ShowToastMessage(string.Format(LAN.SIMULATED_GALVODOR_CREATED, simulatedIoCount));
            }
        }
    }
}
