/*
 * Two-way links between external setting objects and this view model's properties. One BindSetting
 * keeps a setting's ConfigValue and a selection property in step. The other mirrors a text input
 * source's raw text, and optionally its parsed value, into properties found by reflection, turns
 * the source's error text into a validation rule, and writes edited text back. Handlers are added
 * on both sides and never removed, so binding the same pair twice doubles them.
 */
using System;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.API;
using System.Windows.Controls;
using System.Windows;
using System.Reflection;
using MvvmValidation;

namespace KsTuning
{
    public abstract partial class ValidatableViewModelBase
    {

        public void BindSetting<T>(ISetting<T> setting, Func<T> getSelectedValue, Action<T> setSelected, string selectedItemPropertyName)
            where T : IEquatable<T>, new()
        {
            // For a value-type T these null checks always pass, so every change is copied.
            if (setting.ConfigValue != null)
            {
                setSelected(setting.ConfigValue);
            }

            setting.PropertyChanged += ((s, e) =>
            {
                if (e.PropertyName == nameof(setting.ConfigValue) && setting.ConfigValue != null)
                {
                    setSelected(setting.ConfigValue);
                }
            });

            // Copies back only when the changed name equals selectedItemPropertyName and the
            // getter returns a non-null value.
            PropertyChanged += ((s, e) =>
            {
                if (e.PropertyName == selectedItemPropertyName && getSelectedValue() != null)
                {
                    setting.ConfigValue = getSelectedValue();
                }
            });
        }

        protected void BindSetting<T>(ITextInputSource<T> textInputSource, string inputPropertyName, string intputValuePropertyName = null)
            where T: IEquatable<T>, new()
        {
            // Names are looked up as public properties of the runtime type; an unknown
            // inputPropertyName gives null and makes checkMethodParameters throw
            // NullReferenceException.
            PropertyInfo inputValProperty = intputValuePropertyName == null ? null : this.GetType().GetProperty(intputValuePropertyName);
            PropertyInfo inputProperty = this.GetType().GetProperty(inputPropertyName);
            checkMethodParameters<T>(inputValProperty, inputProperty);

            Action<KNullable> inputValueUpdater = intputValuePropertyName == null ? null : getInputValueUpdater(inputValProperty);

            // The rule mirrors the source: a null or empty TextInputError passes, and any other
            // text becomes the single error.
            Validator.AddRule(inputPropertyName, () =>
            {
                RuleResult result = new RuleResult();

                if (!string.IsNullOrEmpty(textInputSource.TextInputError))
                {
                    result.AddError(textInputSource.TextInputError);
                }

                return result;
            });

            // Copies the current text and value before the first validation so the initial state
            // already shows any existing error.
            inputProperty.SetValue(this, textInputSource.TextInput);
            inputValueUpdater?.Invoke(textInputSource.TextInputValue);

            Validator.Validate(inputPropertyName);         

            // Other property names from the source are ignored; only text and error changes are
            // handled.
            textInputSource.PropertyChanged += ((s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(textInputSource.TextInput):
                        inputProperty.SetValue(this, textInputSource.TextInput);
                        inputValueUpdater?.Invoke(textInputSource.TextInputValue);
                        return;

                    case nameof(textInputSource.TextInputError):
                        Validator.Validate(inputPropertyName);
                        return;
                }
            });

            base.PropertyChanged += ((s, e) =>
            {
                if (e.PropertyName == inputPropertyName)
                {
                    // A null property value is written to the source as null text.
                    textInputSource.TextInput = inputProperty.GetValue(this)?.ToString();
                }
            });
        }

        /// <summary>
        /// Worked cases: with T = int the value property must be int?, and with T = string it must
        /// be exactly string; the input property must be string in every case.
        /// </summary>
        private static void checkMethodParameters<T>(PropertyInfo inputValProperty, PropertyInfo inputProperty) where T : IEquatable<T>, new()
        {
            if (inputProperty.PropertyType != typeof(string))
            {
                throw new System.ArgumentException("The type of inputProperty should be string");
            }

            if (inputValProperty != null)
            {
                if (typeof(T).IsValueType)
                {
                    if (Nullable.GetUnderlyingType(inputValProperty.PropertyType) != typeof(T))
                    {
                        throw new System.ArgumentException($"The type of intputValueProperty should be nullabe {typeof(T).ToString()}");
                    }
                }
                else
                {
                    if (inputValProperty.PropertyType != typeof(T))
                    {
                        throw new System.ArgumentException($"intputValueProperty should be {typeof(T).ToString()}");
                    }
                }
            }
        }

        /// <summary>
        /// An empty KNullable writes null, so the value property must accept null, which
        /// checkMethodParameters ensures by requiring a nullable type when T is a value type.
        /// </summary>
        private Action<KNullable> getInputValueUpdater(PropertyInfo inputValProperty)
        {
            return new Action<KNullable>(d =>
            {
                if (d.HasValue)
                {
                    inputValProperty.SetValue(this, d.ObjValue);
                }
                else
                {
                    inputValProperty.SetValue(this, null);
                }
            });
        }
    }
}
