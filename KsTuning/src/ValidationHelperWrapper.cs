/*
 * Wraps MvvmValidation's ValidationHelper so that each validation call is followed by the owning
 * view model's two hooks, letting dependent properties refresh and post-validation logic run;
 * AddRule and GetResult pass straight through without them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RennoLix.KINGSTAR.AppCore;
using MvvmValidation;

namespace KsTuning
{
    public class ValidationHelperWrapper
    {
        private ValidationHelper _helper;
        private ValidatableViewModelBase _vm;

        public ValidationHelperWrapper(ValidationHelper helper, ValidatableViewModelBase vm)
        {
            _helper = helper;
            _vm = vm;
        }

        public IValidationRule AddRule(string targetName, Func<RuleResult> validateDelegate)
        {
            return _helper.AddRule(targetName, validateDelegate);
        }

        public ValidationResult ValidateAll()
        {
            var result = _helper.ValidateAll();
            _vm.RaiseValidationDepedentPropertiesChanged();
            _vm.OnValidated();
            return result;
        }

        /// <summary>
        /// CallerMemberName supplies the calling member's name, so a call from a property setter
        /// validates that property's rules.
        /// </summary>
        public ValidationResult ValidateCaller(
            [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            var result = _helper.ValidateCaller(callerName);
            _vm.RaiseValidationDepedentPropertiesChanged();
            _vm.OnValidated();
            return result;
        }

        public ValidationResult Validate(string targetName)
        {
            // The hooks run after the helper returns, whether the target passed or failed.
            var result = _helper.Validate(targetName);
            _vm.RaiseValidationDepedentPropertiesChanged();
            _vm.OnValidated();
            return result;
        }

        public ValidationResult GetResult(string targetName)
        {
            return _helper.GetResult(targetName);
        }
    }
}
