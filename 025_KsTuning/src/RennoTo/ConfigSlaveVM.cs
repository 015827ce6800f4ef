using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// The last step of the add-slave wizard: the pairs in use are saved into the project. A found
    /// device without a project module becomes a new module of the same identity.
    /// </summary>
    public class ConfigSlaveVM : ValidatableViewModel, IWizardStep
    {
        private readonly AddSlaveWizardVM _wizardVM;
        private readonly ScanBusVM _scanBusVM;
        private readonly MatchingVM _matchingVM;
        private readonly PairSaver _pairSaver;
        private RelayCommand _finishCommand;
        private RelayCommand _previousStepCommand;
        private RelayCommand _cancelWizardCommand;

        public ConfigSlaveVM(AddSlaveWizardVM wizardVM, ScanBusVM scanBusVM, MatchingVM matchingVM, PairSaver pairSaver)
        {
            _wizardVM = wizardVM;
            _scanBusVM = scanBusVM;
            _matchingVM = matchingVM;
            _pairSaver = pairSaver;
            _wizardVM.Steps.Add(this);
        }

        /// <summary>
        /// In add-all mode every found device of both kinds is selected and paired by index with the
        /// project's modules.
        /// </summary>
        public void PrepareAddAllDevices()
        {
            _scanBusVM.ConnectedAxes.ForEach(a => a.IsSelected = true);
            _scanBusVM.FoundGalvoDor.ForEach(a => a.IsSelected = true);
            _scanBusVM.AxisPairs_ClearFoundAndSaved();
            _scanBusVM.AxisPairs = PairMatcher<BusAxisPair, BusSlave>.MatchByIndex(_scanBusVM.ConnectedAxes, _scanBusVM.GetSavedAxesCopy());
            _scanBusVM.IoPairs_ClearFoundAndSaved();
            _scanBusVM.IoPairs = PairMatcher<BusIoPair, BusSlave>.MatchByIndex(_scanBusVM.FoundGalvoDor, _scanBusVM.GetSavedGalvodorCopy());
        }

        public void Save()
        {
            if (_wizardVM.AddAllDevicesMode)
            {
                SavePairs(_scanBusVM.AxisPairs, true);
                SavePairs(_scanBusVM.IoPairs, false);
            }
            else
            {
                SavePairs(_matchingVM.SlavePairsInUse.Cast<BusPair>(), _wizardVM.ForAxes);
            }
            Messenger.Default.Send(new CloseScanBusWizardMessage(false));
        }

        private void SavePairs(IEnumerable<BusPair> pairs, bool forAxes)
        {
            var toSave = pairs.Where(a => a.Saved != null || a.Found != null).ToList();
            foreach (var pair in toSave.Where(a => a.Saved == null))
                pair.Saved = new BusSlave(pair.Found) { IsNewlyCreated = true };
            _pairSaver.SavePairsToProject(toSave, forAxes);
        }

        public RelayCommand FinishCommand => _finishCommand ?? (_finishCommand = new RelayCommand(Save));

        public RelayCommand PreviousStepCommand => _previousStepCommand ?? (_previousStepCommand = new RelayCommand(() =>
            _wizardVM.CurrentPage = ScanBusWizardPage.SelectSlave));

        public RelayCommand CancelWizardCommand => _cancelWizardCommand ?? (_cancelWizardCommand = new RelayCommand(() =>
            Messenger.Default.Send(new CloseScanBusWizardMessage(true))));

        public void OnExitWizard()
        {
        }
    }
}
