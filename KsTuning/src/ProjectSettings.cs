using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The project state's view of the user settings: the debug mode and the recent files.
    /// </summary>
    public class ProjectSettings : IProjectSettings
    {
        public bool IsDebugMode => App.SettingsManager.Settings.IsDebugMode;

        public IEnumerable<string> RecentFilesData => App.SettingsManager.Settings.RecentFilesData ?? Enumerable.Empty<string>();
    }
}
