// Stands in for the MvvmValidation library (not served here): rules per target, run on demand; the
// last result of each target is kept, and a change of it is reported (NotifyDataErrorInfoAdapter).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MvvmValidation
{
    /// <summary>
    /// Run copies the matching rules under the lock, runs them outside it, then stores each
    /// target's errors and compares their texts, in order, with the stored ones. ResultChanged is
    /// raised only after the lock is released. A named target with no rules has its stored errors
    /// cleared.
    /// </summary>
    public interface IValidationRule
    {
    }

    public interface IValidatable
    {
        Task<ValidationResult> Validate();
    }

    public class ValidationHelper
    {
        private sealed class Rule : IValidationRule
        {
            public object Target;
            public Func<RuleResult> Validate;
        }

        private readonly object _lock = new object();
        private readonly List<Rule> _rules = new List<Rule>();
        private readonly Dictionary<object, List<ValidationError>> _results = new Dictionary<object, List<ValidationError>>();

        /// <summary>Raised for each target whose errors changed, with the target.</summary>
        internal event Action<object> ResultChanged;

        public IValidationRule AddRule(string targetName, Func<RuleResult> validateDelegate)
        {
            var rule = new Rule { Target = targetName, Validate = validateDelegate };
            lock (_lock)
            {
                _rules.Add(rule);
            }
            return rule;
        }

        public ValidationResult Validate(object target) => Run(target);

        public ValidationResult ValidateCaller([CallerMemberName] string callerName = null) => Run(callerName);

        public ValidationResult ValidateAll() => Run(null);

        public Task<ValidationResult> ValidateAllAsync() => Task.Run(() => ValidateAll());

        public ValidationResult GetResult()
        {
            lock (_lock)
            {
                return new ValidationResult(_results.Values.SelectMany(e => e));
            }
        }

        public ValidationResult GetResult(object target)
        {
            lock (_lock)
            {
                return new ValidationResult(_results.TryGetValue(target, out var errors) ? errors : Enumerable.Empty<ValidationError>());
            }
        }

        internal IEnumerable<string> GetErrors(object target) => GetResult(target).ErrorList.Select(e => e.ErrorText).ToList();

        /// <summary>Runs the rules of one target (all targets when null) and keeps their errors.</summary>
        private ValidationResult Run(object target)
        {
            List<Rule> rules;
            lock (_lock)
            {
                rules = _rules.Where(r => target == null || Equals(r.Target, target)).ToList();
            }

            var found = new Dictionary<object, List<ValidationError>>();
            if (target != null)
            {
                found[target] = new List<ValidationError>();
            }
            foreach (var rule in rules)
            {
                if (!found.TryGetValue(rule.Target, out var errors))
                {
                    found[rule.Target] = errors = new List<ValidationError>();
                }
                errors.AddRange(rule.Validate().Errors.Select(e => new ValidationError(e, rule.Target)));
            }

            var changed = new List<object>();
            lock (_lock)
            {
                foreach (var pair in found)
                {
                    _results.TryGetValue(pair.Key, out var old);
                    var before = old?.Select(e => e.ErrorText) ?? Enumerable.Empty<string>();
                    if (!before.SequenceEqual(pair.Value.Select(e => e.ErrorText)))
                    {
                        changed.Add(pair.Key);
                    }
                    _results[pair.Key] = pair.Value;
                }
            }
            foreach (var changedTarget in changed)
            {
                ResultChanged?.Invoke(changedTarget);
            }

            return new ValidationResult(found.Values.SelectMany(e => e));
        }
    }
}
