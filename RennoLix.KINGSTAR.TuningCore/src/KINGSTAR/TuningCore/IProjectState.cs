/*
 * Observable project state: the current file path with its name and directory, the saved and
 * created flags, and the recent files.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectState : INotifyPropertyChanged
    {
        /// <summary>
        /// Only CurrentProjectFilePath and IsProjectCreated can be set here; the file name,
        /// directory and saved flags are get-only.
        /// </summary>
        string CurrentProjectFilePath { get; set; }
        string CurrentProjectFileName { get; }
        string CurrentProjectDirectoryPath { get; }
        bool IsCurrentProjectFileEverSaved { get; }

        bool IsProjectCreated { get; set; }
        bool IsNewlyCreatedProject { get; }

        ObservableCollection<string> RecentFiles { get; }
    }
}
