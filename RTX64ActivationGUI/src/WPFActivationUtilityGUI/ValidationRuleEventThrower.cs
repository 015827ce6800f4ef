using System;
using System.Linq;
using System.Windows.Controls;

namespace WPFActivationUtilityGUI
{
    /// <summary>
    /// The ValidationRuleEventArgs class provides information about events from the ActivationValidationRule class.
    /// </summary>
    public class ValidationRuleEventArgs : EventArgs
    {
        /// <summary>
        /// The name of the ValidationRule throwing an event.
        /// </summary>
        public virtual string RuleName { get; }

        /// <summary>
        /// Default constructor. 
        /// </summary>
        /// <param name="ruleName">The name of the ValidationRule from which the event originates.</param>
        public ValidationRuleEventArgs(string ruleName) { RuleName = ruleName; }
    }
    /// <summary>
    /// The ActivationValidationRule class is extended from the ValidationRule class provided by WPF.
    /// It raises the "ActivationKeyValidating" and "ActivationKeyValidated" events while validating
    /// an activation key and can be used in XAML without explicit event handling of the ValidationRule.
    /// </summary>    
    public class ActivationValidationRule : ValidationRule
    {

        public delegate void RuleValidationHandler(object sender, ValidationRuleEventArgs e);
        
        /// <summary>
        /// ActivationKeyValidating is raised on every call, but ActivationKeyValidated only on
        /// success. Any exception, including one from the parser, becomes a failed result carrying
        /// its message.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ActivationKeyValidating?.Invoke(this, new ValidationRuleEventArgs("ActivationValidationRule"));

            try
            {
                if (value != null)
                {
                    ActivationStringParser ApS = new ActivationStringParser(value.ToString());
                    // A key that parses but yields an empty string counts as invalid.
                    if (string.IsNullOrEmpty(ApS.ToString()))
                    {
                        throw new Exception("Invalid activation key.");
                    }
                }
                else
                {
                    throw new Exception("Invalid activation key.");
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }
            ActivationKeyValidated?.Invoke(this, new ValidationRuleEventArgs("ActivationValidationRule"));

            return new ValidationResult(true, null);
        }

        /// <summary>
        /// Both events are static, so every rule instance raises them to the same subscribers, and
        /// handlers stay referenced until removed.
        /// </summary>
        public static event RuleValidationHandler ActivationKeyValidating;

        public static event RuleValidationHandler ActivationKeyValidated;
    }
}
