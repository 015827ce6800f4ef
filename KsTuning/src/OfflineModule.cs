/*
 * Base for in-memory module objects: it holds the identity and addressing values of an IModuleFull
 * in fields and reports changes through RaisePropertyChanged, which is inherited from
 * PropertyChangedBase. Each setter returns early when the value is unchanged; otherwise it stores
 * the value and then notifies. SlaveState has no setter and keeps its default, and the file,
 * restart and EoE methods throw NotSupportedException synchronously. OfflineAxis fills Index, Name
 * and the identity numbers through these setters in its constructor.
 */
using System;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using System.Threading.Tasks;

namespace KsTuning
{
    /// <summary>
    /// Not abstract and with no declared constructor, so it can be created directly; every value
    /// then starts at 0, null or the enum's zero value.
    /// </summary>
    public class OfflineModule : PropertyChangedBase, IModuleFull
    {
        #region private member

        private int _Index;
        private int _Alias;
        private ushort _EthercatAlias;
        private string _name;
        private uint _productCode;
        private uint _revisionNumber;
        private uint _serialNumber;
        private uint _vendorId;
        private uint _slaveId;

        #endregion private member

        #region public member

        public int Index
        {
            get { return _Index; }
            set
            {
                if (_Index == value) return;
                _Index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }

        /// <summary>
        /// Alias and EthercatAlias use separate fields of different types, and neither setter
        /// touches the other, so the two can hold different numbers.
        /// </summary>
        public int Alias
        {
            get { return _Alias; }
            set
            {
                if (_Alias == value) return;
                _Alias = value;
                RaisePropertyChanged(nameof(Alias));
            }
        }

        public ushort EthercatAlias
        {
            get { return _EthercatAlias; }
            set
            {
                if (_EthercatAlias == value) return;
                _EthercatAlias = value;
                RaisePropertyChanged(nameof(EthercatAlias));
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Compares ordinally: changing "Axis" to "axis" counts as a change and notifies,
                // while setting null over null does not.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public uint ProductCode
        {
            get { return _productCode; }
            set
            {
                if (_productCode == value) return;
                _productCode = value;
                RaisePropertyChanged(nameof(ProductCode));
            }
        }

        public uint RevisionNumber
        {
            get { return _revisionNumber; }
            set
            {
                if (_revisionNumber == value) return;
                _revisionNumber = value;
                RaisePropertyChanged(nameof(RevisionNumber));
            }
        }

        public uint SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber == value) return;
                _serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Never assigned, so it always reads the EcatState value numerically equal to 0.
        /// </summary>
        public EcatState SlaveState { get; }

        public uint VendorId
        {
            get { return _vendorId; }
            set
            {
                if (_vendorId == value) return;
                _vendorId = value;
                RaisePropertyChanged(nameof(VendorId));
            }
        }

        public uint SlaveId
        {
            get { return _slaveId; }
            set
            {
                if (_slaveId == value) return;
                _slaveId = value;
                RaisePropertyChanged(nameof(SlaveId));
            }
        }

        #endregion public member

        /// <summary>
        /// Throws at the call, before any argument, Password included, is read.
        /// </summary>
        public Task ReadFileAsync(bool Bootstrap, string LocalPath, string FileName, uint Password)
        {
            throw new NotSupportedException();
        }

        public Task RestartAsync()
        {
            throw new NotSupportedException();
        }

        public Task SetEoEIpAsync(ulong mac, ulong ip, ulong subnet, ulong gateway, ulong dns, string dnsName)
        {
            throw new NotSupportedException();
        }

        public Task WriteFileAsync(bool Bootstrap, string LocalPath, string FileName, uint Password)
        {
            throw new NotSupportedException();
        }
    }
}
