using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Utility class for saving the current project to disk.
    /// </summary>
    public class ProjectSaver : IProjectSaver
    {
        /// <summary>
        /// Kingstar 项目文件的过滤器规则
        /// </summary>
        public static readonly string FILE_FILTER = LAN.KINGSTAR_TUNING_PROJECT_FILE + " (.kst)|*.kst";

        /// <summary>
        /// Logger named after this class, resolved once per type.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IDataGenerator _dataGenerator;

        private readonly IProjectState _projectState;

        private readonly IProjectDirtyMarker _projectDirtyMarker;

        private readonly ISaveProjectDialogueService _saveProjectDialogueService;

        private readonly IToastMessageShower _toastMessageShower;

        private readonly IKMessageBoxService _kMessageBoxService;

        public ProjectSaver(
            IProjectState projectState,
            IDataGenerator dataGenerator,
            IProjectDirtyMarker projectDirtyMarker,
            ISaveProjectDialogueService saveProjectDialogueService,
            IKMessageBoxService kMessageBoxService,
            IToastMessageShower toastMessageShower)
        {
            _dataGenerator = dataGenerator;
            _projectState = projectState;
            _projectDirtyMarker = projectDirtyMarker;
            _saveProjectDialogueService = saveProjectDialogueService;
            _kMessageBoxService = kMessageBoxService;
            _toastMessageShower = toastMessageShower;
        }

        /// <summary>
        /// Save the current project. If the file is not saved before, prompt a file dialogue.
        /// </summary>
        public void SaveKst_WithDialog()
        {
            // A null path means the project has never been saved, so the user is asked where to
            // save it.
            if (_projectState.CurrentProjectFilePath == null)
            {
                SaveKstAs_WithDialog();
            }
            else
            {
                saveToFolderCore(_projectState.CurrentProjectFilePath);
            }
        }

        /// <summary>
        /// Save the current project as a new file. Ask for folder and file name.
        /// </summary>
        public void SaveKstAs_WithDialog()
        {
            string selectedFolder;
            try
            {
                // The dialogue opens in the current project's folder; any exception is logged and
                // shown, and nothing is saved.
                selectedFolder = _saveProjectDialogueService.ShowDialogue(_projectState.CurrentProjectDirectoryPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                _kMessageBoxService.ShowDialogue(ex.ToString());
                return;
            }

            // Null or empty means the user cancelled the dialogue.
            if (!string.IsNullOrEmpty(selectedFolder))
            {
                saveToFolderCore(selectedFolder);
            }
        }

        /// <summary>
        /// When app is closing, or loading new project, check whether
        /// there are unsaved changes; If there's, prompt a dialogue
        /// to ask if user wants to save unsaved changes.
        /// </summary>
        /// <returns>CancelAction.True means user cancel the operation
        ///          CancelAction.False means continue the following operations
        /// </returns>
        public CancelAction AskToSaveUnsavedChanges()
        {
            // A new project always prompts, even if the dirty marker is clear.
            if (_projectState.IsNewlyCreatedProject)
            {
                // 提示用户保存
                // new file => (pop-up) save file dialogue
                return saveIfUserWant();
            }
            else if (_projectState.IsCurrentProjectFileEverSaved)
            {
                // Has saved file before
                if (_projectDirtyMarker.IsDirty)
                {
                    // pop-up "save to xxx?" for user to decide
                    return saveIfUserWant();
                }
                else
                {
                    // no changes
                    return CancelAction.False;
                }
            }
            else
            {
                // A project that is neither new nor saved before needs no prompt.
                return CancelAction.False;
            }
        }

        // Pop-up: save to "xxx.kst" dialogue, or save current project dialogue
        // If user chooses yes, save to file;
        // If user chooses no, return Continue
        // If user chooses cancel or close the dialogue, return Cancel;
        private CancelAction saveIfUserWant()
        {
            string msg = _projectState.IsCurrentProjectFileEverSaved
                ? string.Format(LAN.SAVE_CHANGE_TO_FILE, Path.GetFileName(_projectState.CurrentProjectFilePath))
                : LAN.SAVE_CURRENT_CONFIG;

            // Yes saves, No continues without saving, and Cancel or closing the dialogue stops the
            // pending operation.
            MessageBoxResult userWant = _kMessageBoxService.ShowDialogue(msg, MessageBoxButton.YesNoCancel);

            if (userWant == MessageBoxResult.Yes)
            {
                // Save current project to old file
                if (_projectState.IsCurrentProjectFileEverSaved)
                {
                    // This direct save bypasses saveToFolderCore, so the dirty flag and the toast
                    // are not updated and exceptions are not caught here.
                    SubsystemDataSaver.Save(_dataGenerator.ToSubsystemData(), _projectState.CurrentProjectFilePath);
                }
                else
                {
                    // Save as new file
                    SaveKstAs_WithDialog();

                    // A path that is still null means nothing was saved, so the pending operation stops.
                    if (_projectState.CurrentProjectFilePath == null)
                    {
                        return CancelAction.True;
                    }
                }
            }

            return userWant == MessageBoxResult.Cancel
                ? CancelAction.True
                : CancelAction.False;
        }

        // 保存当前项目配置到指定的 kst 文件
        // projectFolder 是指定的 kst 文件
        private void saveToFolderCore(string projectFilePath)
        {
            try
            {
                SubsystemDataSaver.Save(_dataGenerator.ToSubsystemData(), projectFilePath);
                // The path is recorded only after the write succeeds, so a failed save keeps the
                // previous path.
                _projectState.CurrentProjectFilePath = projectFilePath;

                // Configs saved to file
                _toastMessageShower.ShowToastMessage(string.Format(LAN.SAVE_FILE_SUCCESS, Path.GetFileNameWithoutExtension(projectFilePath)), MessageDuration.Short);
                // The dirty flag is cleared last, only when every step above succeeded.
                _projectDirtyMarker.SetDrityState(false);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                _kMessageBoxService.ShowDialogue(string.Format(LAN.SAVE_FILE_FAILED, Path.GetFileName(projectFilePath)));
            }
        }
    }
}
