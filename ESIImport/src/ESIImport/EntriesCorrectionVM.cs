/*
 * Edits the entry corrections and corrected bit length of one PDO, held by an
 * IEntryCorrectionInfo. The constructor enables and unchecks every entry view model, then checks
 * each supported stored entry and fills in its bit length and offset. It also copies the stored
 * corrected bit length into the text input. Saving compares the checked entries with the stored
 * list, updates, adds or removes corrections in place, and then writes the corrected bit length
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using ESIBase;
using ESIParser;

namespace ESIImport
{
    public class EntriesCorrectionVM : ValidatableViewModelBase
    {
        private readonly IEntryCorrectionInfo _correctionInfo;
        private string _correctedBitLengthInput;
        private RelayCommand _saveCommand;

        public EntriesCorrectionVM(PdoDir dir, UInt32 index, EntryVmOwner<EntryCorrectionEditVM> entryVmOwner, IEntryCorrectionInfo entryCorrection)
        {
            _correctionInfo = entryCorrection;

            Title = string.Format(dir == PdoDir.Tx ? KsLanguage.LAN.CORRECT_FOR_INPUT_PDO : KsLanguage.LAN.CORRECT_FOR_OUTPUT_PDO, index.ToUiHexText());

            EntryVmOwner = entryVmOwner;

            // Every entry starts enabled and unchecked; the HasErrors subscription keeps
            // IsSavedCommandEnabled in step with each entry's validation.
            foreach (var vm in EntryVmOwner.EntryToVM.Values)
            {
                vm.EntryHeaderVM.IsEnabled = true;
                vm.IsChecked = false;
                vm.DoWhenPropertyChanged(() =>
                {
                    RaisePropertyChanged("IsSavedCommandEnabled");
                }, "HasErrors");
            }

            // Unsupported stored entries are skipped, so they are never checked here, and at save
            // they are never removed. EntryToVM is indexed directly, so each supported stored
            // entry needs a view model in the owner.
            var toProcess = _correctionInfo.EntriesCorrection.Where(e => e.Entry.IsSupported());
            foreach (var entry in toProcess)
            {
                var vm = EntryVmOwner.EntryToVM[entry.Entry];
                vm.IsChecked = true;
                vm.BitLenInput = entry.BitLen.ToString();
                vm.OffsetInput = entry.Offset.ToString();
            }

            CorrectedBitLengthInput = _correctionInfo.CorrectedBitLen.ToString();

            // Accepts whole numbers from 0 to 15000000, both limits included; a null value fails
            // the rule.
            Validator.AddRule(nameof(CorrectedBitLengthInput), () => RuleResultHelper.AssertBetween_andNotNull(CorrectedBitLengthInputVal, 0, 15000000, IncludeLimit.MinAndMax));
        }

        public string Title { get;  }

        public string CorrectedBitLengthInput
        {
            get
            {
                return _correctedBitLengthInput;
            }
            set
            {
                if (string.Equals(_correctedBitLengthInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _correctedBitLengthInput = value;
                RaisePropertyChanged(nameof(CorrectedBitLengthInputVal));
                RaisePropertyChanged(nameof(SaveCommand));
                RaisePropertyChanged();
                // Validation runs before IsSavedCommandEnabled is raised, so the enabled state
                // reflects the new input.
                Validator.ValidateCaller();
                RaisePropertyChanged(nameof(IsSavedCommandEnabled));
            }
        }

        public int? CorrectedBitLengthInputVal
        {
            get
            {
                return CorrectedBitLengthInput.ToInt();
            }
        }

        public EntryVmOwner<EntryCorrectionEditVM> EntryVmOwner { get; }

        public bool IsSavedCommandEnabled
        {
            get
            {
                // Both this model's own errors and every entry model's errors must be clear,
                // including unchecked entries.
                return !HasErrors && EntryVmOwner.EntryToVM.Values.All(d => d.HasErrors == false);
            }
        }

        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(() =>
                    {
                        // Checked entries that have errors are dropped. Example: with A and B
                        // stored and B and C chosen, B is updated, C is added, and A is removed if
                        // it is supported.
                        List<EntryCorrectionEditVM> chosenVms = EntryVmOwner.EntryToVM.Values.Where(vm => vm.IsChecked && !vm.HasErrors).ToList();
                        List<KSSupportedEntry> chosenEntries = chosenVms.Select(d => d.Info.Entry).ToList();
                        List<KSSupportedEntry> currentEntries = _correctionInfo.EntriesCorrection.Select(d => d.Entry).ToList();
                        List<KSSupportedEntry> updated = chosenEntries.Intersect(currentEntries).ToList();
                        List<KSSupportedEntry> removed = currentEntries.Except(chosenEntries).Where(e => e.IsSupported()).ToList();
                        List<KSSupportedEntry> added = chosenEntries.Except(currentEntries).ToList();

                        foreach (var entry in updated)
                        {
                            // Single expects each entry to appear exactly once in the stored list
                            // and once among the chosen view models.
                            var act = _correctionInfo.EntriesCorrection.Single(d => d.Entry == entry);
                            var vm = chosenVms.Single(d => d.Info.Entry == entry);
                            act.BitLen = vm.BitLenInputVal.Value;
                            act.Offset = vm.OffsetInputVal.Value;
                        }

                        foreach (var entry in added)
                        {
                            var vm = chosenVms.Single(d => d.Info.Entry == entry);
                            _correctionInfo.EntriesCorrection.Add(new CorrectedEntry { Entry = vm.Info.Entry, BitLen = vm.BitLenInputVal.Value, Offset = vm.OffsetInputVal.Value });
                        }

                        foreach (var entry in removed)
                        {
                            _correctionInfo.EntriesCorrection.Remove(_correctionInfo.EntriesCorrection.Single(d => d.Entry == entry));
                        }

                        // Reading Value relies on the input having passed the
                        // CorrectedBitLengthInput rule, which rejects null.
                        _correctionInfo.CorrectedBitLen = CorrectedBitLengthInputVal.Value;
                    }));
            }
        }
    }
}
