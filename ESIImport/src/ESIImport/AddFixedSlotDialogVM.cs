/*
 * Holds and validates the two text inputs of a dialog that adds a fixed slot: a slot number and a
 * hex module ident. The constructor proposes a free slot, then registers rules. One rule checks
 * that the slot is between 0 and 1000, one that it is not already in the given list, and one that
 * the ident text is hex. It validates everything once so errors show before the first edit. Each
 * setter then announces the parsed value and re-runs only its own property's rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;

namespace ESIImport
{
    public class AddFixedSlotDialogVM : ValidatableViewModelBase
    {
        private string _slotInput;
        private string _moduleIdentInput;

        public AddFixedSlotDialogVM(List<uint> existingSlots)
        {
            // The default is one past the largest existing slot, capped at 1000: slots {0, 3} give
            // "4", and an empty list gives "0". If 1000 is already taken, the cap yields 1000 and
            // the duplicate rule flags it at once.
            SlotInput = (existingSlots.Any()
                ? Math.Min(existingSlots.Max() + 1, 1000u)
                : 0u).ToString();
            ModuleIdentInput = 0u.ToUiHexText();
            Validator.AddRule(
                nameof(SlotInput),
                () => RuleResultHelper.AssertBetween_andNotNull(
                    SlotInputVal,
                    0,
                    1000,
                    IncludeLimit.MinAndMax));
            // This second rule on SlotInput only acts when the text parses, so unparsable text
            // reports only the range rule's error. It reads the caller's list when it runs, not a
            // copy made at construction.
            Validator.AddRule(
                nameof(SlotInput),
                () =>
                {
                    var result = new RuleResult();
                    if (SlotInputVal.HasValue)
                    {
                        if (existingSlots.Contains(SlotInputVal.Value))
                        {
                            result.AddError(LAN.SLOT_ALREADY_SET);
                        }
                    }

                    return result;
                });
            Validator.AddRule(
                nameof(ModuleIdentInput),
                () => RuleResultHelper.AssertUintHex(ModuleIdentInput));
            // Runs every rule now, so the initial defaults already carry their validation state.
            Validator.ValidateAll();
        }

        public string SlotInput
        {
            get { return _slotInput; }
            set
            {
                if (string.Equals(_slotInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _slotInput = value;

                // The parsed value is announced too, since it derives from the text.
                // ValidateCaller re-runs only the rules registered under SlotInput.
                RaisePropertyChanged(nameof(SlotInputVal));
                RaisePropertyChanged(nameof(SlotInput));
                Validator.ValidateCaller(nameof(SlotInput));
            }
        }

        /// <summary>
        /// Parsed again on every read; null when the text does not convert.
        /// </summary>
        public uint? SlotInputVal
        {
            get { return SlotInput.ToUint(); }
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

                RaisePropertyChanged(nameof(ModuleIdentInputVal));
                RaisePropertyChanged(nameof(ModuleIdentInput));
                Validator.ValidateCaller(nameof(ModuleIdentInput));
            }
        }

        public uint? ModuleIdentInputVal
        {
            get { return ModuleIdentInput.ToUintFromUiHex(); }
        }
    }
}
