/*
 * Starts the KINGSTAR subsystem and reports success as a bool, first bringing up the RTX64
 * real-time system when that is stopped. The shared KsState is set to Starting before anything
 * else. On a failure it is resynchronised from the system with ForceUpdate, so the view does not
 * stay in the transitional state.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class KsStarter : PropertyChangedBase, IKsStarter
    {
        private readonly IRtx64State _rtx64State;
        private readonly IRtx64Starter _rtx64Starter;
        private readonly IKsState _ksState;
        private readonly IKingstarSystem _kingstarSystem;
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IKMessageBoxService _kMessageBoxService;

        public KsStarter(
            IRtx64State rtx64State, 
            IRtx64Starter rtx64Starter,
            IKsState ksState, 
            IKingstarSystem kingstarSystem, 
            ISwitchingCounter switchingCounter,
            IKMessageBoxService kMessageBoxService)
        {
            _rtx64State = rtx64State;
            _rtx64Starter = rtx64Starter;
            _ksState = ksState;
            _kingstarSystem = kingstarSystem;
            _switchingCounter = switchingCounter;
            _kMessageBoxService = kMessageBoxService;
        }

        public async Task<bool> StartKingstarSystem(ExeCondition condition)
        {
            
            return await _switchingCounter.Execute(condition,async () =>
            {
                // Set before any await so the view shows Starting at once; on success nothing here
                // resets it, and KsState moves on when the KINGSTAR system raises its next change.
                _ksState.ForceSetKsSubsystemState(ToggleState.Starting);
                var realTimeStarted = true;
                // Only a Stopped real-time system is started; in any other state, Starting
                // included, the code goes straight on to the KINGSTAR start.
                if (_rtx64State.RealTimeSystemState == ToggleState.Stopped)
                {
                    realTimeStarted = await _rtx64Starter.StartRealTimeSystem(ExeCondition.Always);
                }
                // A failed real-time start restores the real subsystem state and returns false
                // without showing a message here.
                if (realTimeStarted == false)
                {
                    _ksState.ForceUpdate();
                    return false;
                }
                // A null or empty string means the start worked; any other text is shown to the
                // user as the reason.
                var error = await _kingstarSystem.Start();
                if (!string.IsNullOrEmpty(error))
                {
                    _ksState.ForceUpdate();
                    _kMessageBoxService.ShowDialogue(error);
                    return false;
                }
                return true;
            });
        }
    }
}
