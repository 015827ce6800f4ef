/*
 * View model for the save-database dialog. A folder name and a parent location are validated on
 * each change and combine into DBDirPath and ESIDBPath. The rules reject invalid file-name
 * characters, a target folder that already exists, and an empty or missing location. The initial
 * location comes first from the current database, then from the last saved location, then from the
 * default folder.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
	public class SaveDBDialogueVM : ValidatableViewModelBase
	{
		public SaveDBDialogueVM(string currentDBDirectory)
		{
			LocationInput = GetLocation(currentDBDirectory);
			// An empty name passes this rule. IsOkButtonEnabled and ESIDBPath separately require a
			// name.
			Validator.AddRule("DBDirNameInput", () => {
				if (string.IsNullOrEmpty(DBDirNameInput))
					return new MvvmValidation.RuleResult();
				if (DBDirNameInput.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
					return RuleResultHelper.CreateResult(LAN.INVALIDE_PROJECT_NAME);
				if (Directory.Exists(DBDirPath))
					return RuleResultHelper.CreateResult(LAN.SPECIFIED_PATH_EXISTS);
				return new MvvmValidation.RuleResult();
			});
			Validator.AddRule("LocationInput", () => {
				if (string.IsNullOrEmpty(LocationInput))
					return RuleResultHelper.AssertNotNullOrEmpty(LocationInput);
				if (!Directory.Exists(LocationInput))
					return RuleResultHelper.CreateResult(LAN.LOCATION_IS_INVALID_OR_NOT_FOUND);
				return new MvvmValidation.RuleResult();
			});
			Validator.ValidateAll();
		}

		internal void OnDialogueClosing(bool isOkPressed)
		{
			// On cancel both inputs are cleared, so callers reading them afterwards get null. On
			// OK the location is stored for the next dialog.
			if (!isOkPressed) {
				DBDirNameInput = null;
				LocationInput = null;
				return;
			}
			App.SettingsManager.Settings.lastSaveAsDir = LocationInput;
		}

		string _dbDirNameInput;
		public string DBDirNameInput
		{
			get => _dbDirNameInput;
			set
			{
				if (string.Equals(_dbDirNameInput, value))
					return;
				_dbDirNameInput = value;
				RaisePropertyChanged(nameof(ESIDBPath));
				RaisePropertyChanged(nameof(DBDirPath));
				RaisePropertyChanged(nameof(IsOkButtonEnabled));
				RaisePropertyChanged(nameof(DBDirNameInput));
				Validator.ValidateAll();
			}
		}

		string _locationInput;
		public string LocationInput
		{
			get => _locationInput; set {
				if (string.Equals(_locationInput, value))
					return;
				_locationInput = value;
				RaisePropertyChanged(nameof(ESIDBPath));
				RaisePropertyChanged(nameof(DBDirPath));
				RaisePropertyChanged(nameof(LocationInput));
				Validator.ValidateAll();
			}
		}

		public string ESIDBPath
		{
			get {
				// Validation runs again on each read, so a folder created since the last edit is
				// caught. For example, location C:\Db and name Line1 give
				// C:\Db\Line1\Database.esidb.
				Validator.ValidateAll();
				if (string.IsNullOrEmpty(DBDirNameInput) || HasErrors)
					return null;
				var esidbDirectory = new DirectoryInfo(LocationInput);
				return Path.Combine(esidbDirectory.FullName, DBDirNameInput, "Database.esidb");
			}
		}

		public string DBDirPath => Path.Combine(LocationInput, DBDirNameInput);

		public bool IsOkButtonEnabled => !string.IsNullOrEmpty(DBDirNameInput) && !HasErrors;

		public override void RaiseValidationDepedentPropertiesChanged()
		{
			RaisePropertyChanged(nameof(IsOkButtonEnabled));
		}
		/// <summary>
		/// The parent of the current database directory comes first; for example, C:\Db\Line1 gives
		/// C:\Db. Next is a last save location that still exists. Last is the default folder,
		/// created if needed, or an empty string when creating it throws.
		/// </summary>
		string GetLocation(string currentDBDirectory) {
			if (currentDBDirectory != null) {
				var parent = Directory.GetParent(currentDBDirectory);
				if (parent != null)
					return parent.ToString();
			}
			if (!string.IsNullOrEmpty(App.SettingsManager.Settings.lastSaveAsDir)
				&& Directory.Exists(App.SettingsManager.Settings.lastSaveAsDir))
					return App.SettingsManager.Settings.lastSaveAsDir;
			
			var directory = ESIBase.DBPaths.DEFAULT_ESI_DATABASES_DIR;
			try {
				if (!Directory.Exists(directory))
					Directory.CreateDirectory(directory);
			} catch (Exception) {
				return "";
			}
			return directory;
		}
	}
}
