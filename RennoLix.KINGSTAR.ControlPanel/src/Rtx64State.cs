/*
 * Turns IRealTimeSystem.State into bindable properties: a ToggleState for the switch, a flag for
 * whether the state is one of the four toggle states, and a flag for the Error state. Every
 * property change of the real-time system triggers ForceUpdate. ForceSetRealTimeSystemState sets
 * an interim state that the next update replaces.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class Rtx64State : PropertyChangedBase, IRtx64State
    {
        private readonly IRealTimeSystem _realTimeSystem;

        private ToggleState _realTimeSystemState;

        public ToggleState RealTimeSystemState
        {
            get => _realTimeSystemState;
            private set
            {
                if (_realTimeSystemState == value) return;
                _realTimeSystemState = value;
                RaisePropertyChanged(nameof(RealTimeSystemState));
            }
        }

        private bool _isRealTimeSystemError;
        public bool IsRealTimeSystemError
        {
            get => _isRealTimeSystemError;
            private set
            {
                if (_isRealTimeSystemError == value) return;
                _isRealTimeSystemError = value;
                RaisePropertyChanged(nameof(IsRealTimeSystemError));
            }
        }

        private bool _isRealTimeSystemNormal;
        public bool IsRealTimeSystemNormal
        {
            get => _isRealTimeSystemNormal;
            private set
            {
                if (_isRealTimeSystemNormal == value) return;
                _isRealTimeSystemNormal = value;
                RaisePropertyChanged(nameof(IsRealTimeSystemNormal));
            }
        }
        

        public Rtx64State(IRealTimeSystem realTimeSystem)
        {
            _realTimeSystem = realTimeSystem;
            ForceUpdate();
            _realTimeSystem.PropertyChanged += (s, e) => ForceUpdate();
        }

        public void ForceUpdate()
        {
            var realTimeSystemToggleState = getRealTimeSystemToggleState(_realTimeSystem.State);
            // States with no toggle equivalent leave RealTimeSystemState at its last value.
            // Example: going from Started to Error keeps Started, sets IsRealTimeSystemNormal to
            // false and sets IsRealTimeSystemError to true.
            if (realTimeSystemToggleState.HasValue) RealTimeSystemState = realTimeSystemToggleState.Value;
            IsRealTimeSystemNormal = realTimeSystemToggleState.HasValue;
            IsRealTimeSystemError = _realTimeSystem.State == RealTimeState.Error;
         }

        /// <summary>
        /// Maps the four matching states one to one and returns null for every other RealTimeState,
        /// including Error.
        /// </summary>
        private ToggleState? getRealTimeSystemToggleState(RealTimeState state)
        {
            switch (state)
            {
                case RealTimeState.Started:
                    return ToggleState.Started;
                case RealTimeState.Starting:
                    return ToggleState.Starting;
                case RealTimeState.Stopped:
                    return ToggleState.Stopped;
                case RealTimeState.Stopping:
                    return ToggleState.Stopping;
            }
            return null;
        }

        /// <summary>
        /// Rtx64Stopper uses this to show Stopping at once; the value lasts until the next
        /// ForceUpdate.
        /// </summary>
        public void ForceSetRealTimeSystemState(ToggleState state)
        {
            RealTimeSystemState = state;
        }
    }
}
