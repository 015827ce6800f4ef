/*
 * Keeps three views of one tunable value: the configured value, the actual value, and the user's
 * text. Text assigned to TextInput is checked by the validator and, if no error comes back, parsed
 * into ConfigValue. IsDiff compares ConfigValue with ActualValue, and HasInputErrors reports the
 * validator's message; the injected switch objects can silence either one. Each setter stops on an
 * equal value, otherwise raises PropertyChanged for the derived properties it affects, and a
 * ConfigValue change also fires ConfigChanged with the previous value.
 */
using System;
using System.Reflection;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class Setting<T> : PropertyChangedBase, ISettingState, ISetting<T> where T : IEquatable<T>
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IDisableDiffInfo _disableDiffInfo;
        private readonly IDisableErrorInfo _disableErrorInfo;
        private T _configValue;
        private T _actualValue;
        private string _textInput;
        private string _textInputError;

        /// <summary>
        /// Only the longer constructor sets these; without them text never reaches ConfigValue.
        /// </summary>
        private readonly Func<string, KNullable<T>> _textInputToValue;
        private readonly Func<string, string> _textInputValidator;
        private readonly Action _triggerRelatedValidations;

        /// <summary>
        /// Both switch objects must be non-null, because they are subscribed at once; toggling them
        /// re-raises the derived properties so that bindings refresh.
        /// </summary>
        public Setting(IDisableDiffInfo disableDiffInfo, IDisableErrorInfo disableErrorInfo,
            string name, Action triggerRelatedValidations = null)
        {
            Name = name;
            this._disableDiffInfo = disableDiffInfo;
            this._disableErrorInfo = disableErrorInfo;
            _triggerRelatedValidations = triggerRelatedValidations;

            _disableDiffInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IDisableDiffInfo.DisableDiff))
                {
                    RaisePropertyChanged(nameof(IsDiff));
                    RaisePropertyChanged(nameof(IsDiffOrError));
                }
            };
            _disableErrorInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IDisableErrorInfo.DisableError))
                {
                    RaisePropertyChanged(nameof(HasInputErrors));
                    RaisePropertyChanged(nameof(IsDiffOrError));
                }
            };
        }

        public Setting(
            IDisableDiffInfo disableDiffInfo, IDisableErrorInfo disableErrorInfo,
            string name,
            Func<string, KNullable<T>> textInputToValue,
            Func<string, string> textInputValidator,
            Action triggerRelatedValidations = null)
            : this(disableDiffInfo, disableErrorInfo, name, triggerRelatedValidations)
        {
            if (name == null || textInputToValue == null || textInputValidator == null)
                throw new ArgumentNullException();
            this._textInputToValue = textInputToValue;
            this._textInputValidator = textInputValidator;
        }

        public string Name { get; private set; }

        public event SettingConfigChangedEventHandler ConfigChanged;

        #region Config events
        /// <summary>
        /// Runs after the assignment and notifications, so handlers already see the new
        /// ConfigValue.
        /// </summary>
        private void RaiseSettingConfigChanged(T originalValue)
        {
            ConfigChanged?.Invoke(this, new SettingConfigChangedEventArgs(Name, originalValue));
        }
        #endregion

        private bool IsTextInputValidationSupported { get { return _textInputValidator != null && _textInputToValue != null; } }

        #region ISetting<T>

        public T ConfigValue
        {
            get => _configValue;
            set
            {
                // For reference types the null tests make null equal null and avoid calling Equals
                // on null; for a value type T they are constant, so only Equals decides.
                if (_configValue != null && _configValue.Equals(value)
                    || _configValue == null && value == null)
                    return;
                _logger.Debug($"{Name} config changed form {_configValue} to {value}");

                var originalValue = _configValue;
                _configValue = value;

                RaisePropertyChanged(nameof(ConfigValue));
                RaisePropertyChanged(nameof(IsDiff));
                RaisePropertyChanged(nameof(IsDiffOrError));
                RaisePropertyChanged(nameof(DiffTooltip));
                RaisePropertyChanged(nameof(IsErrorInputRevertable));

                RaiseSettingConfigChanged(originalValue);
            }
        }
        #endregion

        #region IDisplaySetting<T>
        #region IDiffState
        /// <summary>
        /// Same guard as ConfigValue but fires no ConfigChanged, and skips IsErrorInputRevertable,
        /// since revertability depends only on config and text.
        /// </summary>
        public T ActualValue
        {
            get => _actualValue;
            set
            {
                if (_actualValue != null && _actualValue.Equals(value)
                   || _actualValue == null && value == null)
                    return;
                _logger.Debug($"{Name} actual changed form {_actualValue} to {value}");

                _actualValue = value;

                RaisePropertyChanged(nameof(ActualValue));
                RaisePropertyChanged(nameof(IsDiff));
                RaisePropertyChanged(nameof(IsDiffOrError));
                RaisePropertyChanged(nameof(DiffTooltip));
            }
        }
        #endregion
        #endregion

        #region ITextInputSource<T>
        public string TextInput
        {
            get => _textInput;
            set
            {
                if (_textInput == value)
                    return;
                _textInput = value;

                //Actually relations between diff and topLimit/bottomLimit directly is in SettingTable, 
                //this function just triggers the validation on another Setting.
                ValidateInputAndSetToConfig();
                // This runs after this setting's config may have changed, so other settings
                // validate against the new value.
                _triggerRelatedValidations?.Invoke();

                // Raised after validation, so ConfigValue and TextInputError listeners hear first.
                RaisePropertyChanged(nameof(TextInput));
                RaisePropertyChanged(nameof(IsErrorInputRevertable));
                RaisePropertyChanged(nameof(TextInputValue));
            }
        }

        /// <summary>
        /// Extract value from TextInput using <see cref="_textInputToValue"/>
        /// </summary>
        public KNullable<T> TextInputValue
        {
            // With no parser this gives default(T) with false; otherwise the text is parsed afresh
            // on each read.
            get { return _textInputToValue == null ? new KNullable<T>(default(T), false) : _textInputToValue(TextInput); }
        }

        public string TextInputError
        {
            get => _textInputError;
            private set
            {
                if (_textInputError == value)
                    return;
                _textInputError = value;
                RaisePropertyChanged(nameof(TextInputError));
                RaisePropertyChanged(nameof(HasInputErrors));
                RaisePropertyChanged(nameof(IsErrorInputRevertable));
                RaisePropertyChanged(nameof(IsDiffOrError));
            }
        }

        /// <summary>
        /// Invalid text leaves ConfigValue at its previous value, which revert then restores.
        /// </summary>
        public void ValidateInputAndSetToConfig()
        {
            if (IsTextInputValidationSupported && ValidateInput())
                ConfigValue = TextInputValue.Value;
        }

        private bool ValidateInput()
        {
            // A null or empty result means valid; the message is kept even while error display is
            // disabled.
            if (IsTextInputValidationSupported)
                TextInputError = _textInputValidator(TextInput);
            return string.IsNullOrEmpty(TextInputError);
        }
        #endregion

        #region ISettingState
        public bool IsDiff
        {
            get
            {
                if (Name.EndsWith("PosToVelRatio"))
                {
                    Console.WriteLine();
                };
                if (_disableDiffInfo.DisableDiff) return false;
                // A null config counts as different only when ActualValue is non-null.
                return ConfigValue != null ? (!ConfigValue.Equals(ActualValue)) : (ActualValue != null);
            }
        }

        public bool HasInputErrors
        {
            get { return _disableErrorInfo.DisableError ? false : !string.IsNullOrEmpty(TextInputError); }
        }

        public bool IsErrorInputRevertable
        {
            get
            {
                // Both-empty counts as equal, so null text against an empty revert text offers no
                // revert.
                if (!HasInputErrors)
                    return false;
                var revertTestInput = GetTextInputFromConfigValue(ConfigValue);
                return !(string.IsNullOrEmpty(TextInput) && string.IsNullOrEmpty(revertTestInput))
                   && TextInput != revertTestInput;
            }
        }

        public void RevertTextInput()
        {
            // Goes through the TextInput setter, so the restored text is validated again and
            // related validations fire.
            TextInput = GetTextInputFromConfigValue(ConfigValue);
        }

        public bool IsDiffOrError => IsDiff || HasInputErrors;

        /// <summary>
        /// Describes the difference between the actual and the config value
        /// </summary>
        public string DiffTooltip
        {
            get
            {
                // Empty unless both values are set; the actual value fills the first slot of the
                // localized format.
                return (ConfigValue != null && ActualValue != null)
                    ? string.Format(LAN.ACTUAL_AND_CONFIG_DIFF, toPreciseString(ActualValue), toPreciseString(ConfigValue).ToString())
                    : "";
            }
        }
        #endregion

        public void SetActualConfigAndInput(T value)
        {
            // Config goes first, so parsing the new text usually reassigns an equal value as a
            // no-op; actual goes last, leaving no diff unless parsing changed config.
            this.ConfigValue = value;
            TextInput = GetTextInputFromConfigValue(ConfigValue);
            this.ActualValue = value;
        }

        public void SetConfigAndInput(T value)
        {
            // ActualValue is left alone, so IsDiff shows any gap from the new config.
            this.ConfigValue = value;
            this.TextInput = GetTextInputFromConfigValue(ConfigValue);
        }

        private static string GetTextInputFromConfigValue(T configValue)
        {
            return configValue != null ? toPreciseString(configValue) : "";
        }

        private static string toPreciseString(T value)
        {
            // The casts through object are valid only because T is exactly double or float.
            if (typeof(T) == typeof(double))
                return ((double)(object)value).ToPureDigits();
            if (typeof(T) == typeof(float))
                return ((float)(object)value).ToPureDigits();
            return value.ToString();
        }

        public override string ToString()
        {
            // Uses plain ToString, not the precise input form; a null config yields "".
            return $"{ConfigValue}";
        }
    }
}
