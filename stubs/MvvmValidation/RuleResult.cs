// Stands in for the MvvmValidation library (not served here): the result of one validation rule,
// valid while it holds no error.
using System.Collections.Generic;
using System.Linq;

namespace MvvmValidation
{
    public class RuleResult
    {
        private readonly List<string> _errors = new List<string>();

        public IEnumerable<string> Errors => _errors;

        public bool IsValid => !_errors.Any();

        public void AddError(string error)
        {
            _errors.Add(error);
        }
    }
}
