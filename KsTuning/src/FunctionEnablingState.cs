/*
 * Exposes four enable flags that all equal the project state's IsProjectCreated. It re-raises
 * change notices for all four whenever that property changes, so controls bound to them update
 * together.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Which functions of the sidebar can be used: all of them need a project (a new or opened one).
    /// </summary>
    public class FunctionEnablingState : PropertyChangedBase, IFunctionEnablingState
    {
        private readonly IProjectState _projectState;

        public FunctionEnablingState(IProjectState projectState)
        {
            _projectState = projectState;
            _projectState.DoWhenPropertyChanged(() =>
            {
                RaisePropertyChanged(nameof(IsProjectConfigEnabled));
                RaisePropertyChanged(nameof(IsExportSettingsEnabled));
                RaisePropertyChanged(nameof(IsSaveEnabled));
                RaisePropertyChanged(nameof(IsSavedAsEnabled));
            }, nameof(IProjectState.IsProjectCreated));
        }

        /// <summary>
        /// A flag given its own condition would also need its own notice, since the handler above
        /// reacts only to IsProjectCreated.
        /// </summary>
        public bool IsProjectConfigEnabled => _projectState.IsProjectCreated;
        public bool IsExportSettingsEnabled => _projectState.IsProjectCreated;
        public bool IsSaveEnabled => _projectState.IsProjectCreated;
        public bool IsSavedAsEnabled => _projectState.IsProjectCreated;
    }
}
