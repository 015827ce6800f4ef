/*
 * Backs a module rename dialog by seeding an editable name from the module's current custom name
 * and validating each edit against that original name; the OK button state follows the validation
 * errors.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class RenameModuleVM : ValidatableViewModel
    {
        private IModuleConfig _moduleConfig;
        
        private string _customNameInput;

        public RenameModuleVM(IModuleConfig module, IVariableNameValidator variableNameValidator)
        {
            ModuleConfig = module;
            var currentName = module.CustomName.ConfigValue;
            CustomNameInput = currentName;
            // currentName is captured once, so later edits are always checked against the name the
            // module had when the dialog opened.
            Validator.AddRule(nameof(CustomNameInput), () => 
                variableNameValidator.ValidateNewName(CustomNameInput, currentName));
        }

        public IModuleConfig ModuleConfig
        {
            get => _moduleConfig;
            set
            {
                if (Equals(_moduleConfig, value))
                    return;
                _moduleConfig = value;
                RaisePropertyChanged(nameof(ModuleConfig));
            }
        }

        public string CustomNameInput
        {
            get => _customNameInput;
            set
            {
                // The comparison is ordinal, so a case-only change counts as an edit and is
                // revalidated.
                if (string.Equals(_customNameInput, value, StringComparison.Ordinal))
                    return;
                _customNameInput = value;
                RaisePropertyChanged(nameof(CustomNameInput));
                Validator.ValidateCaller(nameof(CustomNameInput));
                // Raised after validation so that bindings read HasErrors once the new result is
                // in place.
                RaisePropertyChanged(nameof(IsOKButtonEnabled));
            }
        }

        public bool IsOKButtonEnabled => !HasErrors;
    }
}
