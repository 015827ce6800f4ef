/*
 * Backs the start page. It mirrors GuiCore.RecentFiles as display entries and offers commands to
 * begin a new tuning project or to open one through ISaveLoadHelper. The new-project command may
 * first save pending changes and disconnect a running subsystem. It then resets the slaves and the
 * subsystem configuration to defaults and switches FunctionsVM to general configuration.
 */
using System.Collections.ObjectModel;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using GalaSoft.MvvmLight.Command;
using KsLanguage;
using System.Windows;
using System.IO;

namespace KsTuning.ViewModel
{
    public class StartPageVM : ValidatableViewModelBase
    {
        private FunctionsVM _functionsVM;
        private IClassSubsystem _subsystem;
        private ISlaves _slaves;
        private ISaveLoadHelper _saveLoadHelper;
        private ISubsystemConfig _subsystemConfig;
        public StartPageVM(IGuiCore coreVM, FunctionsVM functionsVM, IClassSubsystem subsystem, ISlaves slaves, ISaveLoadHelper saveLoadHelper, ISubsystemConfig subsystemConfig)
        {
            _functionsVM = functionsVM;
            _subsystem = subsystem;
            _slaves = slaves;
            _saveLoadHelper = saveLoadHelper;
            _subsystemConfig = subsystemConfig;

            GuiCore = coreVM;
            UpdateRecentInfos();
            // The whole list is rebuilt on every change to the recent-file collection, so adds,
            // moves and removals all reach RecentInfos.
            GuiCore.RecentFiles.CollectionChanged += (s, e) => UpdateRecentInfos();
        }

        private void UpdateRecentInfos()
        {
            // Each entry pairs the bare file name with the full path; for a path ending in
            // motor.cfg, the name shown is motor.
            RecentInfos = new ObservableCollection<RecentInfo>(GuiCore.RecentFiles.Select(d => new RecentInfo(Path.GetFileNameWithoutExtension(d), d)));
        }

        public IGuiCore GuiCore { get; }

        private ObservableCollection<RecentInfo> _recentInfos;
        public ObservableCollection<RecentInfo> RecentInfos
        {
            get { return _recentInfos; }
            set
            {
                // Equals here compares references. UpdateRecentInfos always builds a new
                // collection, so each rebuild raises a change.
                if (Equals(_recentInfos, value)) return;

                _recentInfos = value;
                RaisePropertyChanged();
            }
        }
        private RelayCommand _newTuningCmd;
        public RelayCommand NewTuningCommand
        {
            get
            {
                // The command is created once, on first read, and then reused.
                return _newTuningCmd ??
                    (_newTuningCmd = new RelayCommand(
                     async () =>
                     {
                         if (GuiCore.IsProjectCreated)
                         {
                             // A CancelAction.Yes result from the save prompt ends the command
                             // with nothing reset.
                             if (_saveLoadHelper.SaveUnsavedChanges() == CancelAction.Yes)
                                 return;
                         }

                         if (_subsystem.Started)
                         {
                             // Answering No keeps the running subsystem and the current project.
                             if (KMessageBox.Show(Locator.MainWindow, LAN.DISCONNECT_AND_CREATE_NEW, MessageBoxButton.YesNo) == MessageBoxResult.No)
                                 return;

                             Progress.ShowProgressDialog(LAN.DISCONNECTING_FROM_KINGSTAR, WindowStartupLocation.CenterOwner);
                             await _subsystem.StopAsync();
                             Progress.HideProgressDialog();
                             _slaves.ResetAllByOnlineDevices(true);
                         }

                         // IsProjectCreated is set explicitly because assigning a null
                         // CurrentFilePath returns before it would mark the project as created.
                         // The null path also leaves the recent-file list as it was.
                         GuiCore.IsProjectCreated = true;
                         GuiCore.CurrentFilePath = null;
                         _slaves.ResetAllByOnlineDevices(false);
                         _subsystemConfig.SetToDefaultValues();
                         _functionsVM.IsGeneralConfigSelected = true;
                         Locator.MainWindow.ShowToastMessage(string.Format(LAN.TUNING_CREATED_SUCCESS, LAN.TUNING_CONFIGURATION_DEFAULT_PROJECT_NAME));
                     }));
            }
        }

        private RelayCommand _openTuningCmd;
        public RelayCommand OpenTuningCommand
        {
            get
            {
                return _openTuningCmd ??
                    (_openTuningCmd = new RelayCommand(
                     async () =>
                     {
                         await _saveLoadHelper.OpenFile_WithDialog();
                     }));
            }
        }
    }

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
