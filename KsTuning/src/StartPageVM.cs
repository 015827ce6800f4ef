/*
 * View model behind the start page: it exposes the recent-project list and the new-project and
 * open-project commands. The recent list is rebuilt from ProjectState.RecentFiles whenever that
 * collection changes. Creating a new project follows a fixed order: an optional save prompt,
 * closing the current project, disconnecting EtherCAT if the subsystem is running, clearing
 * modules, subsystem config and cam objects, then initializing and flagging the new project.
 * Opening a project is handed entirely to the project loader.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using log4net;
using MvvmValidation;
using System.Collections.ObjectModel;
using System.Windows;
using KScope;

namespace KsTuning
{
    public class StartPageVM : ValidatableViewModel
    {
        public StartPageVM(IProjectState projectState,
            ISubsystemModel subsystem,
            IModulesResetter modulesReseter,
            IProjectSaver projectSaver,
            IProjectLoader projectLoader,
            ISubsystemConfig subsystemConfig,
            ICamObjectRepository camObjectRepository,
            IProgressWindow progressWindow,
            IProjectInitializer projectInitializer,
            IProjectCloser projectCloser,
            IExternalConnect externalConnect)
        {
            _subsystem = subsystem;
            _modulesResetter = modulesReseter;
            _projectSaver = projectSaver;
            _projectLoader = projectLoader;
            _subsystemConfig = subsystemConfig;
            _camObjectRepository = camObjectRepository;

            // ProjectState must be assigned before UpdateRecentInfos runs, because that method
            // reads its RecentFiles.
            ProjectState = projectState;
            UpdateRecentInfos();
            ProjectState.RecentFiles.CollectionChanged += (s, e) => UpdateRecentInfos();

            _progressWindow = progressWindow;
            _projectInitializer = projectInitializer;
            _projectCloser = projectCloser;
            _externalConnect = externalConnect;
        }

        /// <summary>
        /// Builds a new collection on each call instead of editing the old one. The display name is
        /// the file name without its extension, so "C:\p\axis1.kst" shows as "axis1".
        /// </summary>
        private void UpdateRecentInfos()
        {
            RecentInfos = new ObservableCollection<RecentInfo>(
                ProjectState.RecentFiles.Select(a => new RecentInfo(Path.GetFileNameWithoutExtension(a), a)));
        }

        private readonly ISubsystemModel _subsystem;
        private readonly IModulesResetter _modulesResetter;
        private readonly IProjectSaver _projectSaver;
        private readonly IProjectLoader _projectLoader;
        private readonly ISubsystemConfig _subsystemConfig;
        private readonly ICamObjectRepository _camObjectRepository;
        private readonly IProgressWindow _progressWindow;
        private readonly IProjectInitializer _projectInitializer;
        private readonly IProjectCloser _projectCloser;
        private readonly IExternalConnect _externalConnect;

        public IProjectState ProjectState { get; }

        private ObservableCollection<RecentInfo> _recentInfos;

        public ObservableCollection<RecentInfo> RecentInfos
        {
            get => _recentInfos;
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check;
                // each rebuild passes a new instance and therefore always raises PropertyChanged.
                if (Equals(_recentInfos, value))
                {
                    return;
                }

                _recentInfos = value;
                RaisePropertyChanged(nameof(RecentInfos));
            }
        }

        private RelayCommand _newProjectCmd;

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public RelayCommand NewProjectCommand => _newProjectCmd ?? (_newProjectCmd = new RelayCommand(
            async () =>
            {
                // The save prompt appears only when a project exists; cancelling it stops before
                // anything is closed.
                if (ProjectState.IsProjectCreated && _projectSaver.AskToSaveUnsavedChanges() == CancelAction.True)
                {
                    return;
                }
                // Closing runs before the EtherCAT check, so if the disconnect is declined or
                // fails, the command returns with the previous project already closed.
                _projectCloser.CloseProject();

                if (_subsystem.Started)
                {
                    if (!await DisconnectEtherCAT())
                    {
                        return;
                    }
                }

                // The modules, subsystem config and cam objects are reset before InitProject, so
                // the new project starts from defaults.
                _modulesResetter.Clear();
                _subsystemConfig.SetToDefaultValues();
                _camObjectRepository.Clear();

                _projectInitializer.InitProject(null, false);
                ProjectState.IsProjectCreated = true;

                // Other clients are notified only while an EtherCAT connection exists.
                if (_subsystem.IsEcatConnectionExists)
                {
                    _externalConnect.OnAxesIoModulesCreatedByOtherOrOpcua();
                }

                Locator.ToastMessageShower.ShowToastMessage(string.Format(LAN.TUNING_CREATED_SUCCESS, LAN.TUNING_CONFIGURATION_DEFAULT_PROJECT_NAME), MessageDuration.Medium);
            }));

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true only when the user answers Yes and StopAsync completes without throwing. A
        /// KsException reports its translated error; any other exception reports its Message.
        /// </summary>
        private async Task<bool> DisconnectEtherCAT()
        {
            if (KMessageBox.Show(Locator.MainWindow, LAN.DISCONNECT_AND_CREATE_NEW, MessageBoxButton.YesNo) != MessageBoxResult.Yes) return false;

            var disconnectError = "";
            
            // Disposing the progress window closes it after the stop attempt, whether or not it
            // threw, and before any error box appears.
            using (_progressWindow.Show(LAN.DISCONNECTING_FROM_KINGSTAR))
            {
                try
                {
                    await _subsystem.StopAsync();
                }
                catch (KsException ksex)
                {
                    _logger.Error(ksex.ToString());
                    disconnectError = ksex.Error.ToTranslationWithOriginalValue();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                    disconnectError = ex.Message;
                }
            }

            // An empty error string means the stop succeeded.
            if (!string.IsNullOrEmpty(disconnectError))
            {
                MessageBox.Show($"Unable to disconnect the EtherCAT connection. {disconnectError}");

                return false;
            }

            return true;
        }

        private RelayCommand _openTuningCmd;

        /// <summary>
        /// Shows the loader's file dialog; any save prompt is left to the loader.
        /// </summary>
        public RelayCommand OpenTuningCommand => _openTuningCmd ?? (_openTuningCmd = new RelayCommand(
            async () =>
            {
                await _projectLoader.OpenKstFile_WithDialog();
            }));
    }

    /// <summary>
    /// Pairs a display name with a full path; the start page binds one of these to each recent-file
    /// button.
    /// </summary>
    public class RecentInfo
    {
        public RecentInfo(string name, string path)
        {
            FileName = name;
            FilePath = path;
        }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
