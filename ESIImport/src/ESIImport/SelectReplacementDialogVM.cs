/*
 * Backs a dialog listing device and module replacements to choose from. It keeps the two lists as
 * given and reports whether each has entries. It offers four commands that set or clear Replace on
 * every entry of one list. Each command is created on first read and reused. Since every row
 * raises its own change, bound check boxes follow a select-all.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class SelectReplacementDialogVM : PropertyChangedBase
    {
        private RelayCommand _selectAllModulesCommand;
        private RelayCommand _unselectAllModulesCommand;
        private RelayCommand _selectAllDevicesCommand;
        private RelayCommand _unselectAllDevicesCommand;

        public SelectReplacementDialogVM(
            IList<DeviceReplacement> devices,
            IList<ModuleReplacement> modules)
        {
            Devices = devices;
            Modules = modules;
        }

        public IList<DeviceReplacement> Devices { get; }

        public IList<ModuleReplacement> Modules { get; }

        /// <summary>
        /// Computed on each read. This class never raises a change for it, so a view sees the value
        /// from when it read it.
        /// </summary>
        public bool HasDevices
        {
            get { return Devices.Any(); }
        }

        public bool HasModules
        {
            get { return Modules.Any(); }
        }

        public RelayCommand SelectAllModulesCommand
        {
            get
            {
                // ForEach here is an extension method, since IList has none. Setting an unchanged
                // flag raises nothing.
                return _selectAllModulesCommand
                    ?? (_selectAllModulesCommand = new RelayCommand(() => Modules.ForEach(m => m.Replace = true)));
            }
        }

        public RelayCommand UnselectAllModulesCommand
        {
            get
            {
                // Clears every module row; an empty list makes this a no-op.
                return _unselectAllModulesCommand
                    ?? (_unselectAllModulesCommand = new RelayCommand(() => Modules.ForEach(m => m.Replace = false)));
            }
        }

        public RelayCommand SelectAllDevicesCommand
        {
            get
            {
                // Same pattern for the device list.
                return _selectAllDevicesCommand
                    ?? (_selectAllDevicesCommand = new RelayCommand(() => Devices.ForEach(d => d.Replace = true)));
            }
        }

        public RelayCommand UnselectAllDevicesCommand
        {
            get
            {
                // Clears every device row's Replace flag.
                return _unselectAllDevicesCommand
                    ?? (_unselectAllDevicesCommand = new RelayCommand(() => Devices.ForEach(d => d.Replace = false)));
            }
        }
    }
}
