/*
 * Runs the startup steps after the main window has loaded. First it sets up function selection
 * according to whether an EtherCAT connection exists, then it starts automatic license updates,
 * and then it opens the runtime connection dialog.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using ESIBase;


namespace RennoLix.KINGSTAR.TuningCore
{
    public class LaunchStateConfigurator: ILaunchStateConfigurator
    {
        private readonly IRuntimeConnector _runtimeConnector;
        private readonly ISubsystemModel _subsystem;
        private readonly IFunctionSelection _functionSelection;
        private readonly ILicenseStore _licenseStore;
        public LaunchStateConfigurator(IRuntimeConnector runtimeConnector, ISubsystemModel subsystem, IFunctionSelection functionSelection, ILicenseStore licenseStore)
        {
            _runtimeConnector = runtimeConnector;
            _subsystem = subsystem;
            _functionSelection = functionSelection;
            _licenseStore = licenseStore;
        }

        public async Task OnMainWindowLoaded()
        {
            // The connection state is read once, at this moment.
            _functionSelection.InitFunctionSelection(_subsystem.IsEcatConnectionExists);
            // The licences are read again on each connect to a runtime, the dialog's below included.
            await _licenseStore.StartLicenseAutoUpdate();
            // Runs only after the license update task has completed; if that await throws, no
            // connection is attempted.
            _runtimeConnector.ConnectToRemoteRuntimeWithDialog();
        }
    }
}
