/*
 * One row of the port-disconnected error list. Each refresh copies the device's address and name
 * and rebuilds a description of the ports that are unexpectedly disconnected. Every property
 * raises PropertyChanged only when its value actually changes. The row manager sets and clears
 * IsVisited on each update pass.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Linq;

namespace DiagnosticTool
{
    public class PortDisconnectedRow : PropertyChangedBase, IErrorRow<object>
    {
        public PortDisconnectedRow(DeviceDetails device)
        {
            UpdateFromDevice(device, null);
        }

        public void UpdateFromDevice(DeviceDetails device, object errorType)
        {
            DeviceAddress = device.Address;
            DeviceName = device.Name;

            // Read once here and used for both the prefix test and the join.
            var unexpectedDisconnectedPorts = device.GetPortsUnexpectedDisconnected();

            // The prefix is added only when there are ports, so an empty list gives an empty
            // string. Example: ports 1 and 3 give the localized word for port followed by 1, then
            // a comma, the word again and 3.
            string preface = unexpectedDisconnectedPorts.Any() ? $"{LAN.PORT} " : string.Empty;
            DisconnectedDescription = $"{preface}{string.Join($", {LAN.PORT} ", unexpectedDisconnectedPorts)}";
        }

        private ushort _deviceAddress;
        public ushort DeviceAddress
        {
            get => _deviceAddress;
            private set
            {
                if (_deviceAddress == value) return;
                _deviceAddress = value;
                RaisePropertyChanged(nameof(DeviceAddress));
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            private set
            {
                if (string.Equals(_deviceName, value)) return;
                _deviceName = value;
                RaisePropertyChanged(nameof(DeviceName));
            }
        }

        private string _disconnectedDescription;
        public string DisconnectedDescription
        {
            get => _disconnectedDescription;
            private set
            {
                if (string.Equals(_disconnectedDescription, value)) return;
                _disconnectedDescription = value;
                RaisePropertyChanged(nameof(DisconnectedDescription));
            }
        }

        private bool _isVisited;
        public bool IsVisited
        {
            get => _isVisited;
            set
            {
                if (_isVisited == value) return;
                _isVisited = value;
                RaisePropertyChanged(nameof(IsVisited));
            }
        }
    }
}
