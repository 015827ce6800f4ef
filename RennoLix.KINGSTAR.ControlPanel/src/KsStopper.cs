/*
 * Stops the KINGSTAR subsystem and disconnects EtherCAT. Each operation runs through the switching
 * counter and returns a bool for success. Stopping first marks the shared KsState as Stopping. For
 * instance 0 it also stops a running PLC before the subsystem. A failure resynchronises the state
 * through ForceUpdate. The system returns errors as strings, which are shown in a message box.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class KsStopper : PropertyChangedBase, IKsStopper
    {
        private readonly IPlcStopper _plcStopper;
        private readonly IPlcState _plcState;

        private readonly IKsState _ksState;
        private readonly IKingstarSystem _kingstarSystem;
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IKMessageBoxService _kMessageBoxService;
        
        public KsStopper(
            IPlcStopper plcStopper, 
            IPlcState plcState, 
            IKsState ksState, 
            IKingstarSystem kingstarSystem, 
            ISwitchingCounter switchingCounter,
            IKMessageBoxService kMessageBoxService)
        {
            _plcStopper = plcStopper;
            _plcState = plcState;
            _ksState = ksState;
            _kingstarSystem = kingstarSystem;
            _switchingCounter = switchingCounter;
            _kMessageBoxService = kMessageBoxService;
        }
        
        public async Task<bool> StopKingstarSystem(ExeCondition condition)
        {
            return await _switchingCounter.Execute(condition, async () =>
            {
                _ksState.ForceSetKsSubsystemState(ToggleState.Stopping);
                // The PLC is stopped first only when AppConfig.KingStarInstance is 0; for any
                // other instance the KINGSTAR stop goes ahead without checking the PLC.
                if (AppConfig.KingStarInstance == 0)
                {
                    bool success = true;
                    if (_plcState.State == ToggleState.Started)
                    {
                        success = await _plcStopper.StopPlc(ExeCondition.Always);
                    }

                    // A failed PLC stop aborts before the KINGSTAR system is touched, so the
                    // subsystem keeps running and its real state is restored.
                    if (success == false)
                    {
                        _ksState.ForceUpdate();
                        return false; 
                    }
                }
                
                // Stop returns both an error text and a cancel flag; a null or empty error with no
                // cancel counts as success.
                var (error, action) = await _kingstarSystem.Stop();
                // A cancel (True) restores the state and returns false with no
                // dialog. It is checked before the error, so an error message that comes with it
                // is not shown.
                if (action == CancelAction.True)
                {
                    _ksState.ForceUpdate();
                    return false;
                }
                if (!string.IsNullOrEmpty(error))
                {
                    _ksState.ForceUpdate();
                    _kMessageBoxService.ShowDialogue(error);
                    return false;
                }

                return true;
            });
        }

        public async Task<bool> Disconnect(ExeCondition condition)
        {
            return await _switchingCounter.Execute(condition, async () =>
            {
                // Unlike StopKingstarSystem, this leaves KsState alone; its connection state
                // changes when the KINGSTAR system raises its change event.
                var error = await _kingstarSystem.Disconnect();
                if (!string.IsNullOrEmpty(error))
                {
                    _kMessageBoxService.ShowDialogue(error);
                    return false;
                }

                return true;
            });
        }
    }
}
