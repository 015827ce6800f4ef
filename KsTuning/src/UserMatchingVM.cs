/*
 * Backs one step of the device matching wizard, for axes or for IO modules as ForAxes says,
 * editing which saved slave sits in each pair. It reads the pair list from the shared
 * DeviceMatchingVM, exposes pairs 0..EndIndex as SlavePairsInUse, and moves saved slaves between
 * those pairs and the UnusedSavedList pool. Applying a smaller end index pushes unlocked saved
 * slaves beyond it into the pool, and AddSaved and RemoveSaved move them back and forth. The pair
 * objects are the ones DeviceMatchingVM holds, so FinishCommand saves the edits made here.
 * Navigation commands only change DeviceMatchingVM.CurrentPage.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace KsTuning
{
    public class UserMatchingVM : ValidatableViewModel
    {
        /// <summary>
        /// Set only in the constructor; it ensures AddValidationRules registers the two rules once
        /// for this instance.
        /// </summary>
        readonly bool _isValidationRulesAdded;

        #region properties

        private DeviceMatchingVM _deviceMatchingVM;
        /// <summary>
        /// The setter re-raises the visibility and navigation members because their getters read
        /// this object.
        /// </summary>
        public DeviceMatchingVM DeviceMatchingVM
        {
            get
            {
                return _deviceMatchingVM;
            }
            private set
            {
                if (Equals(_deviceMatchingVM, value))
                {
                    return;
                }
                _deviceMatchingVM = value;
                RaisePropertyChanged("IsNextButtonVisible");
                RaisePropertyChanged("IsFinishButtonVisible");
                RaisePropertyChanged("NextStepCommand");
                RaisePropertyChanged("PreviousStepCommand");
                RaisePropertyChanged("FinishCommand");
                RaisePropertyChanged("DeviceMatchingVM");
            }
        }

        private DevAutoMatchingVM _devAutoMatchVM;
        /// <summary>
        /// Created in the constructor with a reference back to this view model.
        /// </summary>
        public DevAutoMatchingVM DevAutoMatchingVM
        {
            get
            {
                return _devAutoMatchVM;
            }
            private set
            {
                if (Equals(_devAutoMatchVM, value))
                {
                    return;
                }
                _devAutoMatchVM = value;
                RaisePropertyChanged("DevAutoMatchingVM");
            }
        }

        private List<PairBase<DevSlave>> _slavePairs;
        /// <summary>
        /// Full pair list for the current kind; AddSavedCommand indexes it directly by pair index,
        /// including pairs beyond EndIndex.
        /// </summary>
        private List<PairBase<DevSlave>> SlavePairs
        {
            get
            {
                return _slavePairs;
            }
            set
            {
                if (Equals(_slavePairs, value))
                {
                    return;
                }
                _slavePairs = value;
                RaisePropertyChanged("ApplyIndexCommand");
                RaisePropertyChanged("AddSavedCommand");
                RaisePropertyChanged("SlavePairs");
            }
        }

        private List<PairBase<DevSlave>> _slavePairsInUse;
        /// <summary>
        /// The prefix 0..EndIndex shown in the grid and passed to the mover in the code-behind.
        /// </summary>
        public List<PairBase<DevSlave>> SlavePairsInUse
        {
            get
            {
                return _slavePairsInUse;
            }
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

        private List<PairBase<DevSlave>> _selectedPairsForSaved;
        public List<PairBase<DevSlave>> SelectedPairsForSaved
        {
            get
            {
                return _selectedPairsForSaved;
            }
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

        private List<DevSlave> _selectedUnusedSavedList;
        /// <summary>
        /// Selection order matters: AddSavedCommand places these slaves, in this order, into
        /// consecutive pairs.
        /// </summary>
        public List<DevSlave> SelectedUnusedSavedList
        {
            get
            {
                return _selectedUnusedSavedList;
            }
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
        /// Saved slaves not attached to any pair; ApplyIndexCommand and RemoveSavedCommand add to
        /// it, AddSavedCommand takes from it.
        /// </summary>
        private ObservableCollection<DevSlave> _unusedSavedList = new ObservableCollection<DevSlave>();
        public ObservableCollection<DevSlave> UnusedSavedList
        {
            get
            {
                return _unusedSavedList;
            }
            set
            {
                if (Equals(_unusedSavedList, value))
                {
                    return;
                }
                _unusedSavedList = value;
                RaisePropertyChanged("ApplyIndexCommand");
                RaisePropertyChanged("AddSavedCommand");
                RaisePropertyChanged("RemoveSavedCommand");
                RaisePropertyChanged("UnusedSavedList");
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Runs after each EndIndex change; clamps the add start index, e.g. EndIndex 5 with input
        /// "8" becomes "5", and a negative EndIndex leaves the input untouched.
        /// </summary>
        private void indexRangeUpdated()
        {
            UpdateSlavePairsInUse();
            if (AddSavedIndexInputVal > EndIndex && EndIndex >= 0) AddSavedIndexInput = EndIndex.ToString();
        }

        public void UpdateSlavePairs()
        {
            // Cast and ToList make a new list holding the same pair objects, so setting Saved on
            // them changes the pairs in DeviceMatchingVM.
            SlavePairs = ForAxes ? DeviceMatchingVM.AxisPairs.Cast<PairBase<DevSlave>>().ToList() : DeviceMatchingVM.IoPairs.Cast<PairBase<DevSlave>>().ToList();
        }

        public void UpdateParisEndIndex()
        {
            // Mirrors EndIndex into the input box, so IsApplyIndexEnabled starts out false.
            EndIndex = ForAxes ? DeviceMatchingVM.AxisPairsEndIndex : DeviceMatchingVM.IoPairsEndIndex;
            EndIndexInput = EndIndex.ToString();
        }

        public void UpdateSlavePairsInUse()
        {
            // Take(_end + 1) keeps pairs 0.._end: EndIndex 3 gives four pairs, and a negative
            // EndIndex gives an empty list.
            SlavePairsInUse = SlavePairs.Take(_end + 1).ToList();//index선택으로 바꾸지 않고, 선택된 End 까지 모두 보여줌
        }

        int _end;//0 means only 0 index item is valid
        public int EndIndex
        {
            get
            {
                return _end;
            }
            set
            {
                // Returning early on an equal value means indexRangeUpdated only runs on a real
                // change.
                if (_end == value)
                {
                    return;
                }
                _end = value;
                RaisePropertyChanged("IsApplyIndexEnabled");
                RaisePropertyChanged("ApplyIndexCommand");
                RaisePropertyChanged("CurrentEndIndex");
                RaisePropertyChanged("AddSavedCommand");
                RaisePropertyChanged("EndIndex");

                indexRangeUpdated();
            }
        }

        public bool IsApplyIndexEnabled
        {
            get
            {
                // Enabled only when the input passes the 0..299 rule and differs from the current
                // end; e.g. EndIndex 10 with input "10" stays disabled.
                if (!Validator.GetResult("EndIndexInput").IsValid) return false;
                return EndIndexInputVal != EndIndex;
            }
        }

        RelayCommand _applyIndexCommand;
        public RelayCommand ApplyIndexCommand
        {
            get
            {
                return _applyIndexCommand ?? (_applyIndexCommand = new RelayCommand(
                  () =>
                  {
                      // Uses Value directly, relying on the EndIndexInput rule that guards
                      // enablement; setting EndIndex first refreshes SlavePairsInUse before slaves
                      // are moved out.
                      EndIndex = EndIndexInputVal.Value;
                      var tempList = SlavePairs.ToList();

                      // Visits every index after the new end up to 299, the rule's upper bound;
                      // e.g. EndIndex 9 clears pairs 10..299 of their unlocked saved slaves.
                      for (int i = EndIndex + 1; i < 300; i++)
                      {
                          moveSlavesToUnusedList(tempList[i]);
                      }
                  }));
            }
        }

        private void moveSlavesToUnusedList(PairBase<DevSlave> pair)
        {
            // Locked saved slaves stay in their pair even when it lies beyond the end index.
            if (pair.Saved != null && !pair.Saved.IsLocked)
            {
                UnusedSavedList.Add(pair.Saved);
                pair.Saved = null;
            }
        }

        public string CurrentEndIndex
        {
            get
            {
                return string.Format(LAN.CURRENT_END_INDEX, EndIndex);
            }
        }

        string _endIndexInput;//user input string
        public string EndIndexInput
        {
            get
            {
                return _endIndexInput;
            }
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
                // Validation runs before IsApplyIndexEnabled is raised, so that getter reads the
                // fresh rule result.
                Validator.ValidateAll();
                RaisePropertyChanged("IsApplyIndexEnabled");
            }
        }

        public int? EndIndexInputVal
        {
            get
            {
                return EndIndexInput.ToInt();
            }
        }

        /// <summary>
        /// Starts at "0" so adding targets the first pair by default.
        /// </summary>
        string _addSavedIndexInput = "0";
        public string AddSavedIndexInput
        {
            get
            {
                return _addSavedIndexInput;
            }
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
                // Only the add-index rule is rechecked here, leaving the end-index result as it
                // was.
                Validator.ValidateCaller("AddSavedIndexInput");
            }
        }

        public int? AddSavedIndexInputVal
        {
            get
            {
                return AddSavedIndexInput.ToInt();
            }
        }

        public bool IsAddSavedEnabled
        {
            get
            {
                // Checks only that the text parses; the range is checked when AddSavedCommand
                // runs.
                return AddSavedIndexInputVal != null;
            }
        }

        RelayCommand _addSavedCommand;
        public RelayCommand AddSavedCommand
        {
            get
            {
                return _addSavedCommand ?? (_addSavedCommand = new RelayCommand(
                  () =>
                  {
                      // 선택한 Slave를 Saved Pair로 연결한다.

                      int startIndex = AddSavedIndexInputVal.Value;
                      // e.g. start 2 with three selected slaves gives end 4, which is rejected if
                      // EndIndex is below 4.
                      int endIndex = startIndex + SelectedUnusedSavedList.Count - 1;
                      if (startIndex < 0 || endIndex > EndIndex)
                      {
                          KMessageBox.Show(Locator.MainWindow, string.Format(LAN.DESTINATION_EXCEEDS_INDEX_RANGE, startIndex, endIndex));
                          return;
                      }

                      // All target pairs are checked before any is changed, so a rejection leaves
                      // both the pairs and the pool untouched.
                      for (int i = 0; i < SelectedUnusedSavedList.Count; i++)
                      {
                          if (SlavePairs[startIndex + i].Saved != null)
                          {
                              KMessageBox.Show(Locator.MainWindow, string.Format(LAN.INDEX_IS_NOT_EMPTY, startIndex + i));
                              return;
                          }
                      }

                      int offset = 0;
                      // Enumerates SelectedUnusedSavedList, a separate list, so removing from
                      // UnusedSavedList inside the loop does not disturb iteration; slave i goes
                      // to pair startIndex + i.
                      foreach (var slave in SelectedUnusedSavedList)
                      {
                          SlavePairs[startIndex + offset].Saved = slave;
                          UnusedSavedList.Remove(slave);
                          offset++;
                      }
                  }));
            }
        }

        RelayCommand _removeSavedCommand;
        public RelayCommand RemoveSavedCommand
        {
            get
            {
                return _removeSavedCommand ?? (_removeSavedCommand = new RelayCommand(
                  () =>
                  {
                      // Pairs without a saved slave are skipped; each removed slave returns to the
                      // pool.
                      foreach (var pair in SelectedPairsForSaved)
                      {
                          // 선택한 Pair의 Save를 삭제한다.
                          if (pair.Saved != null)
                          {
                              UnusedSavedList.Add(pair.Saved);
                              pair.Saved = null;
                          }
                      }
                  }));
            }
        }

        private bool _isAutoMatchingDialogVisible = false;
        public bool IsAutoMatchingDialogVisible
        {
            get
            {
                return _isAutoMatchingDialogVisible;
            }
            set
            {
                if (_isAutoMatchingDialogVisible == value)
                {
                    return;
                }
                _isAutoMatchingDialogVisible = value;
                RaisePropertyChanged("IsAutoMatchingDialogVisible");
            }
        }

        public bool IsNextButtonVisible
        {
            get
            {
                // This and IsFinishButtonVisible are exact negations, so exactly one of Next and
                // Finish is shown: Next only on the axes step when IO matching is also needed.
                return ForAxes && DeviceMatchingVM.IsIoModulesMatchingNeeded;
            }
        }

        public bool IsFinishButtonVisible
        {
            get
            {
                return !ForAxes || !DeviceMatchingVM.IsIoModulesMatchingNeeded;
            }
        }

        RelayCommand _cancelWizardCommandCommand;
        public RelayCommand CancelWizardCommand
        {
            get
            {
                return _cancelWizardCommandCommand ?? (_cancelWizardCommandCommand = new RelayCommand(
                  () =>
                  {
                      Messenger.Default.Send(new CloseDeviceMatchingWizardMessage(true));
                  }));
            }
        }

        RelayCommand _nextStepCommand;
        public RelayCommand NextStepCommand
        {
            get
            {
                return _nextStepCommand ?? (_nextStepCommand = new RelayCommand(
                    () =>
                    {
                        DeviceMatchingVM.CurrentPage = DeviceMatchingWizardPage.IoModulesMatching;
                    }));
            }
        }

        RelayCommand _previousStepCommand;
        public RelayCommand PreviousStepCommand
        {
            get
            {
                return _previousStepCommand ?? (_previousStepCommand = new RelayCommand(
                    () =>
                    {
                        // The axes step goes back to Start; the IO step goes back to axes matching
                        // when that step is needed, otherwise to Start.
                        if (ForAxes)
                        {
                            DeviceMatchingVM.CurrentPage = DeviceMatchingWizardPage.Start;
                        }
                        else
                        {
                            DeviceMatchingVM.CurrentPage = DeviceMatchingVM.IsAxesMatchingNeeded ? DeviceMatchingWizardPage.AxesMatching : DeviceMatchingWizardPage.Start;
                        }
                    }));
            }
        }

        RelayCommand _finishCommand;
        public RelayCommand FinishCommand
        {
            get
            {
                return _finishCommand ?? (_finishCommand = new RelayCommand(
                    () =>
                    {
                        // Saves through the shared DeviceMatchingVM, whose pair objects this step
                        // has edited.
                        DeviceMatchingVM.Save();
                    }));
            }
        }

        RelayCommand _autoMatchingCommand;
        public RelayCommand AutoMatchingCommand
        {
            get
            {
                return _autoMatchingCommand ?? (_autoMatchingCommand = new RelayCommand(
                    () =>
                    {
                        // Only sets the flag that shows the auto-matching dialog.
                        IsAutoMatchingDialogVisible = true;
                    }));
            }
        }

        private void AddValidationRules()
        {
            Validator.AddRule("EndIndexInput", () =>
            {
                // Accepts 0..299 inclusive; text that does not parse to a number fails.
                var result = RuleResultHelper.AssertBetween_andNotNull(EndIndexInputVal, 0, 299, IncludeLimit.MinAndMax);
                result.HasError();
                return result;
            });

            Validator.AddRule("AddSavedIndexInput", () => RuleResultHelper.AssertNotNullOrEmpty(AddSavedIndexInput));
        }
        #endregion

        #region ctor
        public UserMatchingVM(bool forAxes, DeviceMatchingVM deviceMatchingVM)
        {
            // ForAxes is set first because the pair list, end index and labels all read it.
            ForAxes = forAxes;
            DeviceMatchingVM = deviceMatchingVM;
            DevAutoMatchingVM = new DevAutoMatchingVM(forAxes, deviceMatchingVM, this);

            SelectedPairsForSaved = new List<PairBase<DevSlave>>();
            SelectedUnusedSavedList = new List<DevSlave>();

            // SlavePairs must be filled before the end index is set, since the EndIndex setter
            // reads it through UpdateSlavePairsInUse.
            UpdateSlavePairs();
            UpdateParisEndIndex();
            // Still needed when the end index is 0, because the EndIndex setter then returns early
            // and SlavePairsInUse would remain null.
            UpdateSlavePairsInUse();//end index 변경 되거나 소스 list가 바뀔 때 호출

            if (!_isValidationRulesAdded)
            {
                AddValidationRules();
                _isValidationRulesAdded = true;
            }
        }
        #endregion

        #region translates
        bool _forAxes;
        /// <summary>
        /// Every label getter below reads this flag, so the setter raises all of them along with
        /// the navigation members.
        /// </summary>
        public bool ForAxes
        {
            get
            {
                return _forAxes;
            }
            set
            {
                if (_forAxes == value)
                {
                    return;
                }
                _forAxes = value;
                RaisePropertyChanged("IsNextButtonVisible");
                RaisePropertyChanged("IsFinishButtonVisible");
                RaisePropertyChanged("PreviousStepCommand");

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
        /// Each label picks the axes or IO text from LAN according to ForAxes.
        /// </summary>
        public string StepTitle
        {
            get
            {
                return ForAxes ? LAN.STEP1_AXES_MATCHING : LAN.STEP1_GALVODOR_MATCHING;
            }
        }
        public string RemovedFoundData
        {
            get
            {
                return ForAxes ? LAN.REMOVED_FOUND_AXIS : LAN.REMOVED_FOUND_IO;
            }
        }
        public string RemovedSavedData
        {
            get
            {
                return ForAxes ? LAN.REMOVED_PROJ_AXES : LAN.REMOVED_PROJ_GALVODOR;
            }
        }
        public string ProjectSlave
        {
            get
            {
                return ForAxes ? LAN.PROJECT_AXIS : LAN.PROJECT_IO;
            }
        }
        public string FoundData
        {
            get
            {
                return ForAxes ? LAN.FOUND_AXIS_DATA : LAN.FOUND_IO_DATA;
            }
        }
        public string FoundSlave
        {
            get
            {
                return ForAxes ? LAN.FOUND_AXIS : LAN.FOUND_IO;
            }
        }
        public string AddToUse
        {
            get
            {
                return ForAxes ? LAN.ADD_TO_AXES_TO_USE : LAN.ADD_TO_GALVODOR_TO_USE;
            }
        }
        public string RemoveFromUsing
        {
            get
            {
                return ForAxes ? LAN.REMOVE_FROM_AXES_TO_USE : LAN.REMOVE_FROM_GALVODOR_TO_USE;
            }
        }
        public string MoveUpData
        {
            get
            {
                return ForAxes ? LAN.MOVE_UP_AXIS_DATA : LAN.MOVE_UP_IO_DATA;
            }
        }
        public string MoveDownData
        {
            get
            {
                return ForAxes ? LAN.MOVE_DOWN_AXIS_DATA : LAN.MOVE_DOWN_IO_DATA;
            }
        }
        public string MoveUpSlave
        {
            get
            {
                return ForAxes ? LAN.MOVE_UP_PROJECT_AXIS : LAN.MOVE_UP_PROJECT_IO;
            }
        }
        public string MoveDownSlave
        {
            get
            {
                return ForAxes ? LAN.MOVE_DOWN_PROJECT_AXIS : LAN.MOVE_DOWN_PROJECT_IO;
            }
        }
        #endregion
    }

}
