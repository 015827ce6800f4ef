/*
 * Stops the PLC inside SwitchingCounter.Execute. OPC UA is stopped first if it is running, then
 * the PLC system; the task yields true only when both steps succeed.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class PlcStopper : IPlcStopper
    {
        private readonly IPlcSystem _plcSystem;
        private readonly IPlcOpcUA _plcOpcUA;
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IKMessageBoxService _kMessageBoxService;

        public PlcStopper(IPlcSystem plcSystem, IPlcOpcUA plcOpcUA, ISwitchingCounter switchingCounter, IKMessageBoxService kMessageBoxService)
        {
            _plcSystem = plcSystem;
            _plcOpcUA = plcOpcUA;
            _switchingCounter = switchingCounter;
            _kMessageBoxService = kMessageBoxService;
        }

        public async Task<bool> StopPlc(ExeCondition condition)
        {
            return await _switchingCounter.Execute(condition, async () => {
                var isPlcOpcUAStopped = true;
                // ExeCondition.Always lets the nested OPC UA stop run even though this outer
                // Execute has already marked the counter as switching. A failed OPC UA stop
                // returns false and leaves the PLC running.
                if (_plcOpcUA.IsStarted) isPlcOpcUAStopped = await _plcOpcUA.StopOpcUA(ExeCondition.Always);
                if (!isPlcOpcUAStopped) return false;

                string errorMessage = await _plcSystem.Stop();
                // A non-empty string from Stop is taken as the error: it is shown to the user and
                // the result is false.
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
