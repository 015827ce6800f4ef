/*
 * View model for the first wizard step, where the user ticks which scanned slaves to use. The page
 * calls OnEntering when it appears: it detaches every scanned axis or I/O module from its former
 * pair, exposes the unlocked ones as ConnectedSlaves, and copies the wizard's axis/I/O mode into
 * ForAxes, which drives the titles. NextStepCommand requires at least one ticked slave. It then
 * rebuilds the axis or I/O pairs by matching the ticked slaves by index against the saved ones,
 * refreshes MatchingVM, and moves the wizard to the Matching page.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;

namespace KsTuning.RennoTo
{
    public class SelectSlaveVM : ValidatableViewModel
    {
        private readonly AddSlaveWizardVM _wizardVM;
        private readonly MatchingVM _matchingVM;         // 用于配对
        private ScanBusVM      _scanBusVM;
        private IEnumerable<BusSlave> _connectedSlaves;
        private RelayCommand _selectAllCommand;
        private RelayCommand _unselectAllCommand;
        private RelayCommand _cancelWizardCommandCommand;
        private RelayCommand _nextStepCommand;
        private bool _forAxes;

        public SelectSlaveVM(ScanBusVM scanBusVM, AddSlaveWizardVM wizardVM, MatchingVM matchingVM)
        {
            ScanBusVM = scanBusVM;
            _wizardVM = wizardVM;
            _matchingVM = matchingVM;
        }

        public ScanBusVM ScanBusVM
        {
            get
            {
                return _scanBusVM;
            }
            set
            {
                if (Equals(_scanBusVM, value))
                    return;

                _scanBusVM = value;

                // The commands are created once and cached, so bindings re-read the same
                // instances. Their lambdas reach the scan data through ScanBusVM when they run,
                // which is how a replaced scan source takes effect.
                RaisePropertyChanged(() => SelectAllCommand);
                RaisePropertyChanged(() => UnselectAllCommand);
                RaisePropertyChanged(() => NextStepCommand);
                RaisePropertyChanged(() => ScanBusVM);
            }
        }

        public void OnEntering()
        {
            if (_wizardVM.ForAxes)
            {
                // 每个 slave 只同时有一个 pair 
                foreach (var item in this.ScanBusVM.ConnectedAxes)
                {
                    // Parent is cleared on every scanned axis, locked or not, before the list is
                    // filtered.
                    item.Parent = null;
                }

                // Where is deferred, so IsLocked is checked again each time the view enumerates
                // ConnectedSlaves rather than once here.
                ConnectedSlaves = this.ScanBusVM.ConnectedAxes.Where(a => !a.IsLocked);
            }
            else
            {
                // 每个 slave 只同时有一个 pair 
                foreach (var item in this.ScanBusVM.FoundIoModules)
                {
                    item.Parent = null;
                }

                ConnectedSlaves = this.ScanBusVM.FoundIoModules.Where(a => !a.IsLocked);
            }

            // ForAxes is set after ConnectedSlaves, and its setter raises notices only when the
            // mode differs from the last visit.
            ForAxes = _wizardVM.ForAxes;
        }

        public IEnumerable<BusSlave> ConnectedSlaves
        {
            get
            {
                return _connectedSlaves;
            }
            set
            {

                // Each OnEntering call builds a new LINQ query, which Equals treats as a different
                // object, so the change notice is raised on every visit.
                if (Equals(_connectedSlaves, value))
                    return;

                _connectedSlaves = value;
                RaisePropertyChanged(() => ConnectedSlaves);
            }
        }


        public RelayCommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand
                    ?? (_selectAllCommand = new RelayCommand(
                    () =>
                    {
                        // This walks the full scanned collection rather than ConnectedSlaves and
                        // skips locked slaves.
                        foreach (var item in this.ForAxes ? ScanBusVM.ConnectedAxes : ScanBusVM.FoundIoModules)
                        {
                            if (!item.IsLocked)
                            {
                                item.IsSelected = true;
                            }
                        }
                    }));
            }
        }

        public RelayCommand UnselectAllCommand
        {
            get
            {
                return _unselectAllCommand
                    ?? (_unselectAllCommand = new RelayCommand(
                    () =>
                    {
                        // Unlike SelectAllCommand, this also unticks locked slaves.
                        foreach (var item in this.ForAxes ? ScanBusVM.ConnectedAxes : ScanBusVM.FoundIoModules)
                        {
                            item.IsSelected = false;
                        }
                    }));
            }
        }


        public RelayCommand CancelWizardCommand
        {
            get
            {
                // This view model only sends the message on the default messenger; closing is done
                // by whoever receives it.
                return _cancelWizardCommandCommand ?? (_cancelWizardCommandCommand = new RelayCommand(() => Messenger.Default.Send(new CloseScanBusWizardMessage(true))));
            }
        }


        public RelayCommand NextStepCommand
        {
            get
            {
                return _nextStepCommand
                    ?? (_nextStepCommand = new RelayCommand(
                    () =>
                    {
                        // 配对：是否都匹配, 根据当前 axis/IO 选择, 操作不同的集合
                        if (_wizardVM.ForAxes)
                        {
                            // With nothing ticked, a message box is shown and the wizard stays on
                            // this page. This branch reads _wizardVM.ForAxes directly rather than
                            // the ForAxes property.
                            if (this.ScanBusVM.ConnectedAxes.All(a => !a.IsSelected))
                            {
                                KMessageBox.Show(Locator.MainWindow, LAN.NO_AXES_SELECTED);
                                return;
                            }
                            // The found and saved links of the old pairs are cleared before the
                            // new list replaces them. Matching takes the ticked slaves as a list,
                            // together with what GetSavedAxesCopy returns.
                            this.ScanBusVM.AxisPairs_ClearFoundAndSaved();
                            this.ScanBusVM.AxisPairs = PairMatcher<BusAxisPair, BusSlave>.MatchByIndex(this.ScanBusVM.ConnectedAxes.Where(a => a.IsSelected).ToList(), this.ScanBusVM.GetSavedAxesCopy());
                        }
                        else
                        {
                            if (this.ScanBusVM.FoundIoModules.All(a => !a.IsSelected))
                            {
                                KMessageBox.Show(Locator.MainWindow, LAN.NO_GALVODOR_SELECTED);
                                return;
                            }
                            this.ScanBusVM.IoPairs_ClearFoundAndSaved();
                            this.ScanBusVM.IoPairs = PairMatcher<BusIoPair, BusSlave>.MatchByIndex(this.ScanBusVM.FoundIoModules.Where(a => a.IsSelected).ToList(), this.ScanBusVM.GetSavedIoModulesCopy());
                        }

                        // MatchingVM is refreshed after the new pairs are stored on ScanBusVM and
                        // before the page switches, so the Matching page opens on this selection.
                        _matchingVM.UpdateSlavePairs();

                        _matchingVM.UpdateStartEndIndex();
                        _matchingVM.UpdateSlavePairsInUse();

                        _wizardVM.CurrentPage = ScanBusWizardPage.Matching;
                    }));
            }
        }

        public bool ForAxes
        {
            get { return _forAxes; }
            set
            {
                if (_forAxes == value)
                    return;

                _forAxes = value;

                RaisePropertyChanged(() => SelectAllCommand);
                RaisePropertyChanged(() => UnselectAllCommand);
                RaisePropertyChanged(() => StepTitle);
                RaisePropertyChanged(() => CheckTheSlaves);
                RaisePropertyChanged(() => FoundSlave);
                RaisePropertyChanged(() => ForAxes);
            }
        }


        /// <summary>
        /// StepTitle, CheckTheSlaves and FoundSlave return I/O text when ForAxes is false and axis
        /// text when it is true. The ForAxes setter raises their change notices.
        /// </summary>
        public string StepTitle
        {
            get
            {
                if (!ForAxes)
                    return LAN.STEP1_SELECT_GALVODOR;
                return LAN.STEP1_SELECT_AXES;
            }
        }
        public string CheckTheSlaves
        {
            get
            {
                if (!ForAxes)
                    return LAN.SELECT_GALVODOR_TO_USE;
                return LAN.SELECT_AXES_TO_USE;
            }
        }
        public string FoundSlave
        {
            get
            {
                if (!ForAxes)
                    return LAN.FOUND_IO;
                return LAN.FOUND_AXIS;
            }
        }
    }
}
