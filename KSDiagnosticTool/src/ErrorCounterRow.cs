/*
 * Holds one displayable error-counter line for a device, as a bindable object. UpdateFromDevice
 * runs from the constructor and can run again on later updates. It copies the address, name and
 * kind from the device. It then fills either the single Count or the four per-port bytes, and
 * rebuilds the CountDescription text from whichever it filled. Each setter raises a change
 * notification only when the value actually changes. Setting the kind also notifies the localized
 * text and tooltip that derive from it.
 */
using System;
using System.Text;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace DiagnosticTool
{
    public class ErrorCounterRow : PropertyChangedBase, IErrorRow<ErrorCounterType>
    {
        private ushort _deviceAddress;
        private string _deviceName;
        private ErrorCounterType _counterType;
        private uint _count;
        /// <summary>
        /// One byte per port, indexed 0 to 3. The description loop reads exactly four entries.
        /// </summary>
        private byte[] _countForPorts = new byte[4];
        private string _countDescription;
        private bool _isVisited;

        public ErrorCounterRow(DeviceDetails device, ErrorCounterType counterType)
        {
            UpdateFromDevice(device, counterType);
        }

        /// <summary>
        /// Can be called again on an existing row. Because unchanged values raise no notification,
        /// repeated polls with the same counts leave the view untouched.
        /// </summary>
        public void UpdateFromDevice(DeviceDetails device, ErrorCounterType counterType)
        {
            DeviceAddress = device.Address;
            DeviceName = device.Name;
            CounterType = counterType;

            switch (CounterType)
            {
                case ErrorCounterType.WorkingCounterError:
                    Count = device.WorkingCounterError;
                    CountDescription = Count.ToString();
                    break;
                case ErrorCounterType.AbnormalStateChange:
                    Count = device.AbnormalStateChange;
                    CountDescription = Count.ToString();
                    break;
                case ErrorCounterType.SlaveNotPresent:
                    Count = device.SlaveNotPresent;
                    CountDescription = Count.ToString();
                    break;
                // Port kinds do not replace the CountForPorts array; the values are copied into
                // it. The array setter therefore stays silent, and the UI sees the change through
                // the rebuilt CountDescription. Count is not written on these branches.
                case ErrorCounterType.PortFrameError:
                    SmartCollection<byte>.CopyAllElements(device.PortFrameError, CountForPorts);
                    CountDescription = GetPortErrorCountsDescription();
                    break;
                case ErrorCounterType.PortPhysicalLayerError:
                    SmartCollection<byte>.CopyAllElements(device.PortPhysicalLayerError, CountForPorts);
                    CountDescription = GetPortErrorCountsDescription();
                    break;
                case ErrorCounterType.PortLostLink:
                    SmartCollection<byte>.CopyAllElements(device.PortLostLink, CountForPorts);
                    CountDescription = GetPortErrorCountsDescription();
                    break;
            }
        }

        /// <summary>
        /// Lists only the ports whose count is nonzero. For example, counts [0,3,0,1] give "{PORT}
        /// 1: 3   {PORT} 3: 1   ", with trailing spaces. All zeros give an empty string.
        /// </summary>
        string GetPortErrorCountsDescription()
        {
            var builder = new StringBuilder();
            for (int i = 0; i < 4; i++)
            {
                if (CountForPorts[i] != 0)
                {
                    builder.Append($"{LAN.PORT} {i}: {CountForPorts[i]}   ");
                }
            }
            return builder.ToString(); 
        }

        public ushort DeviceAddress
        {
            get => _deviceAddress;
            private set
            {
                if(_deviceAddress == value)
                {
                    return;
                }

                _deviceAddress = value;
                RaisePropertyChanged(nameof(DeviceAddress));
            }
        }

        public string DeviceName
        {
            get => _deviceName;
            private set
            {
                if (string.Equals(_deviceName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _deviceName = value;
                RaisePropertyChanged(nameof(DeviceName));
            }
        }

        public ErrorCounterType CounterType
        {
            get => _counterType;
            private set
            {
                if(_counterType == value)
                {
                    return;
                }

                _counterType = value;
                // CounterTypeText and CounterTypeToolTip are computed from CounterType and have no
                // setters, so this setter must raise their notifications.
                RaisePropertyChanged(nameof(CounterTypeText));
                RaisePropertyChanged(nameof(CounterTypeToolTip));
                RaisePropertyChanged(nameof(CounterType));
            }
        }

        public string CounterTypeText
        {
            get
            {
                switch (CounterType)
                {
                    case ErrorCounterType.WorkingCounterError:
                        return LAN.ERRCOUNTER_WORKING_COUNTER;
                    case ErrorCounterType.AbnormalStateChange:
                        return LAN.ERRCOUNTER_ABNORMAL;
                    case ErrorCounterType.SlaveNotPresent:
                        return LAN.ERRCOUNTER_NOT_PRESENT;
                    case ErrorCounterType.PortFrameError:
                        return LAN.ERRCOUNTER_PORT_FRAME;
                    case ErrorCounterType.PortPhysicalLayerError:
                        return LAN.ERRCOUNTER_PORT_PHYSICAL;
                    case ErrorCounterType.PortLostLink:
                        return LAN.ERRCOUNTER_PORT_LOST_LINK;
                    // Reached only for a value outside the six known kinds. Debug and unit-test
                    // builds throw here; otherwise the raw enum name is shown.
                    default:
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        return CounterType.ToString();
                }
            }
        }

        public string CounterTypeToolTip
        {
            get
            {
                switch (CounterType)
                {
                    case ErrorCounterType.WorkingCounterError:
                        return LAN.WC_TOOLTIP;
                    case ErrorCounterType.AbnormalStateChange:
                        return LAN.ABNORMAL_TOOLTIP;
                    case ErrorCounterType.SlaveNotPresent:
                        return LAN.NOT_RESENT_TOOLTIP;
                    case ErrorCounterType.PortFrameError:
                        return LAN.FRAME_ERR_TOOLTIP;
                    case ErrorCounterType.PortPhysicalLayerError:
                        return LAN.PHY_ERR_TOOLTIP;
                    case ErrorCounterType.PortLostLink:
                        return LAN.LOST_LINK_TOOLTIP;
                    default:
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        return CounterType.ToString();
                }
            }
        }


        public uint Count
        {
            get => _count;
            private set
            {
                if(_count == value)
                {
                    return;
                }

                _count = value;
                RaisePropertyChanged(nameof(Count));
            }
        }

        public byte[] CountForPorts
        {
            get => _countForPorts;
            private set
            {
                // This compares references, not contents. UpdateFromDevice never assigns a new
                // array, so this setter is not reached from the shown code.
                if (Equals(_countForPorts, value))
                {
                    return;
                }

                _countForPorts = value;
                RaisePropertyChanged(nameof(CountForPorts));
            }
        }

        public string CountDescription
        {
            get => _countDescription;
            private set 
            {
                if (string.Equals(_countDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                _countDescription = value;
                RaisePropertyChanged(nameof(CountDescription));
            }
        }


        /// <summary>
        /// IsVisited property is used to remove the visited row after every updating.
        /// </summary>
        public bool IsVisited
        {
            get => _isVisited;
            set
            {
                if(_isVisited == value)
                {
                    return;
                }

                _isVisited = value;
                RaisePropertyChanged(nameof(IsVisited));
            }
        }
    }
}
