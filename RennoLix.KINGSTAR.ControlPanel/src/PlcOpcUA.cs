/*
 * Starts and stops the OPC UA server through the OPC UA system, each call inside the switching
 * counter. Any returned error text is shown in a message box, and the call then reports false.
 * IsStarted forwards the system's server flag and is re-raised on every change notification the
 * system sends, whatever property it names.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class PlcOpcUA : PropertyChangedBase, IPlcOpcUA
    {
        private readonly IOpcUaSystem _opcUaSystem;
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IKMessageBoxService _kMessageBoxService;

        public bool IsStarted => _opcUaSystem.IsOpcUaServerExists;

        public PlcOpcUA(IOpcUaSystem opcUaSystem, ISwitchingCounter switchingCounter
            , IKMessageBoxService kMessageBoxService)
        {
            _opcUaSystem = opcUaSystem;
            _switchingCounter = switchingCounter;
            _kMessageBoxService = kMessageBoxService;

            _opcUaSystem.PropertyChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(IsStarted));
            };
        }

        public async Task<bool> StartOpcUA(ExeCondition condition)
        {
            return await _switchingCounter.Execute(condition, async () =>
            {
                // A null or empty string means success; no state is changed back on failure.
                var error = await _opcUaSystem.StartOpcUA();
                if (!string.IsNullOrEmpty(error))
                {
                    _kMessageBoxService.ShowDialogue(error);
                    return false;
                }
                return true;
            });
        }

        public async Task<bool> StopOpcUA(ExeCondition condition)
        {
            return await _switchingCounter.Execute(condition, async () =>
            {
                // Same contract as the start: only a non-empty error counts as failure.
                var error = await _opcUaSystem.StopOpcUA();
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
