/*
 * Checks whether a proposed variable name is acceptable. The name must be non-empty and within the
 * maximum length, must be a valid C# identifier, must not already be in use unless it is the
 * current name, and must not be a PLC keyword. Each check returns as soon as it fails. A static
 * helper does the "in use" check against a name list supplied by the caller.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class VariableNameValidator : IVariableNameValidator
    {
        private readonly IGlobalVariableNameChecker _nameChecker;
        private readonly IModules _modules;

        public VariableNameValidator(IGlobalVariableNameChecker nameChecker, IModules modules)
        {            
            _nameChecker = nameChecker;
            _modules = modules;
        }

        /// <summary>
        /// A name used by anything else, including an existing axis or I/O module, is rejected.
        /// </summary>
        public RuleResult ValidateNewName(string newName, string currentName)
        {
            return  validateNameCore(newName, currentName, allowUsingCurrentSlavesNames: false);
        }

        /// <summary>
        /// A name that is already in use is accepted here if it matches the custom name of an
        /// existing axis or I/O module.
        /// </summary>
        public RuleResult ValidateNewName_allowUsingCurrentSlavesNames(string newName, string currentName)
        {
            return  validateNameCore(newName, currentName, allowUsingCurrentSlavesNames: true);
        }

        private RuleResult validateNameCore(string newName, string currentName, bool allowUsingCurrentSlavesNames)
        {
            var result = RuleResultHelper.AssertStringIsNotEmptyAndNotExceedMaxLength(newName, VarNameHelper.MAX_VAR_NAME_LENGTH);

            if(result.HasError()) { return result; }


            // All later checks use this upper-cased form, so letter case is ignored in every
            // comparison. For example, renaming "AXIS1" to "axis1" is not reported as a name
            // already in use.
            var newNameCap = newName.ToUpper();

            // check C# 
            if (!VarNameHelper.ValidateCSharpVariableName(newNameCap))
            {
                result.AddError(LAN.THE_NAME_IS_NOT_VALID); // allowed chars and start char
                return result;
            }

            // check is used
            if (_nameChecker.IsNameUsed(newNameCap) && newNameCap != currentName?.ToUpper())
            {
                // The slave-name exemption is only consulted when the caller allows it and the
                // name is already in use.
                if (!allowUsingCurrentSlavesNames || !getSlavesNames().Contains(newNameCap))
                {
                    result.AddError(LAN.NAME_USED);
                    return result;
                }
            }            

            // check plc name
            if (!VarNameHelper.ValidateNotPlcKeywords(newNameCap))
            {
                result.AddError(LAN.THE_NAME_IS_NOT_VALID); // is not plc name
                return result;
            }

            return result;
        }

        private IEnumerable<string> getSlavesNames()
        {
            // The axis and I/O custom names are upper-cased so they match newNameCap.
            var axesNames = _modules.Axes.Select(a => a.AxisVM.CustomName.ToUpper());
            var ioModulesNames = _modules.IoModules.Select(a => a.IoVM.CustomName.ToUpper());

            return axesNames.Union(ioModulesNames);
        }

        /// <summary>
        /// Checks the name against a list supplied by the caller instead of the global checker.
        /// Both sides are compared in upper case, and null entries in allNames are skipped safely
        /// by the ?. operator. Keeping the current name, in any letter case, is never reported as
        /// an error.
        /// </summary>
        public static RuleResult ValidateNotUsed(string newName, string currentName, IEnumerable<string> allNames)
        {
           var newNameCap = newName.ToUpper();
           var currentNameCap = currentName?.ToUpper();

            var result = new RuleResult();

           if(currentNameCap != newNameCap)
           {
              if(allNames.Select(a => a?.ToUpper()).Contains(newNameCap))
              {
                    result.AddError(LAN.NAME_USED);
                    return result;
              }
           }

           return result;
        }
    }
}
