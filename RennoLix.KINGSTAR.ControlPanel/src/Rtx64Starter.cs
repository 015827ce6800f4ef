/*
 * Starts the real-time system inside SwitchingCounter.Execute, so IsSwitching stays true
 * meanwhile. A SkipIfSwitching call made during another switch returns false without starting
 * anything.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class Rtx64Starter : IRtx64Starter
    {
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IRealTimeSystem _realTimeSystem;
        private readonly IKMessageBoxService _kMessageBoxService;

        public Rtx64Starter(ISwitchingCounter switchingCounter, IRealTimeSystem realTimeSystem, IKMessageBoxService kMessageBoxService)
        {
            _switchingCounter = switchingCounter;
            _realTimeSystem = realTimeSystem;
            _kMessageBoxService = kMessageBoxService;
        }

        public async Task<bool> StartRealTimeSystem(ExeCondition condition)
        {
            return await _switchingCounter.Execute(condition, async () =>
            {
                string errorMessage = await _realTimeSystem.Start();
                // A non-empty string from Start means failure: it is shown in a dialog and false
                // is returned. Null or empty means success.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    _kMessageBoxService.ShowDialogue(errorMessage);
                    return false;
                }

                return true;
            });
        }
    }
}
