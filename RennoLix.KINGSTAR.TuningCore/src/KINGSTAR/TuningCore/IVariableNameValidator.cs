/*
 * Validates a new variable name against the current one and returns an MvvmValidation RuleResult;
 * one variant allows the current slaves' names.
 */
using MvvmValidation;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IVariableNameValidator
    {
        RuleResult ValidateNewName(string newName, string currentName);
        RuleResult ValidateNewName_allowUsingCurrentSlavesNames(string newName, string currentName);
    }
}
