/*
 * Regenerates KsMain after every subsystem config change, using the same start-once guard and
 * pause flag as the slave handler; changes raised while paused are not written.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning.RennoTo
{
    public class SubsystemConfigChangeHandler : ISubsystemConfigChangeHandler
    {
        IKLabData _rennotoData;
        ISubsystemConfig _subsystemConfig;

        private bool _isStarted = false;
        private bool _isReactionsPaused = false;

        public SubsystemConfigChangeHandler(ISubsystemConfig subsystemConfig, IKLabData rennotoData)
        {
            _rennotoData = rennotoData;
            _subsystemConfig = subsystemConfig;
        }

        public void StartListening()
        {
            // Repeat calls return early so the anonymous handler is attached once; it can never be
            // removed, only silenced by _isReactionsPaused.
            if (_isStarted)
                return;

            _isStarted = true;

            _subsystemConfig.ConfigChanged += (s, e) =>
            {
                if (!_isReactionsPaused)
                {
                    _rennotoData.WriteKsMain();
                }
            };
        }

        public void PauseReactionsForLogicLab()
        {
            _isReactionsPaused = true;
        }

        public void ResumeReactionsForLogicLab()
        {
            _isReactionsPaused = false;
        }
    }
}
