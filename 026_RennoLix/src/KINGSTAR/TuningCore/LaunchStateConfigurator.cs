using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using ESIBase;


namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Runs the startup steps once the main window has loaded.
    /// </summary>
    public class LaunchStateConfigurator: ILaunchStateConfigurator
    {
        private readonly IRuntimeConnector _runtimeConnector;
        private readonly ISubsystemModel _subsystem;
        private readonly IFunctionSelection _functionSelection;
        public LaunchStateConfigurator(IRuntimeConnector runtimeConnector, ISubsystemModel subsystem, IFunctionSelection functionSelection)
        {
            _runtimeConnector = runtimeConnector;
            _subsystem = subsystem;
            _functionSelection = functionSelection;
        }

        public Task OnMainWindowLoaded()
        {
            // Function selection is set up before the connection attempt, from the connection
            // state at that moment.
            _functionSelection.InitFunctionSelection(_subsystem.IsEcatConnectionExists);
            _runtimeConnector.ConnectToRemoteRuntimeWithDialog();
            return Task.CompletedTask;
        }
    }
}
