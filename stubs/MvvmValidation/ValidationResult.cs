// Stands in for the MvvmValidation library (not served here): the errors that a validation run found,
// each with the target (property name) whose rule gave it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmValidation
{
    public class ValidationError
    {
        internal ValidationError(string errorText, object target)
        {
            ErrorText = errorText;
            Target = target;
        }

        public string ErrorText { get; }

        public object Target { get; }

        public override string ToString() => ErrorText;
    }

    public class ValidationResult
    {
        internal ValidationResult(IEnumerable<ValidationError> errors)
        {
            ErrorList = errors.ToList().AsReadOnly();
        }

        public IReadOnlyList<ValidationError> ErrorList { get; }

        public bool IsValid => ErrorList.Count == 0;

        public override string ToString() => string.Join(Environment.NewLine, ErrorList.Select(e => e.ErrorText).Distinct());
    }
}
