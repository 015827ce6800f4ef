/*
 * Lets the user match slaves found on the bus with slaves saved in the project, for axes or for
 * I/O depending on the wizard's ForAxes flag. On each entry it loads the pair list and its
 * inclusive start/end index range from the shared ScanBusVM, derives the in-use window, and
 * registers validation rules the first time. The apply, add and remove commands move slaves
 * between pair slots and ScanBusVM's unused found and saved lists. Property setters raise change
 * notifications for every dependent property and command, so bound views re-read them. Exiting the
 * wizard clears both unused lists.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using MvvmValidation;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Wizard step whose state depends on two sources: the AddSlaveWizardVM for the axes/I/O choice
    /// and navigation, and ScanBusVM for the pair lists, index ranges and unused slave lists.
    /// </summary>
    public class MatchingVM : ValidatableViewModel, IWizardStep
    {

        #region Constructors
        /// <summary>
        /// The step adds itself to the wizard's Steps on construction. The four selection lists
        /// start empty rather than null, so the add and remove commands can iterate them before the
        /// view binds anything.
        /// </summary>
        public MatchingVM(AddSlaveWizardVM wizardVM, ScanBusVM scanBusVM)
        {
            _wizardVM = wizardVM;
            ScanBusVM = scanBusVM;

            _wizardVM.Steps.Add(this);
            SelectedPairsForFound = new List<PairBase<BusSlave>>();
            SelectedPairsForSaved = new List<PairBase<BusSlave>>();
            SelectedUnusedFoundList = new List<BusSlave>();
            SelectedUnusedSavedList = new List<BusSlave>();
        }
        #endregion

        /// <summary>
        /// The order of calls matters. UpdateSlavePairs must fill SlavePairs before anything takes
        /// a window of it. UpdateStartEndIndex sets StartIndex and EndIndex, and their setters call
        /// indexRangeUpdated, which recomputes the window and clamps the add inputs.
        /// </summary>
        public void OnEntering()
        {
            UpdateSlavePairs();
            UpdateStartEndIndex();
            UpdateSlavePairsInUse();

            // The flag means the rules are registered once, on the first entry, and not again on
            // later entries.
            if (!_isValidationRulesAdded)
            {
                AddValidationRules();
                _isValidationRulesAdded = true;
            }

            // ForAxes is copied last. Its setter only re-raises label properties and does not
            // affect the pair data loaded above.
            ForAxes = _wizardVM.ForAxes;
        }

        public void OnExitWizard()
        {
            RollbackChanges();
        }

        /// <summary>
        /// Only empties the two unused lists in ScanBusVM. Slaves that earlier commands took out of
        /// pair slots are not put back into any pair here.
        /// </summary>
        private void RollbackChanges()
        {
            ScanBusVM.UnusedFoundList.Clear();
            ScanBusVM.UnusedSavedList.Clear();
        }

        #region Public properties
        /// <summary>
        /// Sets and gets the ScanBusVM property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public ScanBusVM ScanBusVM
        {
            get => _scanBusVM;

            set
            {
                if (Equals(_scanBusVM, value))
                {
                    return;
                }

                _scanBusVM = value;

                // Raising change notifications under the command property names makes bindings
                // re-read those properties. The commands are cached in fields, so the same
                // instances come back.
                RaisePropertyChanged("ApplyIndexCommand");
                RaisePropertyChanged("AddFoundCommand");
                RaisePropertyChanged("AddSavedCommand");
                RaisePropertyChanged("RemoveFoundCommand");
                RaisePropertyChanged("RemoveSavedCommand");

                RaisePropertyChanged("ScanBusVM");
            }
        }

        /// <summary>
        /// Holds a new list built from ScanBusVM's axis or I/O pairs. The pair entries themselves
        /// are shared, so setting Found or Saved on them changes ScanBusVM's pairs too.
        /// </summary>
        private List<PairBase<BusSlave>> SlavePairs
        {
            get => _slavePairs;

            set
            {
                if (Equals(_slavePairs, value))
                {
                    return;
                }

                _slavePairs = value;

                RaisePropertyChanged("ApplyIndexCommand");
                RaisePropertyChanged("AddFoundCommand");
                RaisePropertyChanged("AddSavedCommand");

                RaisePropertyChanged("SlavePairs");
            }
        }

        /// <summary>
        /// Sets and gets the SlavePairsInUse property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public List<PairBase<BusSlave>> SlavePairsInUse
        {
            get => _slavePairsInUse;

            set
            {
                if (Equals(_slavePairsInUse, value))
                {
                    return;
                }

                _slavePairsInUse = value;

                RaisePropertyChanged("SlavePairsInUse");
            }
        }

        /// <summary>
        /// Sets and gets the SelectedPairsForFound property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public List<PairBase<BusSlave>> SelectedPairsForFound
        {
            get => _selectedPairsForFound;

            set
            {
                if (Equals(_selectedPairsForFound, value))
                {
                    return;
                }

                _selectedPairsForFound = value;

                RaisePropertyChanged("RemoveFoundCommand");

                RaisePropertyChanged("SelectedPairsForFound");
            }
        }

        /// <summary>
        /// Sets and gets the SelectedPairsForSaved property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public List<PairBase<BusSlave>> SelectedPairsForSaved
        {
            get => _selectedPairsForSaved;

            set
            {
                if (Equals(_selectedPairsForSaved, value))
                {
                    return;
                }

                _selectedPairsForSaved = value;

                RaisePropertyChanged("RemoveSavedCommand");
                RaisePropertyChanged("SelectedPairsForSaved");
            }
        }

        public List<BusSlave> SelectedUnusedFoundList
        {
            get => _selectedUnusedFoundList;

            set
            {
                if (Equals(_selectedUnusedFoundList, value))
                {
                    return;
                }

                _selectedUnusedFoundList = value;

                RaisePropertyChanged("AddFoundCommand");
                RaisePropertyChanged("SelectedUnusedFoundList");
            }
        }

        public List<BusSlave> SelectedUnusedSavedList
        {
            get => _selectedUnusedSavedList;

            set
            {
                if (Equals(_selectedUnusedSavedList, value))
                {
                    return;
                }

                _selectedUnusedSavedList = value;

                RaisePropertyChanged("AddSavedCommand");
                RaisePropertyChanged("SelectedUnusedSavedList");
            }
        }

        /// <summary>
        /// Called from both the StartIndex and EndIndex setters. It recomputes the in-use window
        /// and pulls each add-target input into the new range. Example with the range 10 to 20: an
        /// input of "25" becomes "20", while an input of "3", an empty input or a non-numeric input
        /// becomes "10".
        /// </summary>
        private void indexRangeUpdated()
        {
            UpdateSlavePairsInUse();

            if (!AddSavedIndexInputVal.HasValue || AddSavedIndexInputVal < StartIndex)
            {
                // Assigning through the property, not the field, raises its notifications and runs
                // its validation rule.
                AddSavedIndexInput = StartIndex.ToString();
            }
            else if (AddSavedIndexInputVal > EndIndex)
            {
                AddSavedIndexInput = EndIndex.ToString();
            }
            if (!AddFoundIndexInputVal.HasValue || AddFoundIndexInputVal < StartIndex)
            {
                AddFoundIndexInput = StartIndex.ToString();
            }
            else if (AddFoundIndexInputVal > EndIndex)
            {
                AddFoundIndexInput = EndIndex.ToString();
            }
        }

        public void UpdateSlavePairs()
        {
            // Cast gives both branches the same element type, so either list can be stored in
            // SlavePairs.
            SlavePairs = _wizardVM.ForAxes ? ScanBusVM.AxisPairs.Cast<PairBase<BusSlave>>().ToList() : ScanBusVM.IoPairs.Cast<PairBase<BusSlave>>().ToList();
        }

        /// <summary>
        /// Refresh the start/end index to keep TuningConfig and view model consistency.
        /// </summary>
        public void UpdateStartEndIndex()
        {
            // StartIndex is assigned before EndIndex, and each assignment triggers
            // indexRangeUpdated separately, so the window is rebuilt once with the new start and
            // the old end before the end is applied.
            StartIndex = _wizardVM.ForAxes ? ScanBusVM.AxisPairsStartIndex : ScanBusVM.IoPairsStartIndex;
            EndIndex = _wizardVM.ForAxes ? ScanBusVM.AxisPairsEndIndex : ScanBusVM.IoPairsEndIndex;

            StartIndexInput = StartIndex.ToString(); // Refresh this value, because apply button check
            EndIndexInput = EndIndex.ToString();     // if these two values equal to the current startIndex
        }

        public void UpdateSlavePairsInUse()
        {
            // The window is inclusive at both ends. For example, start 2 and end 5 take four
            // pairs, at indices 2 to 5. If end is below start, Take gets a count of zero or less
            // and the result is empty.
            SlavePairsInUse = SlavePairs.Skip(_start).Take(_end - _start + 1).ToList(); //take out start/end elements
        }

        /// <summary>
        /// Sets and gets the StartIndex property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public int StartIndex
        {
            get => _start;

            set
            {
                if (_start == value)
                {
                    return;
                }

                _start = value;

                // IsApplyIndexEnabled compares the inputs against the current indices, so it has
                // to be re-read whenever an index changes.
                RaisePropertyChanged("IsApplyIndexEnabled");
                RaisePropertyChanged("ApplyIndexCommand");

                RaisePropertyChanged("CurrentStartIndex");

                RaisePropertyChanged("StartIndex");

                indexRangeUpdated();
            }
        }

        /// <summary>
        /// Sets and gets the EndIndex property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public int EndIndex
        {
            get => _end;

            set
            {
                if (_end == value)
                {
                    return;
                }

                _end = value;

                RaisePropertyChanged("IsApplyIndexEnabled");
                RaisePropertyChanged("ApplyIndexCommand");

                RaisePropertyChanged("CurrentEndIndex");

                // The add commands check their target block against EndIndex, so they are
                // re-announced when the end moves.
                RaisePropertyChanged("AddFoundCommand");
                RaisePropertyChanged("AddSavedCommand");

                RaisePropertyChanged("EndIndex");

                indexRangeUpdated();
            }
        }

        public bool IsApplyIndexEnabled
        {
            get
            {
                // The rule results are read from the last validation run, which the input setters
                // trigger before raising this property. Example: with range 0 to 99 and inputs "0"
                // and "99" this returns false. Changing the end input to "120" makes it true.
                if (Validator.GetResult("StartIndexInput").IsValid && Validator.GetResult("EndIndexInput").IsValid)
                {
                    return StartIndexInputVal != StartIndex || EndIndexInputVal != EndIndex;
                }

                return false;
            }
        }

        /// <summary>
        /// The inputs become the new indices first, through the setters, which also re-clamp the
        /// add inputs and rebuild the window. Then every pair outside the new range is stripped of
        /// its unlocked slaves. The .Value reads rely on both inputs holding numbers.
        /// </summary>
        public RelayCommand ApplyIndexCommand => _applyIndexCommand ?? (_applyIndexCommand = new RelayCommand(() =>
        {
            StartIndex = StartIndexInputVal.Value;
            EndIndex = EndIndexInputVal.Value;

            // StartIndex & EndIndex are to move the saved/found that will not be applied
            // to the 'Unused' slave list (in ScanBusVM)
            var list = SlavePairs.ToList();
            for (var i = 0; i < StartIndex; i++)
            {
                moveSlavesToUnusedList(list[i]);
            }

            // The upper bound of 300 matches the largest end index, 299, allowed by the
            // EndIndexInput rule. Example: range 2 to 297 clears slots 0, 1, 298 and 299.
            for (var i = EndIndex + 1; i < 300; i++)
            {
                moveSlavesToUnusedList(list[i]);
            }
        }));

        /// <summary>
        /// The found side and the saved side are handled independently. A locked slave stays in its
        /// slot, while an unlocked partner in the same pair is still moved to the unused list.
        /// </summary>
        private void moveSlavesToUnusedList(PairBase<BusSlave> pair)
        {
            if (pair.Found != null && !pair.Found.IsLocked)
            {
                ScanBusVM.UnusedFoundList.Add(pair.Found);
                pair.Found = null;
            }

            if (pair.Saved != null && !pair.Saved.IsLocked)
            {
                ScanBusVM.UnusedSavedList.Add(pair.Saved);
                pair.Saved = null;
            }
        }

        /// <summary>
        /// Both texts are read-only displays of the applied indices, built from localized
        /// templates, and they are re-raised by the index setters.
        /// </summary>
        public string CurrentStartIndex => string.Format(LAN.CURRENT_START_INDEX, StartIndex);

        public string CurrentEndIndex => string.Format(LAN.CURRENT_END_INDEX, EndIndex);

        public string StartIndexInput
        {
            get => _startIndexInput;

            set
            {
                if (string.Equals(_startIndexInput, value))
                {
                    return;
                }

                _startIndexInput = value;

                RaisePropertyChanged("StartIndexInputVal");
                RaisePropertyChanged("ApplyIndexCommand");
                RaisePropertyChanged("StartIndexInput");

                // All rules are run, not just this one, because the start rule uses the end input
                // as its upper bound and the end rule uses the start input as its lower bound. A
                // change to one input can therefore flip the other input's result.
                Validator.ValidateAll();
                // This is raised after validation so that the getter reads the fresh rule results.
                RaisePropertyChanged("IsApplyIndexEnabled");
            }
        }

        /// <summary>
        /// A null result is what the validation rules and Apply treat as having no usable index.
        /// </summary>
        public int? StartIndexInputVal => StartIndexInput.ToInt();

        public string EndIndexInput
        {
            get => _endIndexInput;

            set
            {
                if (string.Equals(_endIndexInput, value))
                {
                    return;
                }

                _endIndexInput = value;

                RaisePropertyChanged("EndIndexInputVal");
                RaisePropertyChanged("ApplyIndexCommand");
                RaisePropertyChanged("EndIndexInput");

                Validator.ValidateAll();
                RaisePropertyChanged("IsApplyIndexEnabled");
            }
        }

        public int? EndIndexInputVal => EndIndexInput.ToInt();

        public string AddFoundIndexInput
        {
            get => _addFoundIndexInput;

            set
            {
                if (string.Equals(_addFoundIndexInput, value))
                {
                    return;
                }

                _addFoundIndexInput = value;

                RaisePropertyChanged("AddFoundIndexInputVal");
                RaisePropertyChanged("IsAddFoundEnabled");
                RaisePropertyChanged("AddFoundCommand");
                RaisePropertyChanged("AddFoundIndexInput");

                // Only this field's rule is run, because the add-target rules do not refer to any
                // other input.
                Validator.ValidateCaller("AddFoundIndexInput");
            }
        }

        public int? AddFoundIndexInputVal => AddFoundIndexInput.ToInt();

        public string AddSavedIndexInput
        {
            get => _addSavedIndexInput;

            set
            {
                if (string.Equals(_addSavedIndexInput, value))
                {
                    return;
                }

                _addSavedIndexInput = value;

                RaisePropertyChanged("AddSavedIndexInputVal");
                RaisePropertyChanged("IsAddSavedEnabled");
                RaisePropertyChanged("AddSavedCommand");
                RaisePropertyChanged("AddSavedIndexInput");

                Validator.ValidateCaller("AddSavedIndexInput");
            }
        }

        public int? AddSavedIndexInputVal => AddSavedIndexInput.ToInt();

        /// <summary>
        /// The add buttons depend only on whether the input gives a number. The range and occupancy
        /// checks happen inside the commands.
        /// </summary>
        public bool IsAddSavedEnabled => AddSavedIndexInputVal.HasValue;

        public bool IsAddFoundEnabled => AddFoundIndexInputVal.HasValue;

        /// <summary>
        /// The command works in three phases: a range check, an occupancy check over every target
        /// slot, and then the fill. No slot changes unless both checks pass. Targets are absolute
        /// indices into SlavePairs, not offsets within the window.
        /// </summary>
        public RelayCommand AddFoundCommand => _addFoundCommand ?? (_addFoundCommand = new RelayCommand(() =>
        {
            var targetIndex = AddFoundIndexInputVal.Value;

            // out of range
            var targetEndIndex = targetIndex + SelectedUnusedFoundList.Count - 1; // 选中后最终的Index范围末端
            // With a target of 5 and three selected slaves the block would fill 5 to 7. If 7 is
            // past EndIndex, nothing is moved and the user sees both ends of the block. The start
            // of the block must not be below StartIndex, and the clamping in
            // indexRangeUpdated keeps it in range when the range changes.
            if (targetIndex < StartIndex || targetEndIndex > EndIndex)
            {
                KMessageBox.Show(Locator.MainWindow, string.Format(LAN.DESTINATION_EXCEEDS_INDEX_RANGE, targetIndex, targetEndIndex));
                return;
            }

            // not empty
            for (var i = 0; i < SelectedUnusedFoundList.Count; i++)
            {
                if (SlavePairs[targetIndex + i].Found != null)
                {
                    KMessageBox.Show(Locator.MainWindow, string.Format(LAN.INDEX_IS_NOT_EMPTY, targetIndex + i));
                    return;
                }
            }

            var slotOffset = 0;
            // Slaves fill the slots in selection order. For example, target 5 with selection [A,
            // B] puts A in slot 5 and B in slot 6, and each slave is removed from the unused found
            // list.
            foreach (var foundSlave in SelectedUnusedFoundList)
            {
                SlavePairs[targetIndex + slotOffset].Found = foundSlave;
                ScanBusVM.UnusedFoundList.Remove(foundSlave);
                slotOffset++;
            }
        }));

        /// <summary>
        /// Mirrors AddFoundCommand on the saved side: the same range check and the same
        /// all-or-nothing occupancy check against Saved, then a fill in selection order that
        /// removes each slave from the unused saved list.
        /// </summary>
        public RelayCommand AddSavedCommand => _addSavedCommand ?? (_addSavedCommand = new RelayCommand(() =>
        {
            var targetIndex = AddSavedIndexInputVal.Value;

            // out of range
            var targetEndIndex = targetIndex + SelectedUnusedSavedList.Count - 1; // 选中后最终的Index范围末端
            // Same range check as for found slaves: the whole selected block must end at or before
            // EndIndex and start at or after StartIndex.
            if (targetIndex < StartIndex || targetEndIndex > EndIndex)
            {
                KMessageBox.Show(Locator.MainWindow, string.Format(LAN.DESTINATION_EXCEEDS_INDEX_RANGE, targetIndex, targetEndIndex));
                return;
            }

            // not empty
            for (var i = 0; i < SelectedUnusedSavedList.Count; i++)
            {
                if (SlavePairs[targetIndex + i].Saved != null)
                {
                    KMessageBox.Show(Locator.MainWindow, string.Format(LAN.INDEX_IS_NOT_EMPTY, targetIndex + i));
                    return;
                }
            }

            var slotOffset = 0;
            foreach (var savedSlave in SelectedUnusedSavedList)
            {
                SlavePairs[targetIndex + slotOffset].Saved = savedSlave;
                ScanBusVM.UnusedSavedList.Remove(savedSlave);
                slotOffset++;
            }
        }));

        /// <summary>
        /// Returns the Found slave of each selected pair to the unused found list. Unlike the apply
        /// path, it does not check IsLocked. Pairs with no Found slave are skipped, so no null is
        /// added.
        /// </summary>
        public RelayCommand RemoveFoundCommand => _removeFoundCommand ?? (_removeFoundCommand = new RelayCommand(() =>
        {
            foreach (var slave in SelectedPairsForFound)
            {
                if (slave.Found != null)
                {
                    this.ScanBusVM.UnusedFoundList.Add(slave.Found);
                    slave.Found = null;
                }
            }
        }));

        /// <summary>
        /// The saved-side counterpart of RemoveFoundCommand: empty slots are skipped and locks are
        /// not checked.
        /// </summary>
        public RelayCommand RemoveSavedCommand => _removeSavedCommand ?? (_removeSavedCommand = new RelayCommand(() =>
        {
            foreach (var slave in SelectedPairsForSaved)
            {
                if (slave.Saved != null)
                {
                    this.ScanBusVM.UnusedSavedList.Add(slave.Saved);
                    slave.Saved = null;
                }
            }
        }));

        /// <summary>
        /// Set to true by AutoMatchingCommand. This class never sets it back to false.
        /// </summary>
        public bool IsAutoMatchingDialogVisible
        {
            get => isAutoMatchingDialogVisible;
            set
            {
                if (isAutoMatchingDialogVisible == value) return;

                isAutoMatchingDialogVisible = value;

                RaisePropertyChanged("IsAutoMatchingDialogVisible");
            }
        }

        public RelayCommand CancelWizardCommand
        {
            get => _cancelWizardCommandCommand ?? (_cancelWizardCommandCommand = new RelayCommand(() =>
            {
                // The close request goes out through the MVVM Light messenger, so this step does
                // not need a reference to whatever closes the wizard.
                Messenger.Default.Send(new CloseScanBusWizardMessage(true));
            }));
        }

        public RelayCommand NextStepCommand
        {
            get => _nextStepCommand ?? (_nextStepCommand = new RelayCommand(() =>
            {
                // Moves the wizard to the slave configuration page directly, without running
                // validation or changing any pair.
                _wizardVM.CurrentPage = ScanBusWizardPage.ConfigSlave;
            }));
        }

        public RelayCommand AutoMatchingCommand
        {
            get => _autoMatchingCommand ?? (_autoMatchingCommand = new RelayCommand(() =>
            {
                IsAutoMatchingDialogVisible = true;
            }));
        }

        /// <summary>
        /// The start rule passes 0 and the end input as its bounds, and the end rule passes the
        /// start input and 299, both with IncludeLimit.MinAndMax. Because each rule reads the other
        /// input, the inputs are validated together. The add-target rules only require non-empty
        /// text.
        /// </summary>
        private void AddValidationRules()
        {
            Validator.AddRule("StartIndexInput",
                () => RuleResultHelper.AssertBetween_andNotNull(StartIndexInputVal, 0, EndIndexInputVal, IncludeLimit.MinAndMax));

            Validator.AddRule("EndIndexInput",
                () => RuleResultHelper.AssertBetween_andNotNull(EndIndexInputVal, StartIndexInputVal, 299, IncludeLimit.MinAndMax));

            Validator.AddRule("AddFoundIndexInput",
                () => RuleResultHelper.AssertNotNullOrEmpty(AddFoundIndexInput));

            Validator.AddRule("AddSavedIndexInput",
                () => RuleResultHelper.AssertNotNullOrEmpty(AddSavedIndexInput));
        }

        /// <summary>
        /// Every localized label below depends on this flag, so all of them are re-raised when it
        /// changes.
        /// </summary>
        public bool ForAxes
        {
            get => forAxes;
            set
            {
                if (forAxes == value)
                {
                    return;
                }

                forAxes = value;

                RaisePropertyChanged("StepTitle");

                RaisePropertyChanged("RemovedFoundData");
                RaisePropertyChanged("RemovedSavedData");
                RaisePropertyChanged("ProjectSlave");

                RaisePropertyChanged("FoundData");
                RaisePropertyChanged("FoundSlave");

                RaisePropertyChanged("AddToUse");
                RaisePropertyChanged("RemoveFromUsing");

                RaisePropertyChanged("MoveUpData");
                RaisePropertyChanged("MoveDownData");
                RaisePropertyChanged("MoveUpSlave");
                RaisePropertyChanged("MoveDownSlave");

                RaisePropertyChanged("ForAxes");
            }
        }

        /// <summary>
        /// Each of these labels picks the axis text or the I/O text from the localized strings,
        /// based on ForAxes.
        /// </summary>
        public string StepTitle => ForAxes ? LAN.STEP1_AXES_MATCHING : LAN.STEP1_GALVODOR_MATCHING;

        public string RemovedFoundData => ForAxes ? LAN.REMOVED_FOUND_AXIS : LAN.REMOVED_FOUND_IO;

        public string RemovedSavedData => ForAxes ? LAN.REMOVED_PROJ_AXES : LAN.REMOVED_PROJ_GALVODOR;

        public string ProjectSlave => ForAxes ? LAN.PROJECT_AXIS : LAN.PROJECT_IO;

        public string FoundData => ForAxes ? LAN.FOUND_AXIS_DATA : LAN.FOUND_IO_DATA;

        public string FoundSlave => ForAxes ? LAN.FOUND_AXIS : LAN.FOUND_IO;

        public string AddToUse => ForAxes ? LAN.ADD_TO_AXES_TO_USE : LAN.ADD_TO_GALVODOR_TO_USE;

        public string RemoveFromUsing => ForAxes ? LAN.REMOVE_FROM_AXES_TO_USE : LAN.REMOVE_FROM_GALVODOR_TO_USE;

        public string MoveUpData => ForAxes ? LAN.MOVE_UP_AXIS_DATA : LAN.MOVE_UP_IO_DATA;

        public string MoveDownData => ForAxes ? LAN.MOVE_DOWN_AXIS_DATA : LAN.MOVE_DOWN_IO_DATA;

        public string MoveUpSlave => ForAxes ? LAN.MOVE_UP_PROJECT_AXIS : LAN.MOVE_UP_PROJECT_IO;

        public string MoveDownSlave => ForAxes ? LAN.MOVE_DOWN_PROJECT_AXIS : LAN.MOVE_DOWN_PROJECT_IO;
        #endregion

        #region Private fields
        /// <summary>
        /// The wizard that owns this step. It supplies the ForAxes choice and receives the page
        /// change from NextStepCommand.
        /// </summary>
        private readonly AddSlaveWizardVM _wizardVM;
        private ScanBusVM _scanBusVM;

        /// <summary>
        /// Guards AddValidationRules so it runs only on the first OnEntering.
        /// </summary>
        private bool _isValidationRulesAdded = false;
        private List<PairBase<BusSlave>> _slavePairs;
        private List<PairBase<BusSlave>> _slavePairsInUse;

        /// <summary>
        /// Backing values for StartIndex and EndIndex, as an inclusive range. UpdateSlavePairsInUse
        /// reads them directly.
        /// </summary>
        private int _start;
        private int _end;

        private RelayCommand _applyIndexCommand;

        private string _startIndexInput;
        private string _endIndexInput;

        private string _addFoundIndexInput;
        private string _addSavedIndexInput;

        private RelayCommand _addFoundCommand;

        private RelayCommand _addSavedCommand;

        private List<PairBase<BusSlave>> _selectedPairsForFound;
        private List<PairBase<BusSlave>> _selectedPairsForSaved;

        private RelayCommand _removeFoundCommand;
        private RelayCommand _removeSavedCommand;

        /// <summary>
        /// Slaves selected in the unused lists. The add commands place them in order, starting at
        /// the target index.
        /// </summary>
        private List<BusSlave> _selectedUnusedFoundList;
        private List<BusSlave> _selectedUnusedSavedList;

        private bool isAutoMatchingDialogVisible;
        private RelayCommand _cancelWizardCommandCommand;
        private RelayCommand _nextStepCommand;
        private RelayCommand _autoMatchingCommand;
        private bool forAxes;
        #endregion
    }
}
