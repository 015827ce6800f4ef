/*
 * Validates a proposed PLC variable name and returns a RuleResult holding at most one error. It
 * stops at the first failed check, in this order: null, length, identifier syntax, then a clash
 * with an existing global variable.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;
using System.Linq;

namespace KsTuning.RennoTo
{
    public static class PlcVarNameValidator
    {
        public static RuleResult ValidatePlcVarName(AlFramework alframework, string newName, bool allowUsingCurrentSlavesNames, string originalName = null)
        {
            var ruleResult = RuleResultHelper.AssertNotNull(newName);

            if (ruleResult.HasError())
                return ruleResult;

            // Comparisons are case-insensitive because both names are upper-cased, so renaming
            // Axis1 to AXIS1 counts as keeping the original.
            newName = newName.ToUpper();

            originalName = originalName == null ? null : originalName.ToUpper();

            // A name of 257 characters fails; exactly 256 passes.
            if (newName.Length > 256)
            {
                ruleResult.AddError(string.Format(LAN.TEXT_LENGTH_EXCEED_LIMIT, 256));
                return ruleResult;
            }

            if (!VarNameHelper.ValidateCSharpVariableName(newName))
            {
                ruleResult.AddError(LAN.THE_NAME_IS_NOT_VALID);
                return ruleResult;
            }

            // With allowUsingCurrentSlavesNames, an existing global is accepted if it is the
            // custom name of any current axis or IO module. Otherwise it is accepted only if it
            // equals originalName.
            if (allowUsingCurrentSlavesNames)
            {
                var currentSlavesNames = Locator.Modules.Axes.Select(d => d.AxisVM.CustomName.ToUpper()).Union
                                        (Locator.Modules.IoModules.Select(d => d.IoVM.CustomName.ToUpper()));

                if (alframework.GetGlobalVariable(newName) != null && !currentSlavesNames.Contains(newName))
                {
                    ruleResult.AddError(LAN.NAME_USED);
                    return ruleResult;
                }
            }
            else
            {
                if (alframework.GetGlobalVariable(newName) != null && newName != originalName)
                {
                    ruleResult.AddError(LAN.NAME_USED);
                    return ruleResult;
                }
            }

            return ruleResult;
        }
    }
}
