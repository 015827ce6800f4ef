using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// The last step of the add-slave wizard: the pairs in use are configured (an axis's unit, the
    /// variables of an IO module) and saved into the project. A found device without a project
    /// module becomes a new module of the same identity.
    /// </summary>
    public class ConfigSlaveVM : ValidatableViewModel, IWizardStep
    {
        private readonly AddSlaveWizardVM _wizardVM;
        private readonly ScanBusVM _scanBusVM;
        private readonly MatchingVM _matchingVM;
        private readonly PairSaver _pairSaver;
        private List<BusPair> _axisPairs = new List<BusPair>();
        private List<BusPair> _ioPairs = new List<BusPair>();
        private RelayCommand _finishCommand;
        private RelayCommand _previousStepCommand;
        private RelayCommand _matchingCommand;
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
            _scanBusVM.FoundIoModules.ForEach(a => a.IsSelected = true);
            _scanBusVM.AxisPairs_ClearFoundAndSaved();
            _scanBusVM.AxisPairs = PairMatcher<BusAxisPair, BusSlave>.MatchByIndex(_scanBusVM.ConnectedAxes, _scanBusVM.GetSavedAxesCopy());
            _scanBusVM.IoPairs_ClearFoundAndSaved();
            _scanBusVM.IoPairs = PairMatcher<BusIoPair, BusSlave>.MatchByIndex(_scanBusVM.FoundIoModules, _scanBusVM.GetSavedIoModulesCopy());
        }

        /// <summary>
        /// Called when the step is shown: the pairs to save are those in use (every pair in add-all
        /// mode) that hold a device, and a found device without a project module gets its new module
        /// here, so that it is configured before it is saved.
        /// </summary>
        public void OnEntering()
        {
            var pairs = _wizardVM.AddAllDevicesMode
                ? _scanBusVM.AxisPairs.Cast<BusPair>().Concat(_scanBusVM.IoPairs)
                : _matchingVM.SlavePairsInUse.Cast<BusPair>();
            var toSave = pairs.Where(a => a.Saved != null || a.Found != null).ToList();
            foreach (var pair in toSave.Where(a => a.Saved == null))
                pair.Saved = new BusSlave(pair.Found) { IsNewlyCreated = true };
            AxisPairs = toSave.OfType<BusAxisPair>().Cast<BusPair>().ToList();
            IoPairs = toSave.OfType<BusIoPair>().Cast<BusPair>().ToList();
        }

        public List<BusPair> AxisPairs
        {
            get => _axisPairs;
            private set
            {
                if (Set(ref _axisPairs, value))
                    RaisePropertyChanged(nameof(HasAxisPairs));
            }
        }

        public List<BusPair> IoPairs
        {
            get => _ioPairs;
            private set
            {
                if (Set(ref _ioPairs, value))
                    RaisePropertyChanged(nameof(HasIoPairs));
            }
        }

        public bool HasAxisPairs => AxisPairs.Count > 0;

        public bool HasIoPairs => IoPairs.Count > 0;

        /// <summary>
        /// The types the variables of a new IO module can take.
        /// </summary>
        public IEnumerable<IEC_Type> AvailableIoTypes => IEC_Type_Helper.GetSupportedIoType();

        public void Save()
        {
            _pairSaver.SavePairsToProject(AxisPairs, true);
            _pairSaver.SavePairsToProject(IoPairs, false);
            Messenger.Default.Send(new CloseScanBusWizardMessage(false));
        }

        public RelayCommand FinishCommand => _finishCommand ?? (_finishCommand = new RelayCommand(Save));

        /// <summary>
        /// Back to the selection; in add-all mode there was none.
        /// </summary>
        public RelayCommand PreviousStepCommand => _previousStepCommand ?? (_previousStepCommand = new RelayCommand(() =>
            _wizardVM.CurrentPage = ScanBusWizardPage.SelectSlave, () => !_wizardVM.AddAllDevicesMode));

        /// <summary>
        /// To the matching step, where the pairs are changed by hand; in add-all mode every device
        /// keeps its index.
        /// </summary>
        public RelayCommand MatchingCommand => _matchingCommand ?? (_matchingCommand = new RelayCommand(() =>
            _wizardVM.CurrentPage = ScanBusWizardPage.Matching, () => !_wizardVM.AddAllDevicesMode));

        public RelayCommand CancelWizardCommand => _cancelWizardCommand ?? (_cancelWizardCommand = new RelayCommand(() =>
            Messenger.Default.Send(new CloseScanBusWizardMessage(true))));

        public void OnExitWizard()
        {
        }
    }
}
