/*
 * Holds project-level UI state: a debug flag and a recent-files list seeded from project settings
 * at construction, and the current project file path. The file name, directory and saved/new flags
 * are all worked out from that path. Assigning a non-null path marks the project as created and
 * moves the path to the front of a recent-files list capped at ten entries.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;

    using RennoLix.KINGSTAR.AppCore;

    public class ProjectState : ValidatableViewModel, IProjectState
    {
        private bool _isDebugMode;

		private string _currentFilePath;
        private bool _isProjectCreated;

        public ProjectState(
            ISubsystemModel subsystemInfo,
            IProjectSettings projectSettings)
        {
            IsDebugMode = projectSettings.IsDebugMode;

            RecentFiles = new ObservableCollection<string>(projectSettings.RecentFilesData);
        }

        public bool IsDebugMode
        {
            get => _isDebugMode;
            set
            {
                if (_isDebugMode == value)
                {
                    return;
                }
                _isDebugMode = value;

                RaisePropertyChanged(nameof(IsDebugMode));
            }
        }

        /// <summary>
        /// Paths are compared ordinally, so a path that differs only in letter case counts as a
        /// change and is added to the recent list again.
        /// </summary>
        public string CurrentProjectFilePath
        {
            get =>
                _currentFilePath;
            set
            {
                if (string.Equals(_currentFilePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _currentFilePath = value;

                RaisePropertyChanged(nameof(IsCurrentProjectFileEverSaved));
				RaisePropertyChanged(nameof(IsNewlyCreatedProject));
				RaisePropertyChanged(nameof(CurrentProjectFileName));
                RaisePropertyChanged(nameof(CurrentProjectDirectoryPath));
                RaisePropertyChanged(nameof(CurrentProjectFilePath));

				// Setting null still raises the notifications but leaves IsProjectCreated and the
				// recent list alone, so a created project with no path reads as newly created.
				if (_currentFilePath == null)
				{
					return;
				}

				IsProjectCreated = true;

				// Removing the path first keeps it unique in the list. For example, a full list of
				// 10 holding the path at index 3 drops to 9, then the insert brings it back to 10,
				// so nothing is trimmed. A new path added to a full list makes 11, and the oldest
				// entry at the end is removed.
				if (RecentFiles.Contains(_currentFilePath))
				{
					RecentFiles.Remove(_currentFilePath);
				}

				RecentFiles.Insert(0, _currentFilePath);
				if (RecentFiles.Count > 10)
				{
					RecentFiles.RemoveAt(RecentFiles.Count - 1);
				}
            }
        }

        /// <summary>
        /// Empty counts as unsaved here, although the file-name and directory getters check only
        /// for null.
        /// </summary>
        public bool IsCurrentProjectFileEverSaved => !string.IsNullOrEmpty(CurrentProjectFilePath);

        public string CurrentProjectFileName
        {
            get
            {
                if (CurrentProjectFilePath == null)
                {
                    return null;
                }

                return Path.GetFileNameWithoutExtension(CurrentProjectFilePath);
            }
        }

        public string CurrentProjectDirectoryPath
        {
            get
            {
                if (CurrentProjectFilePath == null)
                {
                    return null;
                }
                return Path.GetDirectoryName(CurrentProjectFilePath);
            }
        }

        public bool IsProjectCreated
        {
            get => _isProjectCreated;
            set
            {
                if (_isProjectCreated == value)
                {
                    return;
                }
                _isProjectCreated = value;

                RaisePropertyChanged(nameof(IsNewlyCreatedProject));
                RaisePropertyChanged(nameof(IsProjectCreated));
            }
        }

        public ObservableCollection<string> RecentFiles { get; }

        /// <summary>
        /// True once a project exists but has no non-empty file path, for example after creation
        /// and before the first save.
        /// </summary>
        public bool IsNewlyCreatedProject => IsProjectCreated && !IsCurrentProjectFileEverSaved;

        }
}
