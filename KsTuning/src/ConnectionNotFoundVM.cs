/*
 * Holds the requested counts of simulated axes and I/O as text, bound to the subsystem's device
 * settings. It snapshots both values at construction so they can be restored later. Reconnect is
 * allowed when either count parses above zero and no validation errors exist.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class ConnectionNotFoundVM : ValidatableViewModel
    {
        /// <summary>
        /// Values read right after binding, used by RevertToOriginalValues.
        /// </summary>
        readonly string _simulatedAxisCountBackup;
        readonly string _simulatedIoCountBackup;

        string _NumberOfSimulatedAxis;
        public string NumberOfSimulatedAxis
        {
            get { return _NumberOfSimulatedAxis; }
            set
            {
                if (string.Equals(_NumberOfSimulatedAxis, value, System.StringComparison.Ordinal)) { return; }
                _NumberOfSimulatedAxis = value;
                // Each count change re-evaluates the reconnect button, which depends on both
                // counts.
                RaisePropertyChanged(nameof(IsReconnectButtonEnabled));
                RaisePropertyChanged(nameof(NumberOfSimulatedAxis));
            }
        }

        string _NumberOfSimulatedIO;
        public string NumberOfSimulatedIO
        {
            get { return _NumberOfSimulatedIO; }
            set
            {
                if (string.Equals(_NumberOfSimulatedIO, value, System.StringComparison.Ordinal)) { return; }
                _NumberOfSimulatedIO = value;
                RaisePropertyChanged(nameof(IsReconnectButtonEnabled));
                RaisePropertyChanged(nameof(NumberOfSimulatedIO));
            }
        }

        public bool IsReconnectButtonEnabled
        {
            get
            {
                // TryParse leaves 0 on failure, so empty or non-numeric text counts as zero. For
                // example, axis "abc" and I/O "2" give 0 and 2, which enables the button if there
                // are no errors.
                int.TryParse(NumberOfSimulatedAxis, out var axisCount);
                int.TryParse(NumberOfSimulatedIO, out var ioCount);
                return ((axisCount > 0 || ioCount > 0) && !HasErrors);
            }
        }

        /// <summary>
        /// Also refreshes the button when the error state changes, since HasErrors is part of its
        /// condition.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            this.RaisePropertyChanged(nameof(this.IsReconnectButtonEnabled));
        }

        public ConnectionNotFoundVM(SubsystemUI subsystemUI)
        {
            this.BindSetting(subsystemUI.DeviceSettingsUI.RequestedAxisCount, nameof(NumberOfSimulatedAxis));
            this.BindSetting(subsystemUI.DeviceSettingsUI.RequestedIoCount, nameof(NumberOfSimulatedIO));

            // Taken after BindSetting so the backups hold whatever values the binding placed in
            // the properties.
            _simulatedAxisCountBackup = NumberOfSimulatedAxis;
            _simulatedIoCountBackup = NumberOfSimulatedIO;
        }

        public void RevertToOriginalValues()
        {
            // Assigned through the setters so that bindings and the button state are notified.
            NumberOfSimulatedAxis = _simulatedAxisCountBackup;
            NumberOfSimulatedIO = _simulatedIoCountBackup;
        }
    }
}
