/*
 * Stops the real-time system inside SwitchingCounter.Execute. It marks the state as Stopping,
 * stops the KINGSTAR subsystem first if it is started, and then stops the real-time system. On
 * each failure path it calls ForceUpdate, so the shown state returns to what the real-time system
 * reports.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class Rtx64Stopper : IRtx64Stopper
    {
        private readonly IKsState _ksState;
        private readonly IKsStopper _ksStopper;
        private readonly IRtx64State _rtx64State;
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IRealTimeSystem _realTimeSystem;
        private readonly IKMessageBoxService _kMessageBoxService;

        public Rtx64Stopper(IKsState ksState, IKsStopper ksStopper, IRtx64State rtx64State, ISwitchingCounter switchingCounter, IRealTimeSystem realTimeSystem, IKMessageBoxService kMessageBoxService)
        {
            _ksState = ksState;
            _ksStopper = ksStopper;
            _rtx64State = rtx64State;
            _switchingCounter = switchingCounter;
            _realTimeSystem = realTimeSystem;
            _kMessageBoxService = kMessageBoxService;
        }

        public async Task<bool> StopRealTimeSystem(ExeCondition condition)
        {
            return await _switchingCounter.Execute(condition, async () =>
            {
                _rtx64State.ForceSetRealTimeSystemState(ToggleState.Stopping);

                var isStopKingstarOk = true;
                // ExeCondition.Always lets the nested KINGSTAR stop run inside this Execute. If
                // that stop fails, the real-time system is not stopped.
                if (_ksState.KsSubsystemState == ToggleState.Started) isStopKingstarOk = await _ksStopper.StopKingstarSystem(ExeCondition.Always);
                if (!isStopKingstarOk)
                {
                    _rtx64State.ForceUpdate();
                    return false;
                }

                // A fixed 300 ms pause separates the KINGSTAR stop from the real-time stop.
                await Task.Delay(300);
                var (msg, cancelAction) = await _realTimeSystem.Stop();
                // CancelAction.True returns false without a dialog; otherwise a non-empty message
                // is shown and false is returned. On success no ForceUpdate is made here, because
                // Rtx64State already updates on the real-time system's own property changes.
                if (cancelAction == CancelAction.True)
                {
                    _rtx64State.ForceUpdate();
                    return false;
                }
                else if (!string.IsNullOrEmpty(msg))
                {
                    _rtx64State.ForceUpdate();
                    _kMessageBoxService.ShowDialogue(msg);
                    return false;
                }

                return true;
            });
        }
    }
}
