/*
 * Pairs a config value with an actual value and reports IsDiff when they differ, unless the
 * injected IDisableDiffInfo suppresses the comparison. Text written to TextInput is checked by a
 * validator function, and when it yields no error it is parsed and written into ConfigValue; an
 * optional callback then runs related validations. Every setter raises PropertyChanged for the
 * derived properties (IsDiff, IsDiffOrError, DiffTooltip, HasInputErrors). A ConfigValue change
 * also raises ConfigChanged with Name, and UiNode parents forward that event upward.
 */
using System;
using System.Reflection;
using RennoLix.KINGSTAR.AppCore;
using log4net;

namespace KsTuning
{
    /// <summary>
    /// <see cref="IAxisConfig"/> 或是 <see cref="IIoConfig"/> 會用來設定這個
    /// Axis 裡的屬性，像是：Name, IsIncludedForExport
    /// </summary>
    public class Setting<T> : PropertyChangedBase, ISettingState, ISetting<T>, ITextInputSource<T> where T : IEquatable<T>
    {
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        #region Constructors
        
        private IDisableDiffInfo _disableDiffInfo;
        
        /// <summary>
        /// disableDiffInfo must be non-null because it is subscribed to immediately; name is not
        /// checked here. Without the parser and validator, text input is stored but never written
        /// to ConfigValue.
        /// </summary>
        public Setting(IDisableDiffInfo disableDiffInfo, string name, Action triggerRelatedValidations = null)
        {
            Name = name;
            _disableDiffInfo = disableDiffInfo;
            
            _triggerRelatedValidations = triggerRelatedValidations;
            
            // When diff suppression is toggled, IsDiff can change without either value changing,
            // so bindings are refreshed here.
            _disableDiffInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IDisableDiffInfo.DisableDiff))
                {
                    this.RaisePropertyChanged(nameof(IsDiff));
                    this.RaisePropertyChanged(nameof(IsDiffOrError));
                }
            };
        }

        private T _configValue;
        private T _actualValue;

        private string _textInput;
        private string _textInputError;

        /// <summary>
        /// Both functions stay null when the short constructor is used, which switches off text
        /// validation entirely.
        /// </summary>
        private Func<string, KNullable<T>> _textInputToValue;
        private Func<string, string> _textInputValidator;

        
        private Action _triggerRelatedValidations;
        

        public string Name { get; private set; }

        /// <summary>
        /// name, parser and validator must be non-null or ArgumentNullException is thrown. The
        /// chained constructor has already stored the name and subscribed before this check runs.
        /// </summary>
        public Setting(IDisableDiffInfo disableDiffInfo, string name, Func<string, KNullable<T>> textInputToValue,
            Func<string, string> textInputValidator, Action triggerRelatedValidations = null) : this(disableDiffInfo, name, triggerRelatedValidations)
        {
            if (name == null || textInputToValue == null || textInputValidator == null)
            {
                throw new ArgumentNullException();
            }

            _textInputToValue = textInputToValue;
            _textInputValidator = textInputValidator;
        }

        public event SettingConfigChangedEventHandler ConfigChanged;

        private void RaiseSettingConfigChanged()
        {
            ConfigChanged?.Invoke(this, new SettingConfigChangedEventArgs(Name));
        }
        #endregion

        #region ConfigValue
        
        /// <summary>
        /// Text validation is available only when the second constructor supplied both functions.
        /// </summary>
        private bool IsTextInputValidationSupported => _textInputValidator != null && _textInputToValue != null;

        public T ConfigValue
        {
            get { return _configValue; }
            set {
                // Skips equal values. A null old value followed by a non-null new one passes both
                // checks and is stored. For value-type T the null comparisons are always false, so
                // only Equals decides.
                if (_configValue != null && _configValue.Equals(value)) { return; }
                if (_configValue == null && value == null) { return; }

                _logger.Debug(
                    $"{Name} config changed form {_configValue} to {value}");
                _configValue = value;
                RaisePropertyChanged(nameof(ConfigValue));
                RaisePropertyChanged(nameof(IsDiff));
                RaisePropertyChanged(nameof(IsDiffOrError));
                RaisePropertyChanged(nameof(DiffTooltip));
                // Only config changes raise ConfigChanged; ActualValue changes raise
                // PropertyChanged alone.
                RaiseSettingConfigChanged();
            }
        }

        public T ActualValue
        {
            get { return _actualValue; }
            set {
                if (_actualValue != null && _actualValue.Equals(value)) { return; }
                if (_actualValue == null && value == null) { return; }

                _logger.Debug(
                    $"{Name} actual changed form {_actualValue} to {value}");
                _actualValue = value;
                RaisePropertyChanged(nameof(ActualValue));
                RaisePropertyChanged(nameof(IsDiff));
                RaisePropertyChanged(nameof(IsDiffOrError));
                RaisePropertyChanged(nameof(DiffTooltip));
            }
        }
        #endregion

        #region TextInput

        /// <summary>
        /// The config value is updated and related validations run before TextInput notifications
        /// are raised, so listeners already see the new ConfigValue. The callback runs even when
        /// the text is invalid.
        /// </summary>
        public string TextInput
        {
            get { return _textInput; }
            set
            {
                if (_textInput == value) return;
                _textInput = value;
                
                ValidateInputAndSetToConfig();
                if (_triggerRelatedValidations != null) _triggerRelatedValidations();
                RaisePropertyChanged(nameof(TextInput));
                RaisePropertyChanged(nameof(TextInputValue));
            }
        }

        public KNullable<T> TextInputValue
        {
            get
            {
                if (_textInputToValue == null)
                {
                    return new KNullable<T>(default(T), false);
                }
                // Parsed afresh on every read rather than cached.
                return _textInputToValue(TextInput);
            }
        }

        public string TextInputError
        {
            get {
                return _textInputError;
            }
            private set
            {
                if (_textInputError == value) { return; }
                _textInputError = value;
                RaisePropertyChanged(nameof(TextInputError));
                RaisePropertyChanged(nameof(HasInputErrors));
                RaisePropertyChanged(nameof(IsDiffOrError));
            }
        }

        /// <summary>
        /// When validation fails, ConfigValue keeps its previous value and only TextInputError
        /// changes.
        /// </summary>
        public void ValidateInputAndSetToConfig()
        {
            if (IsTextInputValidationSupported && ValidateInput())
            {
                ConfigValue = TextInputValue.Value;
            }
        }

        private bool ValidateInput()
        {           
            if (IsTextInputValidationSupported)
            {
                TextInputError = _textInputValidator(TextInput);
            }
        
            // Both a null and an empty error string count as valid input.
            return string.IsNullOrEmpty(TextInputError);
        }
        #endregion

        #region Functions

        /// <summary>
        /// Suppression wins over everything else. A null config differs only from a non-null
        /// actual. Otherwise Equals decides, so config 5 against actual 5.0 of the same T gives
        /// false.
        /// </summary>
        public bool IsDiff
        {
            get
            {
                if (_disableDiffInfo.DisableDiff) { return false; }
                if (ConfigValue == null) { return ActualValue != null; }
                return !ConfigValue.Equals(ActualValue);
            }
        }

        public bool HasInputErrors
        {
            get
            {
                return !string.IsNullOrEmpty(TextInputError);
            }
        }

        /// <summary>
        /// Rewrites the text from the current config value; the TextInput setter then re-validates
        /// it, which normally clears the error.
        /// </summary>
        public void RevertErrorInput()
        {
            TextInput = GetTextInputFromConfigValue(ConfigValue);
        }

        public bool IsDiffOrError => IsDiff || HasInputErrors;

        /// <summary>
        /// Returns an empty string unless both values are non-null; the format receives the actual
        /// value first and the config value second.
        /// </summary>
        public string DiffTooltip
        {
            get
            {
                var stringifiedConfigValue = ConfigValue;
                var stringifiedActualValue = ActualValue;

                if (stringifiedConfigValue != null && stringifiedActualValue != null)
                {
                    return string.Format(KsLanguage.LAN.ACTUAL_AND_CONFIG_DIFF, toPreciseString(stringifiedActualValue), toPreciseString(stringifiedConfigValue));
                }
                return "";
            }
        }

        /// <summary>
        /// The order is config, then text, then actual. The text write re-parses the text into
        /// ConfigValue before ActualValue is set.
        /// </summary>
        public void SetActualConfigAndInput(T value)
        {
            ConfigValue = value;
            TextInput = GetTextInputFromConfigValue(ConfigValue);
            ActualValue = value;
        }

        public void SetConfigAndInput(T value)
        {
            ConfigValue = value;
            TextInput = GetTextInputFromConfigValue(ConfigValue);
        }
        
        private static string GetTextInputFromConfigValue(T configValue)
        {
            if (configValue != null)
            {
                return toPreciseString(configValue);
            }
            return "";
        }

        /// <summary>
        /// Floating-point types use the "R" round-trip format, so the text parses back to the same
        /// value; the cast goes through object because T is generic.
        /// </summary>
        private static string toPreciseString(T value)
        {
            if (typeof(T) == typeof(double))
            {
                return ((double)(object)value).ToString("R");
            }
            
            if (typeof(T) == typeof(float))
            {
                return ((float)(object)value).ToString("R");
            }
            
            return value.ToString();
        }
        #endregion
    }
}
