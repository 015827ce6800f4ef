/*
 * Holds and validates the inputs of a dialog that maps a target module ident to the ident whose
 * settings it should use, both entered as hex text. The constructor proposes a target one past the
 * largest existing one. It adds rules that the target is hex and not already in the given list,
 * and that the settings ident is hex. It validates all of them once up front. Each setter
 * re-raises the parsed value and re-validates only its own property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;

namespace ESIImport
{
    public class AddSettingsOverrideDialogVM : ValidatableViewModelBase
    {
        private string _moduleIdentInput;
        private string _settingsToApplyInput;

        public AddSettingsOverrideDialogVM(List<uint> existingTargetModules)
        {
            // Suggests the next ident as hex: targets {0x10, 0x20} give 0x21, and an empty list
            // gives 0. Unlike the slot dialog, there is no upper cap.
            ModuleIdentInput = (existingTargetModules.Any()
                ? existingTargetModules.Max() + 1
                : 0).ToUiHexText();
            SettingsToApplyInput = 0u.ToUiHexText();
            Validator.AddRule(
                nameof(ModuleIdentInput),
                () => RuleResultHelper.AssertUintHex(ModuleIdentInput));
            // Only checked when the text parses as hex, so bad text yields just the format error.
            // The list is read at validation time, not copied.
            Validator.AddRule(
                nameof(ModuleIdentInput),
                () =>
                {
                    var result = new RuleResult();
                    if (ModuleIdentInputVal.HasValue)
                    {
                        if (existingTargetModules.Contains(ModuleIdentInputVal.Value))
                        {
                            result.AddError(LAN.MODULE_ALREADY_SET);
                        }
                    }

                    return result;
                });
            Validator.AddRule(
                nameof(SettingsToApplyInput),
                () => RuleResultHelper.AssertUintHex(SettingsToApplyInput));
            // Validating at construction makes the defaults show their state before any edit.
            Validator.ValidateAll();
        }

        public string ModuleIdentInput
        {
            get { return _moduleIdentInput; }
            set
            {
                if (string.Equals(_moduleIdentInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _moduleIdentInput = value;

                // Raises the derived value along with the text, then re-runs only the
                // ModuleIdentInput rules.
                RaisePropertyChanged(nameof(ModuleIdentInputVal));
                RaisePropertyChanged(nameof(ModuleIdentInput));
                Validator.ValidateCaller(nameof(ModuleIdentInput));
            }
        }

        public uint? ModuleIdentInputVal
        {
            get { return ModuleIdentInput.ToUintFromUiHex(); }
        }

        public string SettingsToApplyInput
        {
            get { return _settingsToApplyInput; }
            set
            {
                if (string.Equals(_settingsToApplyInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _settingsToApplyInput = value;

                RaisePropertyChanged(nameof(SettingsToApplyInputValue));
                RaisePropertyChanged(nameof(SettingsToApplyInput));
                Validator.ValidateCaller(nameof(SettingsToApplyInput));
            }
        }

        /// <summary>
        /// Parsed from the hex text on each read; null when the text is not valid hex.
        /// </summary>
        public uint? SettingsToApplyInputValue
        {
            get { return SettingsToApplyInput.ToUintFromUiHex(); }
        }
    }
}
