using System;
using System.ComponentModel;
using System.IO;
using RennoLix.KINGSTAR.AppCore;
using La = KsLanguage.LAN;
using GalaSoft.MvvmLight.Command;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Holds the settings as editable strings, validates them, and writes them back to the format
    /// manager and log settings only in ApplyChange.
    /// </summary>
    public class SettingsDialogueVM : ValidatableViewModelBase
    {
        private readonly ILogFormatManager _logFormatManager;
        private readonly LogSettings _logSettings;
        private readonly ILogControllerContainer _logController;
        private readonly ISettingsManager<KingStarAnalysisConsoleSettings> _settingsManager;

        #region Constructor
        /// <summary>
        /// Instantiates a new instance of this class
        /// </summary>
        /// <param name="logFormatManager"></param>
        /// <param name="logSettings"></param>
        /// <param name="logController"></param>
        /// <param name="settingsManager"></param>
        public SettingsDialogueVM(ILogFormatManager logFormatManager, LogSettings logSettings, ILogControllerContainer logController, ISettingsManager<KingStarAnalysisConsoleSettings> settingsManager)
        {
            _logFormatManager = logFormatManager;
            _logSettings = logSettings;
            _logController = logController;
            _settingsManager = settingsManager;
            // Initialize runs before the rules below are added, so the values it sets are not
            // checked by any of these rules at that point.
            Initialize();
            // These subscriptions keep IsSavingMessages current while either log is saving.
            _logController.StandardLogController.PropertyChanged += LogController_PropertyChanged;
            _logController.TraceLogController.PropertyChanged += LogController_PropertyChanged;

            // Decimal places must parse to an integer between 0 and 10; text that does not parse
            // gives null and fails the rule.
            Validator.AddRule(
                nameof(DecimalPlacesInput),
                () => RuleResultHelper.AssertBetween_andNotNull(
                    DecimalPlacesInputVal,
                    min: 0,
                    max: 10));

            // An empty location fails the not-empty check. A location that does not exist is
            // reported as invalid. An existing directory must also allow writing files.
            Validator.AddRule(
                nameof(LocationInput),
                () => !string.IsNullOrEmpty(LocationInput)
                          ? !Directory.Exists(LocationInput)
                                ? RuleResultHelper.CreateResult(La.LOCATION_IS_INVALID_OR_NOT_FOUND)
                                : FileHelper.HasWritePermission(LocationInput)
                                    ? new MvvmValidation.RuleResult()
                                    : RuleResultHelper.CreateResult(La.UNABLE_TO_WRITE_FILES_TO_THIS_LOCATION)
                          : RuleResultHelper.AssertNotNullOrEmpty(LocationInput));

            // The file size limit must parse to a number between 0.2 and 100 MB.
            Validator.AddRule(
                nameof(FileSizeLimitInMbInput),
                () => RuleResultHelper.AssertBetween_andNotNull(
                    FileSizeLimitInMbInputVal,
                    min: 0.2,
                    max: 100));

            // Any integer passes. The value 0 means no limit: it is stored as null in ApplyChange.
            Validator.AddRule(
                nameof(FileCountLimitInput),
                () => RuleResultHelper.AssertNotNull(FileCountLimitInputVal));
        }

        #endregion

        #region Init

        /// <summary>
        /// Reloads every input from the current settings. It creates a new TimeFormatSetterVM each
        /// time, so unapplied edits are dropped.
        /// </summary>
        public void Initialize()
        {
            TimeFormatSetterVM = new TimeFormatSetterVM(_logFormatManager.TimeFormatInfo);
            DecimalPlacesInput = _logFormatManager.DecimalPlaces.ToString();

            LocationInput = _logSettings.Directory;
            FileSizeLimitInMbInput = _logSettings.FileSizeLimitInMB.ToPureDigits();
            // A null limit, meaning no limit, is shown as "0".
            FileCountLimitInput = _logSettings.FileCountLimit != null ? _logSettings.FileCountLimit.Value.ToString() : "0";
        }
        #endregion

        #region Validation
        public bool HasInputErrors => HasErrors;

        /// <summary>
        /// Runs after each validation, which each input's setter starts: OK and Apply ask again whether they can act.
        /// </summary>
        public override void OnValidated()
        {
            OkCommand.RaiseCanExecuteChanged();
            ApplyCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region Settings
        /// <summary>
        /// Gets and sets a <see cref="TimeFormatSetterVM"/> for the format of the time with the log entries
        /// </summary>
        public TimeFormatSetterVM TimeFormatSetterVM
        {
            get => _timeFormatSetterVM;
            private set
            {
                if (Equals(_timeFormatSetterVM, value)) return;
                _timeFormatSetterVM = value;
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(ApplyCommand));
                RaisePropertyChanged(nameof(TimeFormatSetterVM));
            }
        }
        private TimeFormatSetterVM _timeFormatSetterVM;

        /// <summary>
        /// Gets and sets the input for the number of decimal places to display in the time in a log entry
        /// </summary>
        public string DecimalPlacesInput
        {
            get => _decimalPlacesInput;
            set
            {
                if (string.Equals(_decimalPlacesInput, value, StringComparison.Ordinal)) return;
                _decimalPlacesInput = value;
                // The parsed value is raised together with the text, and validation runs only
                // after the new text is stored.
                RaisePropertyChanged(nameof(DecimalPlacesInputVal));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(ApplyCommand));
                RaisePropertyChanged(nameof(DecimalPlacesInput));
                Validator.ValidateCaller(nameof(DecimalPlacesInput));
            }
        }
        private string _decimalPlacesInput;

        /// <summary>
        /// Gets the integer value in the decimal places input field
        /// </summary>
        public int? DecimalPlacesInputVal => DecimalPlacesInput.ToInt();

        /// <summary>
        /// Gets and sets the input for the location where new log files are saved
        /// </summary>
        public string LocationInput
        {
            get => _locationInput;
            set
            {
                if (string.Equals(_locationInput, value, StringComparison.Ordinal)) return;
                _locationInput = value;
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(ApplyCommand));
                RaisePropertyChanged(nameof(LocationInput));
                Validator.ValidateCaller(nameof(LocationInput));
            }
        }
        private string _locationInput;

        /// <summary>
        /// Gets and sets the input for he maximum size of a log file
        /// </summary>
        public string FileSizeLimitInMbInput
        {
            get => _fileSizeLimitInMbInput;
            set
            {
                if (string.Equals(_fileSizeLimitInMbInput, value, StringComparison.Ordinal)) return;
                _fileSizeLimitInMbInput = value;
                RaisePropertyChanged(nameof(FileSizeLimitInMbInputVal));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(ApplyCommand));
                RaisePropertyChanged(nameof(FileSizeLimitInMbInput));
                Validator.ValidateCaller(nameof(FileSizeLimitInMbInput));
            }
        }
        private string _fileSizeLimitInMbInput;

        /// <summary>
        /// Gets the double value in the log file size limit input field
        /// </summary>
        public double? FileSizeLimitInMbInputVal => FileSizeLimitInMbInput.ToDouble();

        /// <summary>
        /// Gets and sets the input for the maximum number of new log files that are created per console session
        /// </summary>
        public string FileCountLimitInput
        {
            get => _fileCountLimitInput;
            set
            {
                if (string.Equals(_fileCountLimitInput, value, StringComparison.Ordinal)) return;
                _fileCountLimitInput = value;
                RaisePropertyChanged(nameof(FileCountLimitInputVal));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(ApplyCommand));
                RaisePropertyChanged(nameof(FileCountLimitInput));
                Validator.ValidateCaller(nameof(FileCountLimitInput));
            }
        }
        private string _fileCountLimitInput;

        /// <summary>
        /// Gets the integer value in the log file count limit input field
        /// </summary>
        public int? FileCountLimitInputVal => _fileCountLimitInput.ToInt();
        #endregion

        #region Misc
        private void LogController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSavingMsg changes affect IsSavingMessages.
            if (e.PropertyName == nameof(LogController.IsSavingMsg))
            {
                RaisePropertyChanged(nameof(IsSavingMessages));
            }
        }
        #endregion

        #region OkCommand

        /// <summary>
        /// Gets a value indicating that a log file is being written to
        /// </summary>
        public bool IsSavingMessages => 
                        _logController.StandardLogController.IsSavingMsg || _logController.TraceLogController.IsSavingMsg;

        /// <summary>
        /// Gets a <see cref="RelayCommand"/> that applies the selections
        /// </summary>
        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(() =>
        {
            // OK and Apply run the same action; the view's click handler closes the window.
            ApplyChange();
        }, () => !HasInputErrors));

        private RelayCommand _okCommand;
        #endregion

        #region ApplyCommand

        /// <summary>
        /// Gets a <see cref="RelayCommand"/> that applies the current settings selection
        /// </summary>
        public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(() =>
        {
            ApplyChange();
        }, () => !HasInputErrors));

        private RelayCommand _applyCommand;
        #endregion

        /// <summary>
        /// Runs through OK and Apply only while no input has an error, so every input parses.
        /// </summary>
        private void ApplyChange()
        {
            _logFormatManager.TimeFormatInfo = TimeFormatSetterVM.GetInfo();
            _logFormatManager.DecimalPlaces = DecimalPlacesInputVal.Value;
            _logSettings.Directory = LocationInput;
            _logSettings.FileSizeLimitInMB = FileSizeLimitInMbInputVal.Value;
            // The reverse of Initialize: 0 becomes null, so "0" round-trips to no limit.
            _logSettings.FileCountLimit = FileCountLimitInputVal.Value != 0 ? (int?)FileCountLimitInputVal.Value : null;
            // Settings are persisted once, after all values are assigned.
            _settingsManager.SaveUserSettings();
        }
  }
}
