/*
 * Backs the save-project dialog: it validates a project name and a parent location, and derives
 * the project folder and the .kst file path from them. Each input setter raises change
 * notifications for the derived properties and then revalidates. The OK button is enabled only
 * when a name is entered and no rule fails. When the dialog closes, a cancel clears both inputs,
 * while OK stores the location as the settings' LastSaveAsDir.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using MvvmValidation;
using System;
using System.IO;

namespace KsTuning {
    public class SaveProjectDialogueVM : ValidatableViewModel {
        private string _projectNameInput;
        private string _locationInput;

        public SaveProjectDialogueVM(string currentProjectDirectory) {

            // The initial location comes from GetLocation. The rules are added afterwards, and the
            // ValidateAll at the end runs them once all of them exist.
            this.LocationInput = this.GetLocation(currentProjectDirectory);

            // An empty name passes this rule and is blocked by IsOkButtonEnabled instead. A name
            // with invalid file-name characters fails, as does a name whose folder already exists;
            // for example, location C:\Work with name Demo fails when C:\Work\Demo exists.
            base.Validator.AddRule(nameof(this.ProjectNameInput),
                () => {
                    if (string.IsNullOrEmpty(this.ProjectNameInput)) {
                        return new RuleResult();
                    }

                    var invalidFileNameSpecialCharIndex = this.ProjectNameInput.IndexOfAny(Path.GetInvalidFileNameChars());
                    if (invalidFileNameSpecialCharIndex >= 0) {
                        return RuleResultHelper.CreateResult(LAN.INVALIDE_PROJECT_NAME);
                    }

                    return !Directory.Exists(this.ProjectDir)
                        ? new RuleResult()
                        : RuleResultHelper.CreateResult(LAN.SPECIFIED_PATH_EXISTS);
                });

            // An empty location fails the not-empty assertion; otherwise the folder must already
            // exist.
            base.Validator.AddRule(nameof(this.LocationInput),
                () => {
                    if (string.IsNullOrEmpty(this.LocationInput)) {
                        return RuleResultHelper.AssertNotNullOrEmpty(this.LocationInput);
                    }

                    return Directory.Exists(this.LocationInput)
                        ? new RuleResult()
                        : RuleResultHelper.CreateResult(LAN.LOCATION_IS_INVALID_OR_NOT_FOUND);
                });

            base.Validator.ValidateAll();
        }

        internal void OnDialogueClosing(bool isOkPressed) {
            if (!isOkPressed) {
                this.ProjectNameInput = null;
                this.LocationInput = null;
                return;
            }

            App.SettingsManager.Settings.LastSaveAsDir = this.LocationInput;
        }

        public string ProjectNameInput {
            get {
                return this._projectNameInput;
            }
            set {
                // The ordinal comparison returns early on an unchanged value, which skips the
                // notifications and the revalidation.
                if (string.Equals(this._projectNameInput, value, StringComparison.Ordinal)) {
                    return;
                }

                this._projectNameInput = value;

                this.RaisePropertyChanged(() => this.ProjectFilePath);
                this.RaisePropertyChanged(() => this.ProjectDir);
                this.RaisePropertyChanged(() => this.IsOkButtonEnabled);
                this.RaisePropertyChanged(() => this.ProjectNameInput);

                base.Validator.ValidateAll();
            }
        }

        public string LocationInput {
            get => this._locationInput;
            set {
                if (string.Equals(this._locationInput, value, StringComparison.Ordinal)) {
                    return;
                }

                this._locationInput = value;

                this.RaisePropertyChanged(() => this.ProjectFilePath);
                this.RaisePropertyChanged(() => this.ProjectDir);
                this.RaisePropertyChanged(() => this.LocationInput);

                base.Validator.ValidateAll();
            }
        }

        public string ProjectFilePath {
            get {
                // Validation runs inside the getter, so the result reflects the current inputs.
                // For example, location C:\Work and name Demo give C:\Work\Demo\Demo.kst, while an
                // empty name or any error gives null.
                base.Validator.ValidateAll();
                return !string.IsNullOrEmpty(this.ProjectNameInput) && !base.HasErrors
                    ? Path.Combine(new DirectoryInfo(this.LocationInput).FullName, ProjectNameInput, $"{this.ProjectNameInput}.kst")
                    : null;
            }
        }
        public string ProjectDir => Path.Combine(this.LocationInput, this.ProjectNameInput);

        public bool IsOkButtonEnabled => !string.IsNullOrEmpty(this.ProjectNameInput) && !base.HasErrors;

        /// <summary>
        /// Overrides the base hook so that the OK button's enabled state is re-read when
        /// validation-dependent properties are refreshed.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged() {
            base.RaisePropertyChanged(() => this.IsOkButtonEnabled);
        }

        /// <summary>
        /// Picks a start location in this order: the parent of the current project directory, then
        /// LastSaveAsDir if that folder still exists, then a folder under the user's Personal
        /// folder, created when missing. For example, C:\Work\Demo yields C:\Work. An empty result
        /// makes the location rule fail.
        /// </summary>
        private string GetLocation(string currentProjectDirectory) {
            if (currentProjectDirectory != null) {
                var parent = Directory.GetParent(currentProjectDirectory);
                if (parent != null) {
                    return parent.ToString();
                }
            }

            if (!string.IsNullOrEmpty(App.SettingsManager.Settings.LastSaveAsDir)
                && Directory.Exists(App.SettingsManager.Settings.LastSaveAsDir)) {
                return App.SettingsManager.Settings.LastSaveAsDir;
            }

            var defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), LAN.KINGSTAR_CONFIGURATION_TOOL);
            try {
                if (!Directory.Exists(defaultPath)) {
                    Directory.CreateDirectory(defaultPath);
                }
            }
            catch (Exception) {
                //user can not create project in current folder, leave the path to empty
                return "";
            }
            return defaultPath;
        }
    }
}
