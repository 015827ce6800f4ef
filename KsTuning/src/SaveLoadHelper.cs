/*
 * Saves and opens project files for the tuning UI. Saving serializes the current state through
 * IDataGenerator and records the path in the GUI core. Opening first snapshots the current state
 * and loads the file into the subsystem config, and may download connection settings and stop the
 * subsystem. It then applies module data through device matching when the subsystem is running, or
 * through a direct load when it is not. If the user declines a step, the snapshot is reloaded so
 * the config returns to its earlier state.
 */
using RennoLix.KINGSTAR.TuningCore;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;

using KsLanguage;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    public class SaveLoadHelper : ISaveLoadHelper
    {
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These dependencies are set once in the constructor and never replaced.
        /// </summary>
        private ISlaves _slaves;
        private ViewModel.FunctionsVM _functionsVM;
        private IClassSubsystem _subsystem;
        private ISubsystemConfig _subsystemConfig;
        private SubsystemUI _subsystemUI;
        private IDataGenerator _dataGenerator;
        private ViewModel.IGuiCore _guiCore;
        private IDataLoader _dataLoader;
        private ISubsystemDownloader _subsystemDonwloader;

        public SaveLoadHelper(ISlaves slaves,
            ViewModel.IGuiCore core,
            ViewModel.FunctionsVM functionsVM,
            IClassSubsystem subsystem,
            ISubsystemConfig subsystemConfig,
            SubsystemUI subsystemUI,
            IDataGenerator dataGenerator,
            IDataLoader dataLoader,
            ISubsystemDownloader subsystemDonwloader)
        {
            _slaves = slaves;
            _functionsVM = functionsVM;
            _subsystem = subsystem;
            _subsystemConfig = subsystemConfig;
            _subsystemUI = subsystemUI;
            _dataGenerator = dataGenerator;
            _guiCore = core;
            _dataLoader = dataLoader;
            _subsystemDonwloader = subsystemDonwloader;
        }

        /// <summary>
        /// The dialog filter takes the form "description (ext)|*ext", built once from the localized
        /// file description and SubsystemData.Extension, and both file dialogs use it.
        /// </summary>
        private static readonly string FILE_FILTER = string.Format("{0} ({1})|*{2}",
               LAN.KINGSTAR_TUNING_PROJECT_FILE,
               SubsystemData.Extension,
               SubsystemData.Extension);

        public void Save_WithDialog()
        {
            // With no file yet, saving falls through to Save As so the user picks a path.
            if (_guiCore.CurrentFilePath == null)
            {
                SaveAs_WithDialog();
                return;
            }

            saveToFileCore(_guiCore.CurrentFilePath);
        }

        public void SaveAs_WithDialog()
        {
            // The suggested name is the current file's name without its extension, or a localized
            // default name for a new project.
            var dlg = createSaveFileDialogue(
                _guiCore.CurrentFilePath == null ? LAN.TUNING_CONFIGURATION_DEFAULT_PROJECT_NAME : Path.GetFileNameWithoutExtension(_guiCore.CurrentFilePath));

            var ret = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, and only true saves; false or null leaves
            // everything unchanged.
            if (ret == true)
            {
                saveToFileCore(dlg.FileName);
            }
        }

        /// <summary>
        /// Returns CancelAction.Yes only when the user picks Cancel in the prompt, telling the
        /// caller to abort; every other path returns No.
        /// </summary>
        public CancelAction SaveUnsavedChanges()
        {
            // A created project that was never saved always prompts, since there is no file to
            // compare against.
            if (_guiCore.IsProjectCreated && !(_guiCore.IsCurrentFileSet))
            {
                string currentSettings = _dataGenerator.CreateSubsystemData().ToString();
                return saveIfUserWant(currentSettings);
            }
            else if (_guiCore.IsCurrentFileSet)
            {
                string currentSettings = _dataGenerator.CreateSubsystemData().ToString();
                // Change detection is an exact text comparison between the serialized current
                // state and the file, so any difference in the text counts as unsaved.
                string settingFromFile = File.ReadAllText(_guiCore.CurrentFilePath);
                if (currentSettings != settingFromFile)
                {
                    return saveIfUserWant(currentSettings);
                }
                else
                {
                    return CancelAction.No;
                }
            }

            return CancelAction.No;
        }

        private static Microsoft.Win32.SaveFileDialog createSaveFileDialogue(string fileName)
        {
            var dlg = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = fileName,
                DefaultExt = SubsystemData.Extension,
                Filter = FILE_FILTER
            };
            return dlg;
        }

        private CancelAction saveIfUserWant(string currentSettings)
        {
            string text = _guiCore.IsCurrentFileSet ?
                string.Format(LAN.SAVE_CHANGE_TO_FILE, Path.GetFileName(_guiCore.CurrentFilePath)) : LAN.SAVE_CURRENT_CONFIG;
            var ret = KMessageBox.Show(Locator.MainWindow, text, MessageBoxButton.YesNoCancel);
            if (ret == MessageBoxResult.Yes)
            {
                if (_guiCore.IsCurrentFileSet)
                {
                    // The already serialized text is written straight to the file instead of going
                    // through saveToFileCore, so no toast is shown.
                    File.WriteAllText(_guiCore.CurrentFilePath, currentSettings);
                }
                else
                {
                    // For a project without a file, answering Yes goes through the Save As dialog.
                    SaveAs_WithDialog();
                }
            }
            // Yes and No both let the caller's action continue, and only Cancel stops it.
            if (ret == MessageBoxResult.Cancel)
            {
                return CancelAction.Yes;
            }
            else
            {
                return CancelAction.No;
            }
        }

        private void saveToFileCore(string filePath)
        {
            try
            {
                var subsystemData = _dataGenerator.CreateSubsystemData();
                subsystemData.Save(filePath);

                // The path is recorded only after Save succeeds, so a failed save keeps the
                // previous current file.
                _guiCore.CurrentFilePath = filePath;

                Locator.MainWindow.ShowToastMessage(string.Format(LAN.SAVE_FILE_SUCCESS, Path.GetFileNameWithoutExtension(filePath)));
            }
            catch (Exception e)
            {
                // Failures are logged and shown to the user but not rethrown.
                _logger.Error(e.ToString());
                KMessageBox.Show(Locator.MainWindow, string.Format(LAN.SAVE_FILE_FAILED, Path.GetFileName(filePath)));
            }
        }

        public async Task OpenFile_WithDialog()
        {
            var fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = FILE_FILTER;
            var ret = fileDialog.ShowDialog();
            bool bConfirm = true;
            // Comparing the nullable result with true treats both false and null as a cancel.
            if (ret != bConfirm)
            {
                return;
            }
            await OpenFileCore(fileDialog.FileName);
        }

        public async Task OpenFileCore(string filePath)
        {
            try
            {
                // This snapshot of the current state is reloaded into the config when a later step
                // is cancelled, so the earlier settings come back.
                SubsystemData subsystemDataBackup = _dataGenerator.CreateSubsystemData();

                var fileData = SubsystemData.Load(filePath);

                // For subsystem download or compare
                _dataLoader.LoadData(_subsystemConfig, fileData);

                // False means the user declined the connection-settings download, so the snapshot
                // is reloaded and the open is reported as cancelled.
                var ret = await downloadConnectionSettings();
                if (!ret)
                {
                    _dataLoader.LoadData(_subsystemConfig, subsystemDataBackup);
                    KMessageBox.Show(Locator.MainWindow, LAN.OPEN_FILE_CANCELED);
                    return;
                }

                // While the subsystem runs, the file's module data goes through device matching,
                // which asks the user about downloading. When it sets bSet, the snapshot is
                // restored and the open counts as cancelled.
                if (_subsystem.Started)
                {
                    // fileData is for compare and download
                    bool bSet;
                    DeviceMatchingTrigger.DeviceMatchingAndApplyData(out bSet, new ModulesData(fileData), _slaves, DownloadBehavior.AskUser, DeviceMatchingTriggerSource.OpenFile);
                    if (bSet)
                    {
                        _dataLoader.LoadData(_subsystemConfig, subsystemDataBackup);
                        KMessageBox.Show(Locator.MainWindow, LAN.OPEN_FILE_CANCELED);
                        return;
                    }
                }
                else
                {
                    // When the subsystem is stopped, the slaves are first reset to match the
                    // online devices, and the file data is then loaded with automatic download.
                    _slaves.ResetAllByOnlineDevices(false);
                    _slaves.Load(new ModulesData(fileData), DownloadBehavior.Auto);
                }

                _guiCore.CurrentFilePath = filePath;
                _functionsVM.IsDeviceFunctionsSelected = true;

                Locator.MainWindow.ShowToastMessage(string.Format(LAN.OPEN_FILE_SUCCESS, Path.GetFileNameWithoutExtension(filePath)));
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                // Hides any progress dialog that downloadConnectionSettings left open if it threw
                // partway through.
                Progress.HideProgressDialog();
                KMessageBox.Show(Locator.MainWindow, string.Format(LAN.EORROR_OCCURRED_WHEN_OPEN_FILE, Path.GetFileName(filePath)));
                KMessageBox.Show(Locator.MainWindow, e.ToString());
            }
        }

        private async Task<bool> downloadConnectionSettings()
        {
            // When IsDiff is false there is nothing to download, and opening continues.
            if (!_subsystemUI.IsDiff)
            {
                return true;
            }

            // just download settings to *.ksc
            if (!_subsystem.Started)
            {
                _subsystemDonwloader.DownlaodSettings();
                return true;
            }

            // A running subsystem is stopped before the download, so the user must confirm in this
            // dialog, and any result other than true returns false.
            var win = new ConnectionStatusDownload();
            Locator.MainWindow.OwnWindow(win);
            var ret = win.ShowDialog();
            bool bConfirm = true;
            if (ret != bConfirm)
            {
                return false;
            }

            Progress.ShowProgressDialog(LAN.DISCONNECTING_FROM_KINGSTAR);
            // Powered axes are switched off one at a time before StopAsync, and the settings are
            // downloaded only after the subsystem has stopped.
            foreach (var axis in _slaves.GetOnlineAxes())
            {
                if (axis.PowerOn)
                {
                    await axis.PowerAsync2(false, false, false);
                }
            }
            await _subsystem.StopAsync();
            _subsystemDonwloader.DownlaodSettings();
            Progress.HideProgressDialog();

            return true;
        }
    }
}
