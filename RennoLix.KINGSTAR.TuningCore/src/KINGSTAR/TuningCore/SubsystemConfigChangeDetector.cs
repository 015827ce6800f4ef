/*
 * Relays ISubsystemConfig's ConfigChanged once StartDetecting has run, with this detector as the
 * sender and the original event arguments.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SubsystemConfigChangeDetector : ISubsystemConfigChangeDetector
    {
        private readonly ISubsystemConfig _subsystemConfig;
        private bool _isStarted;

        public SubsystemConfigChangeDetector(ISubsystemConfig subsystemConfig)
        {
            _subsystemConfig = subsystemConfig;
        }

        public event SettingConfigChangedEventHandler ConfigChanged;

        public void StartDetecting()
        {
            if (_isStarted)
                return;
            _isStarted = true;

            _subsystemConfig.ConfigChanged += (s, e) =>
            {
                // The sender is replaced by this detector, but e is passed through untouched.
                ConfigChanged?.Invoke(this, e);
            };
        }
    }
}
