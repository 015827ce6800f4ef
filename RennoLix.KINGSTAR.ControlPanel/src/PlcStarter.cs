/*
 * Starts the PLC, first starting the KINGSTAR subsystem when that is stopped. The subsystem start
 * may in turn start RTX64, so one call can bring up the whole chain. The PLC state is marked
 * Starting first and resynchronised with ForceUpdate on any failure. An error string from the PLC
 * system is shown in a message box.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class PlcStarter : IPlcStarter
    {
        private readonly IPlcState _plcState;
        private readonly IKsState _ksState;
        private readonly IKsStarter _ksStarter;
        private readonly IPlcSystem _plcSystem;
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IKMessageBoxService _kMessageBoxService;
        public PlcStarter(
            IPlcState plcState,
            IKsState ksState, 
            IKsStarter ksStarter, 
            IPlcSystem plcSystem, 
            ISwitchingCounter switchingCounter,
            IKMessageBoxService kMessageBoxService)
        {
            _plcState = plcState;
            _ksState = ksState;
            _ksStarter = ksStarter;
            _plcSystem = plcSystem;
            _switchingCounter = switchingCounter;
            _kMessageBoxService = kMessageBoxService;
        }

        public async Task<bool> StartPlc(ExeCondition condition)
        {
            return await _switchingCounter.Execute(condition, async () =>
            {
                _plcState.ForceSetPlcState(ToggleState.Starting);
                var subsystemStarted = true;
                // Only a Stopped subsystem is started; Starting, Stopping or Started go straight
                // on to the PLC start.
                if (_ksState.KsSubsystemState == ToggleState.Stopped)
                {
                    subsystemStarted = await _ksStarter.StartKingstarSystem(ExeCondition.Always);
                }
                // No message is shown here for a failed subsystem start; this path only restores
                // the PLC state and returns false.
                if (subsystemStarted == false)
                {
                    _plcState.ForceUpdate();
                    return false;
                }
                // A null or empty string means the PLC started; anything else is the error text
                // for the dialog.
                var error = await _plcSystem.Start();
                if (!string.IsNullOrEmpty(error))
                {
                    _plcState.ForceUpdate();
                    _kMessageBoxService.ShowDialogue(error);
                    return false;
                }
                return true;
            });
        }
    }
}
