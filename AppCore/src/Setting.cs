/*
 * Holds one named configuration value of type T, the value reported as actually in effect, and the
 * raw text a user typed for it, and raises change notifications so bound views can show
 * differences and input errors. Typed text goes through TextInput and is checked by a validator.
 * When it is valid, the parsed value is written into ConfigValue, which logs the change and raises
 * ConfigChanged with the previous value. IsDiff, HasInputErrors and the combined flags are
 * computed on each read, so every setter that affects them raises their names explicitly. Two
 * shared flag objects can switch off diff and error reporting, and KString wraps a string so text
 * settings meet the IEquatable constraint.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using RennoLix.KINGSTAR.Base;
    using KsLanguage;
    using log4net;
    using MvvmValidation;
    using System;
    using System.Reflection;

    /// <summary>
    /// T must be IEquatable&lt;T&gt; so ConfigValue and ActualValue can be compared by content in
    /// IsDiff and in the setters.
    /// </summary>
    public class Setting<T> : PropertyChangedBase, ISettingState, IDiffState, ITextSetting, ISetting<T>, ITextInputSource<T> where T : IEquatable<T>
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _name;

        /// <summary>
        /// Shared switches: while DisableDiff or DisableError is set, IsDiff or HasInputErrors
        /// report false whatever the values are.
        /// </summary>
        private readonly IDisableDiffInfo _disableDiffInfo;
        private readonly IDisableErrorInfo _disableErrorInfo;
        private T _configValue;
        private T _actualValue;
        private string _textInput;
        private string _textInputError;

        /// <summary>
        /// Parser that returns a value plus a has-value flag; it and _textInputValidator must both
        /// be non-null for typed text to reach ConfigValue.
        /// </summary>
        private readonly Func<string, KNullable<T>> _textToValue;
        /// <summary>
        /// Optional formatter for turning a value back into text; when it is null, GetTextInput
        /// falls back to toPreciseString.
        /// </summary>
        private readonly Func<T, string> _valueToText;
        private readonly Func<string, string> _textInputValidator;
        /// <summary>
        /// Optional callback run after every TextInput change, so other settings whose rules depend
        /// on this one can validate again.
        /// </summary>
        private readonly Action _triggerRelatedValidations;
        /// <summary>
        /// This constructor leaves the parser and validator null, so a setting built only through
        /// it never copies typed text into ConfigValue, and TextInputValue reports no value.
        /// </summary>
        public Setting(IDisableDiffInfo disableDiffInfo, IDisableErrorInfo disableErrorInfo, string name, Action triggerRelatedValidations = null)
        {
            this.Name = name;


            _disableDiffInfo = disableDiffInfo;
            _disableErrorInfo = disableErrorInfo;
            this._triggerRelatedValidations = triggerRelatedValidations;
            // Both lambdas hold a reference to this setting, so its lifetime is tied to the flag
            // objects. Each dependent property is raised by name because none of them is stored.
            _disableDiffInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "DisableDiff")
                {
                    this.RaisePropertyChanged("IsDiff");
                    this.RaisePropertyChanged("IsDiffOrError");
                    this.RaisePropertyChanged("IsDiffAndNoError");
                }
            };
            _disableErrorInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "DisableError")
                {
                    this.RaisePropertyChanged("HasInputErrors");
                    this.RaisePropertyChanged("IsDiffOrError");
                    this.RaisePropertyChanged("IsDiffAndNoError");
                }
            };
        }

        /// <summary>
        /// Fresh EnableDiff and EnableError objects are used, and the formatter is stored only by
        /// this constructor.
        /// </summary>
        public Setting(string name, Func<string, KNullable<T>> textToValue, Func<T, string> valueToText, Func<string, string> textInputValidator)
            : this(new EnableDiff(), new EnableError(), name, textToValue, textInputValidator)
        {
            this._valueToText = valueToText;
        }

        public Setting(IDisableDiffInfo disableDiffInfo, IDisableErrorInfo disableErrorInfo, string name, Func<string, KNullable<T>> textToValue, Func<string, string> textInputValidator, Action triggerRelatedValidations = null)
            : this(disableDiffInfo, disableErrorInfo, name, triggerRelatedValidations)
        {
            // The check runs after the chained constructor, so the flag subscriptions already
            // exist when the exception is thrown.
            if (name == null || textToValue == null || textInputValidator == null)
            {
                throw new ArgumentNullException();
            }
            this._textToValue = textToValue;

            this._textInputValidator = textInputValidator;
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            private set
            {
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        public event SettingConfigChangedEventHandler ConfigChanged;
        /// <summary>
        /// Handlers receive the value from before the change, and the new value is already readable
        /// through ConfigValue.
        /// </summary>
        private void RaiseSettingConfigChanged(T originalValue)
        {
            if (this.ConfigChanged != null)
                this.ConfigChanged(this, new SettingConfigChangedEventArgs(this.Name, originalValue));
        }

        private bool IsTextInputValidationSupported
        {
            get
            {
                return this._textInputValidator != null && this._textToValue != null;
            }
        }

        public T ConfigValue
        {
            get
            {
                return this._configValue;
            }
            set
            {
                if (Object.Equals(this._configValue, value))
                {
                    return;
                }

                if (Name.EndsWith("ProductCode"))
                {
                    Console.WriteLine();
                }

                // Object.Equals above calls the virtual Equals(object), which for a type such as
                // KString that only implements IEquatable compares references; this typed call
                // catches instances with equal content.
                if (this._configValue != null && this._configValue.Equals(value)) return;

                if (this._configValue == null && value == null) return;
                _logger.Debug(string.Format("{0} config changed form {1} to {2}", Name, this._configValue, value));
                var origValue = this._configValue;
                this._configValue = value;
                // ConfigChanged is raised last, after all property notifications.
                this.RaisePropertyChanged("ConfigValue");
                this.RaisePropertyChanged("IsDiff");
                this.RaisePropertyChanged("IsDiffOrError");
                this.RaisePropertyChanged("IsDiffAndNoError");
                this.RaisePropertyChanged("DiffTooltip");
                this.RaisePropertyChanged("IsErrorInputRevertable");
                this.RaiseSettingConfigChanged(origValue);
            }
        }

        public T ActualValue
        {
            get
            {
                return this._actualValue;
            }
            set
            {
                if (Object.Equals(this._actualValue, value))
                {
                    return;
                }
                // Uses the same typed equality check as ConfigValue, but no event reports the
                // previous actual value, and IsErrorInputRevertable is not raised because it does
                // not read ActualValue.
                if (this._actualValue != null && this._actualValue.Equals(value)) return;

                if ((this._actualValue == null && value == null)) return;
                _logger.Debug(string.Format("{0} actual changed form {1} to {2}", Name, this._actualValue, value));
                this._actualValue = value;
                this.RaisePropertyChanged("ActualValue");
                this.RaisePropertyChanged("IsDiff");
                this.RaisePropertyChanged("IsDiffOrError");
                this.RaisePropertyChanged("IsDiffAndNoError");
                this.RaisePropertyChanged("DiffTooltip");
            }
        }

        public string TextInput
        {
            get
            {
                return this._textInput;
            }
            set
            {
                if (string.Equals(this._textInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (Name.EndsWith("Alias"))
                {
                    Console.WriteLine();
                }

                if (this._textInput == value) return;

                // The field is set first so validation reads the new text. ConfigValue may then
                // change and raise ConfigChanged, related validations run, and only after that are
                // the TextInput notifications raised. Invalid text leaves ConfigValue at its last
                // accepted value.
                this._textInput = value;
                this.ValidateInputAndSetToConfig();
                this._triggerRelatedValidations?.Invoke();
                this.RaisePropertyChanged("TextInput");
                this.RaisePropertyChanged("IsErrorInputRevertable");
                this.RaisePropertyChanged("TextInputValue");

            }
        }

        public KNullable<T> TextInputValue
        {
            get
            {
                // Parses the current text on every read; with no parser it returns default(T)
                // flagged as having no value.
                return this._textToValue == null ? new KNullable<T>(default(T), false) : this._textToValue(this.TextInput);
            }
        }

        public string TextInputError
        {
            get
            {
                return this._textInputError;
            }
            // Only ValidateInput sets this, so the error always describes the most recently
            // validated text.
            private set
            {
                if (string.Equals(this._textInputError, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (this._textInputError == value) return;

                this._textInputError = value;
                this.RaisePropertyChanged("IsTextInputValid");
                this.RaisePropertyChanged("TextInputError");
                this.RaisePropertyChanged("HasInputErrors");
                this.RaisePropertyChanged("IsErrorInputRevertable");
                this.RaisePropertyChanged("IsDiffOrError");
                this.RaisePropertyChanged("IsDiffAndNoError");
            }
        }

        public void ValidateInputAndSetToConfig()
        {
            // Example: with CreateIntSetting and a validator that accepts "42", setting TextInput
            // to "42" clears TextInputError and gives ConfigValue the parser's value; if the
            // validator returns a message, ConfigValue keeps its earlier value.
            if (this.IsTextInputValidationSupported && this.ValidateInput())
            {
                this.ConfigValue = this.TextInputValue.Value;
            }
        }

        /// <summary>
        /// Validate the <see cref="TextInput"/> and set the <see cref="TextInputError"/>
        /// </summary>
        /// <returns>True if <see cref="TextInput"/> is valid, vice versa.</returns>
        private bool ValidateInput()
        {
            // When validation is unsupported, the stored error is left as it was, so the result
            // reflects the last validation; a null or empty validator result means valid.
            if (this.IsTextInputValidationSupported)
            {
                this.TextInputError = this._textInputValidator(this.TextInput);
            }
            return string.IsNullOrEmpty(this.TextInputError);
        }

        public bool IsDiff
        {
            get
            {
                // Example without a custom comparer: config null and actual null give no diff,
                // config null and actual 3 give a diff, and otherwise the typed Equals decides. A
                // custom comparer returns true for values it treats as equal, hence the negation.
                if (_disableDiffInfo.DisableDiff) return false;
                return CustomCompareAlgorithm == null
                    ? (ConfigValue == null ? ActualValue != null : !this.ConfigValue.Equals(this.ActualValue))
                    : !CustomCompareAlgorithm(ConfigValue, ActualValue);
            }
        }

        private Func<T, T, bool> _customCompareAlgorithm;
        /// <summary>
        /// Replaces the equality used by IsDiff; changing it raises the diff flags again.
        /// </summary>
        public Func<T, T, bool> CustomCompareAlgorithm
        {
            get
            {
                return this._customCompareAlgorithm;
            }
            set
            {
                if (Object.Equals(this._customCompareAlgorithm, value))
                {
                    return;
                }
                this._customCompareAlgorithm = value;
                this.RaisePropertyChanged("IsDiff");
                this.RaisePropertyChanged("IsDiffOrError");
                this.RaisePropertyChanged("IsDiffAndNoError");
                this.RaisePropertyChanged("CustomCompareAlgorithm");
            }
        }

        private bool IsTextInputValid
        {
            get
            {
                return string.IsNullOrEmpty(this.TextInputError);
            }
        }

        public bool HasInputErrors
        {
            get
            {
                // Errors are hidden while the shared DisableError flag is set, though
                // TextInputError still holds the message.
                return !this.IsTextInputValid && !_disableErrorInfo.DisableError;
            }
        }

        public bool IsErrorInputRevertable
        {
            get
            {
                // Only an erroneous input can be reverted, and only when it differs from the text
                // form of ConfigValue, with null and empty counted as the same. Example:
                // ConfigValue 5 with TextInput "abc" is revertable, but TextInput "5" rejected by
                // some rule is not, since reverting would change nothing.
                if (!this.HasInputErrors) return false;
                var configValueText = this.GetTextInput(this.ConfigValue);
                return !(string.IsNullOrEmpty(this.TextInput) && string.IsNullOrEmpty(configValueText) || this.TextInput == configValueText);
            }
        }

        public void RevertTextInput()
        {
            // Goes through the TextInput setter, so the restored text is validated again and its
            // error state is recomputed.
            this.TextInput = this.GetTextInput(this.ConfigValue);
        }

        public bool IsDiffOrError
        {
            get
            {
                return this.IsDiff || this.HasInputErrors;
            }
        }

        public bool IsDiffAndNoError
        {
            get
            {
                return this.IsDiff && !this.HasInputErrors;
            }
        }

        public string DiffTooltip
        {
            get
            {
                // Empty when either value is null. Otherwise the localized format receives the
                // actual value first and the config value second, both through toPreciseString
                // rather than the formatter.
                if (this.ConfigValue != null && this.ActualValue != null)
                {
                    return string.Format(LAN.ACTUAL_AND_CONFIG_DIFF, toPreciseString(ActualValue), toPreciseString(ConfigValue).ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public void SetActualConfigAndInput(T value)
        {
            // ConfigValue is set first so the text is built from it. Setting TextInput then
            // validates again and may assign the parsed text back to ConfigValue. ActualValue is
            // set last, so a diff appears only if parsing the text yields a different value.
            this.ConfigValue = value;
            this.TextInput = this.GetTextInput(ConfigValue);
            this.ActualValue = value;
        }

        public void SetConfigAndInput(T value)
        {
            // Works like SetActualConfigAndInput but leaves ActualValue alone, so IsDiff shows
            // whether the new config matches what is in effect.
            this.ConfigValue = value;
            this.TextInput = this.GetTextInput(ConfigValue);
        }

        private string GetTextInput(T value)
        {
            // Null maps to empty text, which keeps null away from the formatter and from
            // toPreciseString.
            if (value == null)
            {
                return "";
            }
            if (this._valueToText != null)
            {
                return this._valueToText(value);
            }

            return toPreciseString(value);
        }

        static string toPreciseString(T value)
        {
            if (typeof(T) == typeof(double))
            {
                // Convert.ChangeType boxes and converts the generic value so it can be cast to
                // double or float for ToPureDigits.
                var dbVal = (double)Convert.ChangeType(value, TypeCode.Double);
                return dbVal.ToPureDigits();
            }

            if (typeof(T) == typeof(float))
            {
                var floatVal = (float)Convert.ChangeType(value, TypeCode.Single);
                return floatVal.ToPureDigits();                
            }
            // Other types use their own ToString, so callers must not pass null.
            return value.ToString();
        }

        public override string ToString()
        {
            // Only ConfigValue is formatted, and a null config yields an empty string.
            return String.Format("{0}", this.ConfigValue);
        }

        public static Setting<uint> CreateHexUintSetting(string name, Func<string, RuleResult> textInputValidator)
        {
            // Static factories on the generic class are reached through any Setting<X>, yet each
            // returns a fixed type. The validator's RuleResult is reduced to its first error text
            // or null, and ValidateInput treats null as valid.
            return new Setting<uint>(
                name,
                KNullableHelper.ToNullableUIntFromHex("#x"),
                (value) => value.ToUiHexText(),
                (b) => textInputValidator(b).FirstErrorOrNull());
        }

        public static Setting<KString> CreateStringSetting(string name, Func<string, RuleResult> textInputValidator)
        {
            // Null text produces a KString flagged as having no value; the formatter returns the
            // wrapped string.
            return new Setting<KString>(
                name,
                (text) => new KNullable<KString>(new KString { Value = text }, text != null),
                (value) => value.Value,
                (b) => textInputValidator(b).FirstErrorOrNull());
        }

        public static Setting<int> CreateIntSetting(string name, Func<string, RuleResult> textInputValidator)
        {
            // Follows the same pattern as the other factories, with int.ToString as the formatter.
            return new Setting<int>(
                name,
                KNullableHelper.ToNullableInt(),
                (value) => value.ToString(),
                (b) => textInputValidator(b).FirstErrorOrNull());
        }
    }
    /// <summary>
    /// Wraps a nullable string so text settings satisfy the IEquatable constraint. It does not
    /// override Equals(object), so only the typed Equals compares content.
    /// </summary>
    public class KString : IEquatable<KString>
    {
        public string Value { get; set; }

        public bool Equals(KString other)
        {
            if (other == null) return false;
            // Two null Values count as equal and a null against a non-null as different; otherwise
            // string.Equals compares ordinally and case-sensitively.
            if (this.Value == null || other.Value == null)
            {
                return this.Value == null && other.Value == null;
            }
            return this.Value.Equals(other.Value);
        }
    }
}
