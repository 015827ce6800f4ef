using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Follows EtherCAT starts and stops that this program did not make (another tool, an API
    /// client through OPC UA): the project takes the devices of a bus started elsewhere, and keeps
    /// its own when the bus is stopped elsewhere.
    /// </summary>
    public class SubsystemExternalChangeHandler : ISubsystemExternalChangeHandler
    {
        private readonly ISubsystemModel _subsystem;
        private readonly IExternalConnect _externalConnect;
        private readonly IExternalDisconnect _externalDisconnect;
        private readonly IUiActionInvoker _uiActionInvoker;
        private bool _wasStarted;

        public SubsystemExternalChangeHandler(ISubsystemModel subsystem, IExternalConnect externalConnect, IExternalDisconnect externalDisconnect,
                                              IUiActionInvoker uiActionInvoker)
        {
            _subsystem = subsystem;
            _externalConnect = externalConnect;
            _externalDisconnect = externalDisconnect;
            _uiActionInvoker = uiActionInvoker;
        }

        public void StartListening()
        {
            _wasStarted = _subsystem.Started;
            _subsystem.DoWhenPropertyChanged(() =>
            {
                var started = _subsystem.Started;
                if (started == _wasStarted)
                    return;
                _wasStarted = started;

                // The device lists are bound to the views, so they change on the UI thread.
                if (started && !_subsystem.IsStartingByCurrentApp)
                    _uiActionInvoker.InvokeAsync(_externalConnect.OnAxesIoModulesCreatedByOtherOrOpcua);
                else if (!started && !_subsystem.IsStoppingByCurrentApp && !_subsystem.IsDisposingByCurrentApp)
                    _uiActionInvoker.InvokeAsync(_externalDisconnect.OnAxesIoModulesRemovedByOtherOrOpcua);
            }, nameof(ISubsystemModel.Started));
        }
    }
}
