/*
 * Tracks unsaved project changes by setting IsDirty whenever the change detector reports a project
 * change, raising a notification only when the value actually flips. Detection can be started
 * once; later calls do nothing. Pausing makes reported changes leave the flag alone, while
 * SetDrityState still sets it directly at any time.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ProjectDirtyMarker : PropertyChangedBase, IProjectDirtyMarker
    {
        private readonly ITuningConsoleProjectChangeDetector _tuningConsoleProjectChangeDetector;
        private bool _isStarted;
        private bool _isPaused;

        public ProjectDirtyMarker(ITuningConsoleProjectChangeDetector tuningConsoleProjectChangeDetector)
        {
            _tuningConsoleProjectChangeDetector = tuningConsoleProjectChangeDetector;
        }

        public void StartDetectingProjectChange()
        {
            // Guards against subscribing the handler twice; a second call neither resets the flag
            // nor re-subscribes.
            if (_isStarted) { return; }

            _isStarted = true;
            SetDrityState(false);

            _tuningConsoleProjectChangeDetector.StartDetectingProjectChange();

            _tuningConsoleProjectChangeDetector.ProjectChanged +=
                (s, e) =>
                {
                    // While paused, changes are dropped rather than queued, so resuming does not
                    // mark anything dirty retroactively.
                    if (_isPaused) { return; }
                    SetDrityState(true);
                };
        }

        private bool _isDirty;
        public bool IsDirty
        {
            get { return _isDirty; }
            private set
            {
                if (_isDirty == value) { return; }
                _isDirty = value;
                RaisePropertyChanged(nameof(IsDirty));
            }
        }

        public void SetDrityState(bool isDirty)
        {
            IsDirty = isDirty;
        }

        public void PauseDirtyMarking() => _isPaused = true;
        public void ResumeDirtyMarking() => _isPaused = false;
    }
}
