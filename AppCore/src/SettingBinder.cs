/*
 * Keeps a setting object and properties of a UI target in step in both directions through
 * PropertyChanged handlers. One binding copies a selected value between a setting's ConfigValue
 * and the UI. The text bindings find the target's text property, and an optional value property,
 * by reflection and check their types. They then register a validation rule that reports the
 * setting's text error and relay text both ways, passing parsed values on only while the text has
 * no error. Each call attaches new handlers, so binding the same property twice relays every
 * change twice.
 */
using System;
using System.Reflection;


namespace RennoLix.KINGSTAR.AppCore
{
    public class SettingBinder
    {
        /// <summary>
        /// Supplies the properties, the PropertyChanged event and the Validator that the bindings
        /// use.
        /// </summary>
        private readonly ISettingBindingTarget _target;

        public SettingBinder(ISettingBindingTarget settingBindingTarget)
        {
            _target = settingBindingTarget;
        }

        /// <summary>
        /// Pushes the current ConfigValue to the UI at once and again on each ConfigValue change,
        /// and writes the UI value back when the named property changes; null values are not passed
        /// either way, so neither side can clear the other.
        /// </summary>
        public void BindSettingWithSelected<T>(
            ISetting<T> setting,
            Func<T> getUiSelectedValue,
            Action<T> setUiSelectedItem,
            string selectedItemPropertyName
        ) where T : IEquatable<T>, new()
        {
            // Raise UI update on bind
            if (setting.ConfigValue != null)
            {
                setUiSelectedItem(setting.ConfigValue);
            }

            // Raise UI update when configuration changes
            setting.PropertyChanged +=
                (s, e) =>
                {
                    if (e.PropertyName == nameof(setting.ConfigValue))
                    {
                        if (setting.ConfigValue != null )
                        {
                        setUiSelectedItem(setting.ConfigValue);
                        }
                        
                    }
                };

            // Raise configuration change when user selects a new item in UI
            _target.PropertyChanged +=
                (s, e) =>
                {
                    // The getter is called twice, once for the null check and once for the value
                    // written.
                    if (e.PropertyName == selectedItemPropertyName
                    && getUiSelectedValue() != null)
                    {
                        setting.ConfigValue = getUiSelectedValue();
                    }
                };
        }

        /// <summary>
        /// The value property, when named, receives the parsed value, or null while the setting has
        /// no valid value; with no value name only the text is bound.
        /// </summary>
        public void BindSetting<T>(
            ITextInputSource<T> setting,
            string inputTextPropertyName,
            string inputValuePropertyName = null
        ) where T : IEquatable<T>, new()
        {

            var inputTxtProperty = _target.GetType().GetProperty(inputTextPropertyName);
            validateInputTextProperty(inputTxtProperty);

            // A null value name yields a null PropertyInfo, which the check below accepts without
            // testing it.
            var inputValProperty = inputValuePropertyName == null
                ? null
                : _target.GetType().GetProperty(inputValuePropertyName);
            validateInputValueProperty<T>(inputValProperty);

            var onValidValueChanged = inputValuePropertyName == null
                ? null
                : this.getInputValueUpdater<T>(inputValProperty);

            this.bindingCore(setting, inputTextPropertyName, inputTxtProperty, onValidValueChanged);
        }

        /// <summary>
        /// Only present values reach the callback, so a setting with no valid value leaves it
        /// uncalled.
        /// </summary>
        public void BindSetting<T>(ITextInputSource<T> setting, string inputTextPropertyName, Action<T> onValidValueChanged)
            where T : IEquatable<T>, new()
        {
            var inputTxtProperty = _target.GetType().GetProperty(inputTextPropertyName);
            validateInputTextProperty(inputTxtProperty);

            this.bindingCore<T>(setting, inputTextPropertyName, inputTxtProperty,
                nullable => { if (nullable.HasValue) onValidValueChanged(nullable.Value); }
            );
        }

        /// <summary>
        /// Order matters: the rule is added before the first Validate, and the text is copied
        /// before handlers exist, so the initial copy does not trigger a write back into the
        /// setting.
        /// </summary>
        private void bindingCore<T>(
            ITextInputSource<T> setting,
            string inputTextPropertyName,
            PropertyInfo inputTxtProperty,
            Action<KNullable<T>> onValidValueChanged)
            where T : IEquatable<T>, new()
        {
            // NOTE: "Kill two birds with one stone"
            //       so that property value types don't need
            //       to comply with 'IBindableProperty<T>'
            _target.Validator.AddRule(inputTextPropertyName, () =>
            {
                // The rule reads TextInputError each time validation runs, so it stays current
                // without being added again.
                var result = new MvvmValidation.RuleResult();

                if (!string.IsNullOrEmpty(setting.TextInputError))
                {
                    result.AddError(setting.TextInputError);
                }

                return result;
            });

            // To satisfy RelayCommand and to avoid binding back to text property
            inputTxtProperty.SetValue(_target, setting.TextInput);
            // Set up the initial value on bind
            onValidValueChanged?.Invoke(setting.TextInputValue);

            // Validating once at bind shows an error the setting already holds before any change
            // is raised.
            _target.Validator.Validate(inputTextPropertyName);

            // Process TextInput changes:
            setting.PropertyChanged +=
                (s, e) =>
                {
                    // if 'TextInput' changed - update local copy
                    // if 'TextInputError' changed - update validation
                    switch (e.PropertyName)
                    {
                        case nameof(setting.TextInput):
                            inputTxtProperty.SetValue(_target, setting.TextInput);

                            // A text with an error does not reach onValidValueChanged, so the UI
                            // value property keeps the last valid value until the text parses
                            // again.
                            if (string.IsNullOrEmpty(setting.TextInputError))
                            {
                                onValidValueChanged?.Invoke(setting.TextInputValue);
                                break;
                            }
                            break;
                        case nameof(setting.TextInputError):
                            // The error changes before the setting raises its new text, and the
                            // validation below raises the UI text property, whose handler copies
                            // the UI text into the setting; so the UI text is brought up to the
                            // setting's first, or a revert would be undone by the old UI text.
                            inputTxtProperty.SetValue(_target, setting.TextInput);
                            _target.Validator.Validate(inputTextPropertyName);  
                            break;
                    }
                };

            // Process UI text changes and update the setting:
            _target.PropertyChanged +=
                (s, e) =>
                {
                    if (e.PropertyName == inputTextPropertyName)
                    {
                        // ToString passes a null text through as null; a text property holding a
                        // non-null string is copied as is.
                        setting.TextInput = inputTxtProperty.GetValue(_target, null)?.ToString();
                    }
                };
        }

        /// <summary>
        /// A null property means no value property was named, and it passes.
        /// </summary>
        private static void validateInputValueProperty<T>(PropertyInfo inputValProperty)
            where T : IEquatable<T>, new()
        {
            if (inputValProperty == null)
                return;

            if (typeof(T).IsValueType)
            {
                // GetUnderlyingType returns null for a non-nullable type, so for T = int a plain
                // int property fails and only int? passes.
                if (Nullable.GetUnderlyingType(inputValProperty.PropertyType) != typeof(T))
                {
                    throw new ArgumentException($"The type of inputValueProperty should be nullable {typeof(T)}");
                }
            }
            else  // reference types are nullable by default
            {
                // A reference type T needs a property of exactly T; a base or derived type fails.
                if (inputValProperty.PropertyType != typeof(T))
                {
                    throw new ArgumentException($"inputValueProperty should be {typeof(T)}");
                }
            }

            if (!inputValProperty.CanWrite)
            {
                throw new ArgumentException("inputValueProperty should be writable");
            }
        }

        private static void validateInputTextProperty(PropertyInfo inputTextProperty)
        {
            // The checks throw before bindingCore runs, so a wrongly typed property adds no rule
            // and no handler.
            if (inputTextProperty.PropertyType != typeof(string))
            {
                throw new ArgumentException("The type of inputProperty should be string");
            }

            if (!inputTextProperty.CanWrite)
            {
                throw new ArgumentException("inputProperty should be writable");
            }
        }

        /// <summary>
        /// The returned delegate writes the present value, or null when the KNullable has none; the
        /// value property check guarantees a nullable property type, so the null write is accepted.
        /// </summary>
        private Action<KNullable<T>> getInputValueUpdater<T>(PropertyInfo inputValProperty)
            where T : IEquatable<T>, new()
        {
            return b =>
            {
                if (b.HasValue)
                {
                    inputValProperty.SetValue(_target, b.Value);
                }
                else
                {
                    inputValProperty.SetValue(_target, null);
                }
            };
        }
    }
}
