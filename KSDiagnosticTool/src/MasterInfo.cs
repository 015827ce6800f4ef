/*
 * Holds the controller's identity numbers, state and packet-loss counters as change-notifying
 * properties for display binding. Each setter compares against its backing field, stores the
 * value, then raises events for any text or flag computed from it before raising its own name. The
 * display texts are computed on every read: hex identity codes, a dotted four-part revision, a
 * translated state, and loss counts that appear only in Operation. State and the two counters
 * together decide HasFrameLost.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace DiagnosticTool
{
    /// <summary>
    /// Controller identity and counters. Each setter raises only on a real change and also notifies
    /// the derived text properties.
    /// </summary>
    public class MasterInfo : PropertyChangedBase
    {
        private uint _vendorId;
        private uint _productCode;
        private uint _revisionNo;
        private uint _serialNo;
        private EthercatState _state;
        private uint _cyclicPacketLost;
        private uint _acyclicPacketLost;

        public uint VendorId
        {
            get => _vendorId;
            set
            {
                // An unchanged value returns before any event, so assigning the same number raises
                // nothing. UpdateMasterAndSlaves in DeviceManager counts the master as changed
                // only when some setter gets past one of these checks.
                if (_vendorId == value) 
                    return;

                _vendorId = value;
                // VendorIdText is computed from this value on each read, so it needs its own
                // notification to refresh.
                RaisePropertyChanged(nameof(VendorIdText));
                RaisePropertyChanged();
            }
        }

        public uint ProductCode
        {
            get => _productCode;
            set
            {
                if (_productCode == value) 
                    return;

                _productCode = value;
                RaisePropertyChanged(nameof(ProductCodeText));
                RaisePropertyChanged();
            }
        }

        public uint RevisionNo
        {
            get => _revisionNo;
            set
            {
                if (_revisionNo == value) 
                    return;

                _revisionNo = value;
                RaisePropertyChanged(nameof(RevisionNoText));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Prefixes uppercase hex with no zero padding, for example VendorId 42 gives "#x2A".
        /// </summary>
        public string VendorIdText => $"{"#x"}{VendorId:X}";
        public string ProductCodeText => $"{"#x"}{ProductCode:X}";

        public string RevisionNoText => $"{RevisionNo >> 24}.{RevisionNo >> 16 & 0xff}.{RevisionNo >> 8 & 0xff}.{RevisionNo & 0xff}";

        public uint SerialNo
        {
            get => _serialNo;
            set
            {
                if (_serialNo == value) 
                    return;

                _serialNo = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Packet-loss texts and HasFrameLost depend on State, so they are notified here too.
        /// </summary>
        public EthercatState State
        {
            get => _state;
            set
            {
                if (_state == value) 
                    return;

                _state = value;
                RaisePropertyChanged(nameof(StateText));
                RaisePropertyChanged(nameof(CyclicPacketLostText));
                RaisePropertyChanged(nameof(AcyclicPacketLostText));
                RaisePropertyChanged(nameof(HasFrameLost));
                RaisePropertyChanged();
            }
        }

        public string StateText => State.ToTranslation();

        public uint CyclicPacketLost
        {
            get => _cyclicPacketLost;
            set
            {
                if (_cyclicPacketLost == value) 
                    return;

                _cyclicPacketLost = value;
                RaisePropertyChanged(nameof(CyclicPacketLostText));
                // HasFrameLost reads this counter, so a change may flip it even though State stays
                // the same.
                RaisePropertyChanged(nameof(HasFrameLost));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Loss counters are shown only in Operation. In other states the text is empty.
        /// </summary>
        public string CyclicPacketLostText =>
            State == EthercatState.ecatOP ? CyclicPacketLost.ToString() : "";

        public uint AcyclicPacketLost
        {
            get => _acyclicPacketLost;
            set
            {
                if (_acyclicPacketLost == value)
                    return;

                _acyclicPacketLost = value;
                RaisePropertyChanged(nameof(AcyclicPacketLostText));
                RaisePropertyChanged(nameof(HasFrameLost));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Follows the same Operation-only rule as CyclicPacketLostText; for example 5 lost packets
        /// in any other state show as "".
        /// </summary>
        public string AcyclicPacketLostText =>
            State == EthercatState.ecatOP ? AcyclicPacketLost.ToString() : "";

        /// <summary>
        /// True only in Operation with any nonzero loss counter.
        /// </summary>
        public bool HasFrameLost =>State == EthercatState.ecatOP &&(CyclicPacketLost > 0 || AcyclicPacketLost != 0);
    }
}
