using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// The add-slave wizard of the LogicLab plug-in: select found slaves, match them to the
    /// project's modules, then configure and save them. Its steps register themselves in Steps
    /// and are told when the wizard closes.
    /// </summary>
    public class AddSlaveWizardVM : ValidatableViewModel
    {
        private bool _forAxes;
        private bool _addAllDevicesMode;
        private ScanBusWizardPage _currentPage = ScanBusWizardPage.SelectSlave;

        public List<IWizardStep> Steps { get; } = new List<IWizardStep>();

        /// <summary>
        /// Axes or IO modules.
        /// </summary>
        public bool ForAxes
        {
            get => _forAxes;
            set => Set(ref _forAxes, value);
        }

        /// <summary>
        /// Every found device is added, axes and IO modules, without the selection step.
        /// </summary>
        public bool AddAllDevicesMode
        {
            get => _addAllDevicesMode;
            set => Set(ref _addAllDevicesMode, value);
        }

        public ScanBusWizardPage CurrentPage
        {
            get => _currentPage;
            set
            {
                if (!Set(ref _currentPage, value))
                    return;
                RaisePropertyChanged(nameof(IsSelectSlaveVisible));
                RaisePropertyChanged(nameof(IsMatchingVisible));
                RaisePropertyChanged(nameof(IsConfigSlaveVisible));
            }
        }

        public bool IsSelectSlaveVisible => CurrentPage == ScanBusWizardPage.SelectSlave;

        public bool IsMatchingVisible => CurrentPage == ScanBusWizardPage.Matching;

        public bool IsConfigSlaveVisible => CurrentPage == ScanBusWizardPage.ConfigSlave;

        /// <summary>
        /// Called when the wizard window opens.
        /// </summary>
        public void Start()
        {
            CurrentPage = AddAllDevicesMode ? ScanBusWizardPage.ConfigSlave : ScanBusWizardPage.SelectSlave;
        }

        /// <summary>
        /// Called when the wizard window closes, saved or cancelled.
        /// </summary>
        public void Exit()
        {
            foreach (var step in Steps)
                step.OnExitWizard();
        }
    }
}
