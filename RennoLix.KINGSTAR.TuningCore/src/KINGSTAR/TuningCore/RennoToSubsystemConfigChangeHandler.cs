/*
 * Regenerates main code through the ST processor whenever the subsystem configuration detector
 * reports a change, unless reactions are paused. StartListening subscribes once, and later calls
 * return immediately.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class RennoToSubsystemConfigChangeHandler : IKLabSubsystemConfigChangeHandler
    {
        private readonly IStProcessor _stProcessor;
        private readonly ISubsystemConfigChangeDetector _subsystemConfigChangeDetector;
        private bool _isStarted;
        private bool _isReactionsPaused;

        public RennoToSubsystemConfigChangeHandler(ISubsystemConfigChangeDetector subsystemConfigChangeDetector, IStProcessor stProcessor)
        {
            _subsystemConfigChangeDetector = subsystemConfigChangeDetector;
            _stProcessor = stProcessor;
        }

        public void StartListening()
        {
            if (_isStarted)
                return;
            _isStarted = true;

            _subsystemConfigChangeDetector.StartDetecting();
            // Every setting change, whatever its kind, triggers a full rewrite of main code.
            _subsystemConfigChangeDetector.ConfigChanged +=
                delegate (object s, SettingConfigChangedEventArgs e)
                {
                    if (!_isReactionsPaused)
                        _stProcessor.WriteKsMain();
                };
        }

        /// <summary>
        /// While paused, changes are ignored and not replayed on resume.
        /// </summary>
        public void PauseReactionsForLogicLab() { _isReactionsPaused = true; }
        public void ResumeReactionsForLogicLab() { _isReactionsPaused = false; }
    }
}
