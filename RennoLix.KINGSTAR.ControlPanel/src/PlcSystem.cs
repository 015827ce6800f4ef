/*
 * Exposes the PLC's Starting, Stopping, Started or Stopped state and hands start and stop to the
 * AppCore starter and stopper. The state is recomputed at construction, whenever the PLC mutex
 * flag changes, and through the callback passed to each Start or Stop. That callback lets the
 * starter and stopper refresh the state as their own progress flags change.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using log4net;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class PlcSystem : PropertyChangedBase, IPlcSystem
    {
        private static readonly log4net.ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IKsPlcMutex _ksPlcMutex;
        private readonly AppCore.IPlcStarter _plcStarter;
        private readonly AppCore.IPlcStopper _plcStopper;

        private ToggleState _state;
        public ToggleState State
        {
            get { return _state; }
            private set { if (_state == value) return; _state = value; RaisePropertyChanged(); }
        }

        public PlcSystem(IKsPlcMutex ksPlcMutex, AppCore.IPlcStarter plcStarter, AppCore.IPlcStopper plcStopper)
        {
            _ksPlcMutex = ksPlcMutex;
            _plcStarter = plcStarter;
            _plcStopper = plcStopper;

            updateState();

            _ksPlcMutex.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_ksPlcMutex.IsPlcMutexOccupied))
                {
                    updateState();
                }
            };
        }

        /// <summary>
        /// The starter's and stopper's in-progress flags override the mutex. Otherwise a held PLC
        /// mutex means Started.
        /// </summary>
        private void updateState()
        {
            if (_plcStarter.IsStarting)
            {
                State = ToggleState.Starting;
            }
            else if (_plcStopper.IsStopping)
            {
                State = ToggleState.Stopping;
            }
            else
            {
                State = _ksPlcMutex.IsPlcMutexOccupied ? ToggleState.Started : ToggleState.Stopped;
            }
        }

        public async Task<string> Start()
        {
            // Passes a probe of the PLC mutex and a state-refresh callback, and returns the
            // starter's result unchanged.
            return await _plcStarter.Start(() => _ksPlcMutex.IsPlcMutexOccupied, () => updateState());
        }

        public async Task<string> Stop()
        {
            // Same pattern for stopping: the stopper gets the mutex probe and the refresh
            // callback, and its text is returned as is.
            return await _plcStopper.Stop(() => _ksPlcMutex.IsPlcMutexOccupied, () => updateState());
        }
    }
}
