using System.Collections.Generic;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    /// <summary>
    /// The device or module picked in the device tree, with its vendor, and every device picked since
    /// the last save, whose mapping results the next save brings up to date.
    /// </summary>
    public class Selection : PropertyChangedBase
    {
        private DeviceType _currentDevice;
        private ModuleType _currentModule;
        private uint _currentVendor;

        public DeviceType CurrentDevice
        {
            get => _currentDevice;
            set
            {
                if (Equals(_currentDevice, value)) return;
                _currentDevice = value;
                if (value != null)
                    DevicesEverSelected.Add(value);
                RaisePropertyChanged(nameof(IsDeviceOrModuleSelected));
                RaisePropertyChanged(nameof(CurrentDevice));
            }
        }

        public ModuleType CurrentModule
        {
            get => _currentModule;
            set
            {
                if (Equals(_currentModule, value)) return;
                _currentModule = value;
                RaisePropertyChanged(nameof(IsDeviceOrModuleSelected));
                RaisePropertyChanged(nameof(CurrentModule));
            }
        }

        public uint CurrentVendor
        {
            get => _currentVendor;
            set
            {
                if (_currentVendor == value) return;
                _currentVendor = value;
                RaisePropertyChanged(nameof(CurrentVendor));
            }
        }

        public HashSet<DeviceType> DevicesEverSelected { get; } = new HashSet<DeviceType>();

        public bool IsDeviceOrModuleSelected => CurrentDevice != null || CurrentModule != null;

        internal SelectedTarget Target => CurrentDevice != null ? SelectedTarget.Device
            : CurrentModule != null ? SelectedTarget.Module
            : SelectedTarget.None;

        /// <summary>
        /// The vendor is set first, so a handler of the device change reads the new vendor.
        /// </summary>
        public void SelectDevice(uint vendorId, DeviceType device)
        {
            CurrentModule = null;
            CurrentVendor = vendorId;
            CurrentDevice = device;
        }

        public void SelectModule(uint vendorId, ModuleType module)
        {
            CurrentDevice = null;
            CurrentVendor = vendorId;
            CurrentModule = module;
        }

        /// <summary>
        /// A vendor or group node: the vendor is kept, no device or module is selected.
        /// </summary>
        public void SelectVendor(uint vendorId)
        {
            CurrentDevice = null;
            CurrentModule = null;
            CurrentVendor = vendorId;
        }

        public void Clear()
        {
            CurrentDevice = null;
            CurrentModule = null;
            CurrentVendor = 0;
            DevicesEverSelected.Clear();
        }
    }
}
