/*
 * Turns cam table point-change events into enabling the save button. While paused, reactions are
 * suppressed. StartListening starts the detector and subscribes only on its first call, because
 * _isStarted blocks later calls.
 */
namespace RennoLix.KINGSTAR.TuningCore.LogicLab
{
    public class RennoToCamTablePointsChangeHandler : IKLabCamTablePointsChangeHandler
    {
        private readonly ICamTablePointsChangeDetector _camTablePointsChangeDetector;
        private readonly IProjectXmlAccessor _projectXmlAccessor;
        private bool _isPaused;
        private bool _isStarted;

        public RennoToCamTablePointsChangeHandler(ICamTablePointsChangeDetector camTablePointsChangeDetector,
            IProjectXmlAccessor projectXmlAccessor)
        {
            _camTablePointsChangeDetector = camTablePointsChangeDetector;
            _projectXmlAccessor = projectXmlAccessor;
        }

        // call it when cam page is loaded
        public void StartListening()
        {
            // A repeated call returns here, which keeps a second handler from being attached and
            // firing twice per change.
            if (_isStarted) return;
            _isStarted = true;
            _camTablePointsChangeDetector.StartDetecting();
            _camTablePointsChangeDetector.CamTablePointsChanged
                += (s, e) => { MarkProjectDirty(); };
        }

        public void PauseReactionForLogicLab()
        {
            _isPaused = true;
        }

        public void ResumeReactionForLogicLab()
        {
            _isPaused = false;
        }

        private void MarkProjectDirty()
        {
            // Changes that arrive while paused are dropped, not queued, so resuming does not
            // enable save for them afterward.
            if (_isPaused) return;
            _projectXmlAccessor.EnableSaveButton();
        }
    }
}
