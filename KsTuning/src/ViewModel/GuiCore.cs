/*
 * Holds project-wide GUI state: the debug flag read from application settings, the current file
 * path, a most-recent-first list of opened files, and whether a project exists. Assigning a
 * non-null CurrentFilePath marks the project as created and moves that path to the front of
 * RecentFiles. IsProjectCreated is the only input to all four Is…Enabled flags.
 */
using System.Windows;
using System.Linq;
using System.Collections.ObjectModel;
using RennoLix.KINGSTAR.Class;

namespace KsTuning.ViewModel
{
    public class GuiCore : ValidatableViewModelBase, IGuiCore
    {
        private FunctionsVM _functionsVM;
        public GuiCore(ISubsystemInfo subsystemInfo, ISlaves slaves, FunctionsVM functionsVM)
        {
            _functionsVM = functionsVM;
            IsDebugMode = Properties.Settings.Default.IsDebugMode;

            subsystemInfo.PropertyChanged += KsSubsystem_PropertyChanged;

            if (subsystemInfo.Started)
            {
                IsProjectCreated = true;
            }
            // Recent files saved in settings seed the list, and with nothing saved it starts
            // empty, so RecentFiles is never null after construction.
            if (Properties.Settings.Default.RecentFilesData != null)
            {
                RecentFiles = new ObservableCollection<string>(Properties.Settings.Default.RecentFilesData.Cast<string>());
            }
            else
            {
                RecentFiles = new ObservableCollection<string>();
            }
        }

        private bool _isDebugMode;
        public bool IsDebugMode
        {
            get { return _isDebugMode; }
            set
            {
                if (_isDebugMode == value) return;

                _isDebugMode = value;
                RaisePropertyChanged("IsDebugMode");
            }
        }

        private string _currentFilePath;
        public string CurrentFilePath
        {
            get { return _currentFilePath; }
            set
            {
                // The static string.Equals compares ordinally and accepts null on either side.
                if (string.Equals(_currentFilePath, value)) return;

                _currentFilePath = value;

                RaisePropertyChanged(nameof(IsCurrentFileSet));
                RaisePropertyChanged("CurrentFilePath");

                // Clearing the path leaves both IsProjectCreated and RecentFiles untouched.
                if (_currentFilePath == null)
                    return;

                IsProjectCreated = true;

                // A path already in the list is moved rather than duplicated. Example: with 10
                // entries and a new path, the insert makes 11 and the last entry is removed.
                // Reopening a listed path keeps the count at 10 and puts that path first.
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

        public bool IsCurrentFileSet => !string.IsNullOrEmpty(CurrentFilePath);


        private bool _isProjectCreated;
        public bool IsProjectCreated
        {
            get { return _isProjectCreated; }
            set
            {
                if (_isProjectCreated == value) return;

                _isProjectCreated = value;

                RaisePropertyChanged(nameof(IsGeneralConfigEnabled));
                RaisePropertyChanged(nameof(IsAxisFunctionsEnabled));
                RaisePropertyChanged(nameof(IsExportSettingsEnabled));
                RaisePropertyChanged(nameof(IsSaveEnabled));
                RaisePropertyChanged("IsProjectCreated");
            }
        }

        public ObservableCollection<string> RecentFiles { get; }

        private void KsSubsystem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change of Started re-announces IsAxisFunctionsEnabled, but its value still comes
            // from IsProjectCreated alone.
            switch (e.PropertyName)
            {
                case nameof(ISubsystemInfo.Started):
                    RaisePropertyChanged(nameof(IsAxisFunctionsEnabled));
                    break;
            }
        }

        public bool IsGeneralConfigEnabled => IsProjectCreated;
        public bool IsAxisFunctionsEnabled => IsProjectCreated;
        public bool IsExportSettingsEnabled => IsProjectCreated;
        public bool IsSaveEnabled => IsProjectCreated;
    }
    /// <summary>
    /// None is the first member, so an unset field of this type is None. FunctionsVM uses None when
    /// a page flag is cleared.
    /// </summary>
    public enum MainFuntion
    {
        None,
        GeneralConfig,
        DeviceFunctions,
        ExportSettings,
        StartPage
    }
}
