/*
 * Combines four change detectors and one display setting into a single ProjectChanged event.
 * StartDetectingProjectChange runs only once: it starts every detector, then subscribes to their
 * summary events, ProfilesChanged, CamTablePointsChanged, SlavesConfigChanged and ConfigChanged.
 * It also subscribes to the device display's PropertyChanged. Each of these is forwarded as a bare
 * ProjectChanged.
 */
using RennoLix.KINGSTAR.AppCore;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class TuningConsoleProjectChangeDetector : ITuningConsoleProjectChangeDetector
    {
        private readonly ICamProfileChangeDetector _camProfileChangeDetector;
        private readonly ICamTablePointsChangeDetector _camTablePointsChangeDetector;
        private readonly ISlavesConfigChangeDetector _slavesConfigChangeDetector;
        private readonly ISubsystemConfigChangeDetector _subsystemConfigChangeDetector;
        private readonly IDevicesDisplay _devicesDisplay;
        /// <summary>
        /// Set on the first StartDetectingProjectChange call, so a second call adds no duplicate
        /// forwarding handlers.
        /// </summary>
        private bool _isStarted;

        public TuningConsoleProjectChangeDetector(ICamProfileChangeDetector camProfileChangeDetector,
            ICamTablePointsChangeDetector camTablePointsChangeDetector,
            ISlavesConfigChangeDetector slavesConfigChangeDetector,
            ISubsystemConfigChangeDetector subsystemConfigChangeDetector,
            IDevicesDisplay devicesDisplay)
        {
            _camProfileChangeDetector = camProfileChangeDetector;
            _camTablePointsChangeDetector = camTablePointsChangeDetector;
            _slavesConfigChangeDetector = slavesConfigChangeDetector;
            _subsystemConfigChangeDetector = subsystemConfigChangeDetector;
            _devicesDisplay = devicesDisplay;
        }

        public event EventHandler ProjectChanged;

        public void StartDetectingProjectChange()
        {
            if (_isStarted)
                return;
            _isStarted = true;

            // Each detector keeps its own started flag, so a detector already started elsewhere
            // ignores this call.
            _camProfileChangeDetector.StartDetecting();
            _camTablePointsChangeDetector.StartDetecting();
            _slavesConfigChangeDetector.StartDetecting();
            _subsystemConfigChangeDetector.StartDetecting();

            // Only the summary events are used; because each detector raises its summary once per
            // change, one change produces one ProjectChanged.
            _camProfileChangeDetector.ProfilesChanged += (s, e) =>
            {
                RaiseProjectChanged();
            };
            _camTablePointsChangeDetector.CamTablePointsChanged += (s, e) =>
            {
                RaiseProjectChanged();
            };
            _slavesConfigChangeDetector.SlavesConfigChanged += (s, e) =>
            {
                RaiseProjectChanged();
            };
            _subsystemConfigChangeDetector.ConfigChanged += (s, e) =>
            {
                RaiseProjectChanged();
            };
            _devicesDisplay.PropertyChanged += (s, e) =>
            {
                // Of the display's properties, only IsSortByAlias counts as a project change.
                if (e.PropertyName == nameof(_devicesDisplay.IsSortByAlias))
                {
                    RaiseProjectChanged();
                }
            };
        }

        private void RaiseProjectChanged()
        {
            // Carries no details, so listeners must re-read whatever project state they need.
            ProjectChanged?.Invoke(this, new EventArgs());
        }

    }
}
