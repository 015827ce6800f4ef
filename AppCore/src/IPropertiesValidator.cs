/*
 * A minimal validation contract: register a rule for a property name, then validate that property.
 */
using MvvmValidation;
using System;
using System.Runtime.CompilerServices;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IPropertiesValidator
	{
		IValidationRule AddRule(string propertyName, Func<RuleResult> validateDelegate);
		ValidationResult Validate(string propertyName);
	}
}
