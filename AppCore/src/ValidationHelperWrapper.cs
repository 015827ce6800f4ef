/*
 * Wraps one MvvmValidation ValidationHelper for a specific view model. Rule registration and
 * result queries pass straight through. Each validate call also runs the view model's
 * RaiseValidationDepedentPropertiesChanged hook and then its OnValidated hook, in that order,
 * before returning the result.
 */
using MvvmValidation;
using System;
using System.Runtime.CompilerServices;

namespace RennoLix.KINGSTAR.AppCore
{
	public class ValidationHelperWrapper : IPropertiesValidator
	{
		private readonly ValidationHelper _helper;
		private readonly ValidatableViewModelBase _vm;

		public ValidationHelperWrapper(ValidationHelper helper, ValidatableViewModelBase vm)
		{
			_helper = helper;
			_vm = vm;
		}

		public IValidationRule AddRule(string targetName, Func<RuleResult> validateDelegate)
		{
			return _helper.AddRule(targetName, validateDelegate);
		}

		/// <summary>
		/// Adds the rule, validates it at once, then revalidates whenever the view model raises
		/// PropertyChanged for targetName. The handler is never removed, so each call adds another
		/// subscription.
		/// </summary>
		public void ActivateRule(string targetName, Func<RuleResult> validateDelegate)
		{
			AddRule(targetName, validateDelegate);
			Validate(targetName);
			_vm.PropertyChanged += (s, e) => { if (e.PropertyName == targetName) Validate(targetName); };
		}

		public ValidationResult ValidateAll()
		{
			var result = _helper.ValidateAll();
			_vm.RaiseValidationDepedentPropertiesChanged();
			_vm.OnValidated();
			return result;
		}

		/// <summary>
		/// CallerMemberName fills in the name, so a call from a property setter validates that
		/// property.
		/// </summary>
		public ValidationResult ValidateCaller([CallerMemberName] string callerName = null)
		{
			var result = _helper.ValidateCaller(callerName);
			_vm.RaiseValidationDepedentPropertiesChanged();
			_vm.OnValidated();
			return result;
		}

		public ValidationResult Validate(string targetName)
		{
			var result = _helper.Validate(targetName);
			_vm.RaiseValidationDepedentPropertiesChanged();
			_vm.OnValidated();
			return result;
		}

		public ValidationResult GetResult(string targetName)
		{
			return _helper.GetResult(targetName);
		}

		public ValidationResult GetResult()
		{
			return _helper.GetResult();
		}
	}
}
