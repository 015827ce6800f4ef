/*
 * Checks text entered for one module's index, alias and input and output lengths, returning the
 * first error message, or null when the text is accepted. Index and alias must parse to an integer
 * in a fixed range and must not be used by another module of the same kind. The bulk revalidation
 * passes are framed by BatchModuleConfigIndexChange messages, sent with true before and false
 * after.
 */
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using ESIBase;
using KsLanguage;
using static RennoLix.KINGSTAR.AppCore.RuleResultHelper;


namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModuleConfigValidator : IModuleConfigValidator
    {
        private readonly IModuleConfig _moduleConfig;
        private readonly IModules _modules;
        public ModuleConfigValidator(IModuleConfig moduleConfig, IModules modules)
        {
            _moduleConfig = moduleConfig;
            _modules = modules;
        }

        public string Validate_Index(string textInput)
        {
            // The parsed integer is widened to double? for the range assertion, and a null or
            // out-of-range value yields an error message here.
            var msg = ((double?)textInput.ToInt()).AssertBetween_andNotNull(0, Constants.MAX_DEVICE_INDEX).FirstErrorOrNull();
            if (!string.IsNullOrEmpty(msg))
                return msg;

            // Axes are checked against axes and IO modules against IO modules, leaving this config
            // out by reference so its own stored index never counts as a clash; values compare as
            // text, so input "3" clashes with a stored index printing as "3".
            var occupiedIndexes = (_moduleConfig.ModuleType == ModuleType.Axis
                ? _modules.Axes.Select(a => a.ModuleConfig)
                : _modules.IoModules.Select(a => a.ModuleConfig))
                .Where(a => a != _moduleConfig)
                .Select(a => a.Index.ConfigValue.ToString())
                .ToList();

            return occupiedIndexes.Contains(textInput) ? string.Format(LAN.INDEX_ALREADY_ASSIGNED, textInput) : null;
        }
        public string Validate_Alias(string textInput)
        {
            var msg = ((double?)textInput.ToInt()).AssertBetween_andNotNull(0, Constants.MAX_DEVICE_ALIAS).FirstErrorOrNull();
            if (!string.IsNullOrEmpty(msg))
                return msg;

            var occupiedAlias = (_moduleConfig.ModuleType == ModuleType.Axis
                ? _modules.Axes.Select(a => a.ModuleConfig)
                : _modules.IoModules.Select(a => a.ModuleConfig))
                .Where(a => a != _moduleConfig)
                .Select(a => a.Alias.ConfigValue.ToString())
                .ToList();

            return occupiedAlias.Contains(textInput) ? string.Format(LAN.ALIAS_ALREADY_ASSIGNED, textInput) : null;
        }

        public string Validate_InputLenght(string textInput)
            => textInput.AssertNotNull().FirstErrorOrNull();
        public string Validate_OutputLenght(string textInput)
            => textInput.AssertNotNull().FirstErrorOrNull();

        public void TriggerValidation_AllIndexes()
        {
            Messenger.Default.Send(new BatchModuleConfigIndexChange(true));
            bool atLeastOneIndexChanged = false;

            // Only entries still showing input errors are retried; when one passes, its value goes
            // to the config, which can change the outcome for entries checked before it.
            foreach (var mc in _modules.GetModuleConfigs())
            {
                if (mc.Index.HasInputErrors)
                {
                    mc.Index.ValidateInputAndSetToConfig();
                    if (!mc.Index.HasInputErrors) atLeastOneIndexChanged = true;
                }
            }

            // Another full pass runs whenever this one cleared an error, so the work ends only
            // after a pass fixes nothing; each nested call sends its own start and end messages.
            if (atLeastOneIndexChanged)
                TriggerValidation_AllIndexes();

            Messenger.Default.Send(new BatchModuleConfigIndexChange(false));
        }

        /// <summary>
        /// Same repeated pass as for indexes, but over aliases, and it reuses the index batch
        /// message.
        /// </summary>
        public void TriggerValidation_AllAliases()
        {
            Messenger.Default.Send(new BatchModuleConfigIndexChange(true));
            bool atLeastOneAliasChanged = false;

            foreach (var mc in _modules.GetModuleConfigs())
            {
                if (mc.Alias.HasInputErrors)
                {
                    mc.Alias.ValidateInputAndSetToConfig();
                    if (!mc.Alias.HasInputErrors) atLeastOneAliasChanged = true;
                }
            }

            if (atLeastOneAliasChanged)
                TriggerValidation_AllAliases();

            Messenger.Default.Send(new BatchModuleConfigIndexChange(false));
        }
    }
}
