/*
 * Prepares the tool state for a project. It records the file path, selects the connection settings
 * view and clears the module selection. It then starts switch change listening and dirty tracking,
 * and finally applies the caller's dirty state.
 */
using GalaSoft.MvvmLight;

using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ProjectInitializer : IProjectInitializer
    {
        private readonly FunctionSelection _functionSelection;
        private readonly IProjectState _projectState;
        private readonly IProjectDirtyMarker _projectDirtyMarker;
        private readonly ISwitchChangeHandler _switchChangeHandler;
        private readonly IModules _modules;

        public ProjectInitializer(FunctionSelection functionsVM, IProjectState projectState, IProjectDirtyMarker projectDirtyMarker, IModules modules, ISwitchChangeHandler switchChangeHandler)
        {
            _functionSelection = functionsVM;
            _projectState = projectState;
            _projectDirtyMarker = projectDirtyMarker;
            _modules = modules;
            _switchChangeHandler = switchChangeHandler;
        }

        public void InitProject(string filePath, bool dirtyState)
        {
            _projectState.CurrentProjectFilePath = filePath;
            _functionSelection.IsConnectionSettingsSelected = true;
            _modules.SelectedModule = null;
            _switchChangeHandler.StartListening();
            // Detection starts before the dirty flag is set, since StartDetectingProjectChange
            // resets it to clean on its first call.
            _projectDirtyMarker.StartDetectingProjectChange();
            // On later calls, where detection is already running and the start call returns early,
            // this simply sets the flag to the given value.
            _projectDirtyMarker.SetDrityState(dirtyState);
        }
    }
}
