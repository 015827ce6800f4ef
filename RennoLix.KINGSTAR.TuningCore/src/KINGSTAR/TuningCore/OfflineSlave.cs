/*
 * Models a device that is known by its identity and state but has no live connection. Each
 * property keeps a private field and raises PropertyChanged through PropertyChangedBase only when
 * the value really changes, so bindings treat it like a connected device. Every mailbox, register,
 * EEPROM, state and PDO member throws NotSupportedException as soon as it is called. Identity and
 * state therefore change only by assigning properties, and code that may receive this type through
 * ISlave has to send its commands elsewhere.
 */
using System;
using System.ComponentModel;

using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Holds a device's identity and state without a live connection; every bus command and
    /// configuration call throws NotSupportedException, so callers must not issue commands through
    /// this type.
    /// </summary>
    public class OfflineSlave : PropertyChangedBase, ISlave, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Starts at -1 until an index is assigned; zero is a valid index, so -1 is the unset value
        /// here.
        /// </summary>
        private int _index = -1;
        /// <summary>
        /// Starts null, so assigning null first raises nothing, because string.Equals treats two
        /// nulls as equal.
        /// </summary>
        private string _name;
        /// <summary>
        /// These numeric fields start at zero, so assigning 0 before any other value returns early
        /// in the setter and raises no PropertyChanged.
        /// </summary>
        private uint _vendorId;
        private uint _productCode;
        private uint _revisionNumber;
        private uint _serialNumber;
        /// <summary>
        /// Unsigned, so no negative length can be stored here; OverridePdoConfiguration accepts int
        /// lengths but throws before touching these fields.
        /// </summary>
        private uint _inputLength;
        private uint _outputLength;
        /// <summary>
        /// Sixteen-bit, so Alias and ExplicitId hold values from 0 to 65535.
        /// </summary>
        private ushort _alias;
        private ushort _explicitId;
        /// <summary>
        /// Starts at the default value of EthercatState; the State setter is the only way it
        /// changes, since RequestState throws.
        /// </summary>
        private EthercatState _state;

        #endregion Fields
        #region Properties
        /// <summary>
        /// Reads -1 until first assigned; assigning -1 later looks the same as never having been
        /// assigned.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                // Each setter returns early on an equal value so PropertyChanged fires only on a
                // real change.
                if (_index == value) { return; }
                // The field is written before the event is raised, so a handler that reads Index
                // back gets the new value, for example 3 after a change from -1.
                _index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison, so names differing only in case or culture still count as a
                // change.
                if (string.Equals(_name, value, StringComparison.Ordinal)) { return; }
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Identity values are stored as given with no range or consistency check; any uint,
        /// including 0, is accepted.
        /// </summary>
        public uint VendorId
        {
            get { return _vendorId; }
            set
            {
                if (_vendorId == value) { return; }
                _vendorId = value;
                RaisePropertyChanged(nameof(VendorId));
            }
        }

        public uint ProductCode
        {
            get { return _productCode; }
            set
            {
                if (_productCode == value) { return; }
                _productCode = value;
                RaisePropertyChanged(nameof(ProductCode));
            }
        }

        public uint RevisionNumber
        {
            get { return _revisionNumber; }
            set
            {
                if (_revisionNumber == value) { return; }
                _revisionNumber = value;
                RaisePropertyChanged(nameof(RevisionNumber));
            }
        }

        public uint SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber == value) { return; }
                _serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Lengths are only stored; nothing in this class reads them to build process data.
        /// </summary>
        public uint InputLength
        {
            get { return _inputLength; }
            set
            {
                if (_inputLength == value) { return; }
                _inputLength = value;
                RaisePropertyChanged(nameof(InputLength));
            }
        }

        public uint OutputLength
        {
            get { return _outputLength; }
            set
            {
                if (_outputLength == value) { return; }
                _outputLength = value;
                RaisePropertyChanged(nameof(OutputLength));
            }
        }

        /// <summary>
        /// Setting Alias changes only the stored value and notifies listeners; nothing is written
        /// to the device, because WriteAlias throws.
        /// </summary>
        public ushort Alias
        {
            get { return _alias; }
            set
            {
                if (_alias == value) { return; }
                _alias = value;
                RaisePropertyChanged(nameof(Alias));
            }
        }

        /// <summary>
        /// ExplicitId is independent of Alias here; setting one never changes or notifies the
        /// other.
        /// </summary>
        public ushort ExplicitId
        {
            get { return _explicitId; }
            set
            {
                if (_explicitId == value) { return; }
                _explicitId = value;
                RaisePropertyChanged(nameof(ExplicitId));
            }
        }

        public EthercatState State
        {
            get { return _state; }
            set
            {
                if (_state == value) { return; }
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
        #endregion Properties

        #region event
        /// <summary>
        /// Declared for the interface; nothing in this class ever raises it.
        /// </summary>
        public event MailboxMessageEventHandler MailboxMessage;
        #endregion event

        #region Command
        /// <summary>
        /// Every command below throws NotSupportedException instead of returning a command object.
        /// </summary>
        public IKsCommand<byte[]> AoeReadCommand(int port, int indexGroup, int indexOffset, int length)
        {
            // The exception comes from the call itself, not from running or awaiting a command, so
            // callers see it at once and never get an IKsCommand to execute.
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> AoeReadSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, int length)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> AoeReadWriteCommand(int port, int indexGroup, int indexOffset, int readLength, byte[] writeValue)
        {
            throw new NotSupportedException();
        }

        public IKsCommand AoeWriteCommand(int port, int indexGroup, int indexOffset, byte[] value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand AoeWriteControlCommand(int port, ushort aoeState, ushort deviceState, byte[] value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand AoeWriteSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, byte[] value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Description reads fail the same way; no cached or default description is returned.
        /// </summary>
        public IKsCommand<SdoEntryDescription> CoeReadSdoEntryDescription(int obIndex, int obSubIndex)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> CoeReadSdoObject(int obIndex, int obSubIndex, bool completeAccess, int length)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<SdoObjectDescription> CoeReadSdoObjectDescription(int obIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// List queries throw too; no empty array is returned as a fallback.
        /// </summary>
        public IKsCommand<ushort[]> CoeReadSdoODList(int listType)
        {
            throw new NotSupportedException();
        }

        public IKsCommand CoeWriteSdoObject(int obIndex, int obSubIndex, bool completeAccess, byte[] value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand EoeSetSlaveEoeIp(byte[] mac, byte[] ip, byte[] subnet, byte[] gateway, byte[] dns, string dnsName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// File transfers throw before the file path is used, so no file is opened or created.
        /// </summary>
        public IKsCommand FoeReadFile(bool bootState, string name, uint password, string file)
        {
            throw new NotSupportedException();
        }

        public IKsCommand FoeWriteFile(bool bootState, string name, uint password, string file)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> SoeReadSsc(byte driveNo, byte elementFlags, ushort idn, int length)
        {
            throw new NotSupportedException();
        }

        public IKsCommand SoeWriteSsc(byte driveNo, byte elementFlags, ushort idn, byte[] value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand VoeWrite(uint vendorId, ushort vendorType, byte[] data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The alias is not read from hardware; the Alias property returns whatever was last
        /// assigned, or 0 if it was never set.
        /// </summary>
        public IKsCommand<ushort> ReadAlias()
        {
            throw new NotSupportedException();
        }

        public IKsCommand<uint> ReadEEprom(int offset)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> ReadRegister(int offset, int length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// State changes cannot be requested here; assigning State directly is the way to record a
        /// new state on this type.
        /// </summary>
        public IKsCommand RequestState(EthercatState state)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Restart throws, so a state set through State stays as it is until it is assigned again.
        /// </summary>
        public IKsCommand Restart()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws as well, so configuration cannot be refreshed on this type.
        /// </summary>
        public void UpdateConfiguration()
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteAlias(ushort alias)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteEEprom(int offset, uint data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Register and EEPROM writes throw before their arguments are looked at, so a null data
        /// array raises NotSupportedException rather than a null-argument error.
        /// </summary>
        public IKsCommand WriteRegister(int offset, byte[] data)
        {
            throw new NotSupportedException();
        }

        public IKsCommand ResetEsc()
        {
            throw new NotSupportedException();
        }

        public IKsCommand ReloadEEprom()
        {
            throw new NotSupportedException();
        }

        public IKsCommand ReadAllEEprom(string file)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteAllEEprom(string file)
        {
            throw new NotSupportedException();
        }
        #endregion Command

        /// <summary>
        /// Throws NotSupportedException; the parameter names shadow the InputLength and
        /// OutputLength properties inside this method.
        /// </summary>
        public void OverridePdoConfiguration(int InputLength, int OutputLength)
        {
            throw new NotSupportedException();
        }
    }
}
