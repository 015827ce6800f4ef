/*
 * Mirrors the KINGSTAR system's run state and EtherCAT connection state as bindable properties,
 * plus boolean shortcuts derived from them. Any change notification from the system, whatever
 * property it names, triggers a full ForceUpdate that copies both values across. Starters and
 * stoppers call ForceSetKsSubsystemState to show a transitional state early, and ForceUpdate to
 * fall back to the real state after a failure.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class KsState : PropertyChangedBase, IKsState
    {
        private readonly IKingstarSystem _kingstarSystem;

        private ToggleState _ksSubsystemState;
        public ToggleState KsSubsystemState
        {
            get { return _ksSubsystemState; }
            private set
            {
                if (_ksSubsystemState == value)
                    return;
                _ksSubsystemState = value;
                // IsKsSubsystemExists depends on this value, so it is raised with it; the
                // connection setter below follows the same pattern to keep its three flags in step
                // with ConnectionState.
                RaisePropertyChanged(nameof(IsKsSubsystemExists));
                RaisePropertyChanged(nameof(KsSubsystemState));
            }
        }

        private EcatConnectionState _connectionState;
        public EcatConnectionState ConnectionState
        {
            get
            {
                return _connectionState;
            }
            private set
            {
                if (_connectionState == value)
                    return;
                _connectionState = value;
                RaisePropertyChanged(nameof(IsConnected));
                RaisePropertyChanged(nameof(IsDisconnected));
                RaisePropertyChanged(nameof(IsDisconnecting));
                RaisePropertyChanged(nameof(ConnectionState));
            }
        }

        public bool IsKsSubsystemExists
        {
            get
            {
                // True only for Started; Starting and Stopping count as not existing.
                return KsSubsystemState == ToggleState.Started;

            }
        }

        public bool IsConnected
        {
            get
            {
                return ConnectionState == EcatConnectionState.Connected;
            }
        }
        public bool IsDisconnected
        {
            get
            {
                return ConnectionState == EcatConnectionState.Disconnected;
            }
        }
        public bool IsDisconnecting
        {
            get
            {
                return ConnectionState == EcatConnectionState.Disconnecting;
            }
        }

        public KsState(IKingstarSystem kingstarSystem)
        {
            _kingstarSystem = kingstarSystem;
            // Reads the current state before subscribing, so the properties are valid from
            // construction on.
            ForceUpdate();
            _kingstarSystem.PropertyChanged += (s, e) =>
            {
                this.ForceUpdate();
            };
        }

        public void ForceUpdate()
        {
            ConnectionState = this._kingstarSystem.ConnectionState;
            // KingstarState values not listed here match no case and leave KsSubsystemState at its
            // previous value.
            switch (this._kingstarSystem.State)
            {
                case KingstarState.Started:
                    KsSubsystemState = ToggleState.Started;
                    break;
                case KingstarState.Stopped:
                    KsSubsystemState = ToggleState.Stopped;
                    break;
                case KingstarState.Starting:
                    KsSubsystemState = ToggleState.Starting;
                    break;
                case KingstarState.Stopping:
                    KsSubsystemState = ToggleState.Stopping;
                    break;
            };
        }

        /// <summary>
        /// The value set here holds only until the next ForceUpdate, which runs on any change event
        /// from the KINGSTAR system.
        /// </summary>
        public void ForceSetKsSubsystemState(ToggleState state)
        {
            this.KsSubsystemState = state;
        }
    }
}
