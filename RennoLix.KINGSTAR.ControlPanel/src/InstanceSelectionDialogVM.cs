using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    /// <summary>
    /// The start-up choice of the KINGSTAR instance among the configured ones, and whether a
    /// desktop shortcut is made for it. The first instance is preselected.
    /// </summary>
    public sealed class InstanceSelectionDialogVM : PropertyChangedBase
    {
        public InstanceSelectionDialogVM(List<int> configuredInstances)
        {
            Instances = configuredInstances;
            SelectedInstance = configuredInstances.FirstOrDefault();
        }

        public List<int> Instances { get; }

        private int _selectedInstance;
        public int SelectedInstance
        {
            get => _selectedInstance;
            set { if (_selectedInstance == value) return; _selectedInstance = value; RaisePropertyChanged(); }
        }

        private bool _createDesktopShortcut;
        public bool CreateDesktopShortcut
        {
            get => _createDesktopShortcut;
            set { if (_createDesktopShortcut == value) return; _createDesktopShortcut = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Set by the dialog's OK button; closing the dialog any other way leaves it false.
        /// </summary>
        public bool IsOkClicked { get; set; }
    }
}
