/*
 * Checks a proposed variable name in this order: not null, valid under VarNameHelper's identifier
 * rules, within MAX_VAR_NAME_LENGTH, and not used by another variable. It returns at the first
 * failure, so a result carries at most one added error.
 */
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;
using System.Linq;
using MvvmValidation;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace KsTuning
{
    public class VarNameValidator
    {
        public static RuleResult ValidateNewNameForVariable(
            string newName,
            string currentName,
            IEnumerable<string> allVariableNames)
        {
            var result = RuleResultHelper.AssertNotNull(newName);
            if (result.HasError())
            {
                return result;
            }

            if (!VarNameHelper.ValidateCSharpVariableName(newName))
            {
                result.AddError(KsLanguage.LAN.THE_NAME_IS_NOT_VALID);
                return result;
            }

            // A name of 257 characters fails here even when its characters are valid.
            if (newName.Length > VarNameHelper.MAX_VAR_NAME_LENGTH)
            {
                result.AddError(string.Format(KsLanguage.LAN.TEXT_LENGTH_EXCEED_LIMIT, VarNameHelper.MAX_VAR_NAME_LENGTH));
                return result;
            }

            // currentName is excluded, so keeping a variable's own name passes: with names "a" and
            // "b", renaming "a" to "a" passes and renaming it to "b" fails.
            if (allVariableNames.Any(d => d == newName && d != currentName))
            {
                result.AddError(KsLanguage.LAN.NAME_USED);
                return result;
            }

            return result;
        }
    }
}
