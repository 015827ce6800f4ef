/*
 * Backs the KINGSTAR panel. It exposes the shared state, starter and stopper, switches the
 * subsystem between started and stopped, and keeps an error flag. The flag is true when the
 * subsystem reports Started while the RTX status cache says NAL is not running. It is computed
 * once in the constructor, then recomputed whenever either source raises a change for the one
 * property the flag depends on.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class KsPanelVM : PropertyChangedBase
    {
        public IKsState KsState { get; }
        public IKsStarter KsStarter { get; }
        public IKsStopper KsStopper { get; }
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IRtxStatusCache _rtxStatusCache;
        
        public KsPanelVM(
            IRtxStatusCache rtxStatusCache,
            IKsState ksState,
            IKsStarter ksStarter,
            IKsStopper ksStopper,
            ISwitchingCounter switchingCounter)
        {
            _rtxStatusCache = rtxStatusCache;
            this.KsState = ksState;
            this.KsStarter = ksStarter;
            this.KsStopper = ksStopper;
            _switchingCounter = switchingCounter;

            // Sets the first value before subscribing, so the view has a flag even if neither
            // source ever raises a change.
            updateIsError();
            _rtxStatusCache.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_rtxStatusCache.IsNalStarted))
                {
                    updateIsError();
                }
            };
            this.KsState.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(KsState.KsSubsystemState))
                {
                    updateIsError();
                }
            };
        }

        /// <summary>
        /// Only Started and Stopped lead anywhere; while the subsystem is Starting or Stopping
        /// nothing is called and the lambda still returns true. The caller's condition goes to this
        /// outer Execute, while the nested stop or start gets ExeCondition.Always.
        /// </summary>
        public async Task SwitchKingstarSystemState(ExeCondition condition)
        {
            await _switchingCounter.Execute(condition,async () => 
            {
                if (KsState.KsSubsystemState == ToggleState.Started)
                {
                    await this.KsStopper.StopKingstarSystem(ExeCondition.Always);
                }
                else if (KsState.KsSubsystemState == ToggleState.Stopped)
                {
                    await this.KsStarter.StartKingstarSystem(ExeCondition.Always);
                }

                return true;
            }); 
        }

        private bool _isError;
        public bool IsError
        {
            get { return _isError; }
            private set
            {
                if (_isError == value)
                    return;
                _isError = value;
                // KsErrorMessage is derived from IsError, so it is raised whenever the flag flips.
                RaisePropertyChanged(nameof(KsErrorMessage));
                RaisePropertyChanged(nameof(IsError));
            }
        }

        public string KsErrorMessage => IsError ? KsLanguage.LAN.NAL_NOT_RUNNING : null;
        private void updateIsError()
        {
            // Example: Started with IsNalStarted false gives true; Starting, Stopping or Stopped
            // gives false whatever NAL reports.
            IsError = KsState.KsSubsystemState == ToggleState.Started
                && _rtxStatusCache.IsNalStarted == false;
        }

    }
}
