/*
 * Mirrors IPlcSystem.State as a bindable ToggleState. It copies the state at construction and
 * again on every property change of the PLC system, whatever the property name.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class PlcState : PropertyChangedBase, IPlcState
    {
        private readonly IPlcSystem _plcSystem;

        private ToggleState _state;
        public ToggleState State
        {
            get => _state;
            private set
            {
                if (_state == value) return;
                _state = value;
                RaisePropertyChanged(nameof(IsStarted));
                RaisePropertyChanged(nameof(State));
            }
        }

        public bool IsStarted => State == ToggleState.Started;

        public PlcState(IPlcSystem plcSystem)
        {
            _plcSystem = plcSystem;
            ForceUpdate();
            _plcSystem.PropertyChanged += (s, e) => ForceUpdate();
        }

        public void ForceUpdate()
        {
            State = _plcSystem.State;
        }

        /// <summary>
        /// Sets an interim state that lasts only until the next PropertyChanged from the PLC system
        /// or the next ForceUpdate call.
        /// </summary>
        public void ForceSetPlcState(ToggleState state)
        {
            State = state;
        }
    }
}
