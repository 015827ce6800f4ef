/*
 * Checks text entered for module config settings and returns an error message for the first rule
 * broken. The index must be a number from 0 to 63 and must not equal the index of any other module
 * of the same kind among the slaves. The lengths only have to be present.
 */
using System;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using KsLanguage;

namespace KsTuning
{
    public class ModuleConfigValidator : IModuleConfigValidator
    {
        private IModuleConfig _moduleConfig;
        private ISlaves _slaves;
        public ModuleConfigValidator(IModuleConfig moduleConfig, ISlaves slaves)
        {
            _moduleConfig = moduleConfig;
            _slaves = slaves;
        }

        public string Validate_Index(string textInput)
        {
            var errResult = RuleResultHelper.AssertBetween_andNotNull(
                                                textInput.ToInt(), 
                                                0, 63, 
                                                IncludeLimit.Both).FirstError();
            if (!string.IsNullOrEmpty(errResult))
                return errResult;
            // Axis configs are compared with the other axes, and every other module type with the
            // GalvoDor list, so an axis and an IO module may share an index.
            var moduleConfigs = (_moduleConfig.ModuleType == ModuleType.Axis)
                ? _slaves.Axes.Select(d => d.ModuleConfig)
                : _slaves.GalvoDor.Select(d => d.ModuleConfig);
            // The current config is excluded so that keeping its own index is not reported as
            // taken; indexes are compared as text.
            var otherIndexes = moduleConfigs
                                .Where(d => d != _moduleConfig)
                                .Select(d => d.Index.ConfigValue.ToString())
                                .ToList();
            if (!otherIndexes.Contains(textInput))
                return null;
           
            return string.Format(LAN.INDEX_ALREADY_ASSIGNED, textInput);

        }
        public string Validate_InputLenght(string textInput)
        {
            return RuleResultHelper.AssertNotNull(textInput).FirstError();
        }
        public string Validate_OutputLenght(string textInput)
        {
            return RuleResultHelper.AssertNotNull(textInput).FirstError();
        }
    }
}
