/*
 * View model for one device on either side of a pair, carrying its identity, I/O lengths, naming
 * and display flags. Every setter returns early when the value is unchanged. Otherwise it notifies
 * the property plus dependent computed properties such as HasHardwareInfo, IsReordered or
 * InputLength. It implements IIoModuleComparisonInfo, so DeviceMatcher compares instances
 * directly. Custom names pass through two stages: raw text in CustomNameInput, then validated text
 * in CustomName.
 */
using System;
using System.ComponentModel;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public abstract class PairSlave : ValidatableViewModel, IIoModuleComparisonInfo, IEditableObject
    {     
        private int _originalIndex;
        public int OriginalIndex
        {
            get
            {
                return _originalIndex;
            }
            set
            {
                if (_originalIndex == value)
                {
                    return;
                }
                _originalIndex = value;
                // Index is an alias of this value, so it and IsReordered are notified too.
                RaisePropertyChanged(nameof(Index));
                RaisePropertyChanged(nameof(IsReordered));
                RaisePropertyChanged(nameof(OriginalIndex));
            }
        }

        /// <summary>
        /// Serves as the Index that DeviceMatcher.CheckIfDevicesMatch compares position by
        /// position.
        /// </summary>
        public int Index => OriginalIndex;

        private ushort _aliasAddress;
        /// <summary>
        /// DeviceMatcher compares this together with vendor ID, product code and explicit ID;
        /// revision and serial numbers are not compared there.
        /// </summary>
        public ushort AliasAddress
        {
            get { return _aliasAddress; }
            set
            {
                if (_aliasAddress == value) return;

                _aliasAddress = value;
                RaisePropertyChanged(nameof(AliasAddress));
            }
        }

        private ushort _explicitId;
        public ushort ExplicitId
        {
            get { return _explicitId; }
            set
            {
                if (_explicitId == value) return;

                _explicitId = value;
                RaisePropertyChanged(nameof(ExplicitId));
            }
        }

        private bool _isAxis;
        public bool IsAxis
        {
            get { return _isAxis; }
            set
            {
                if (_isAxis == value) return;

                _isAxis = value;
                RaisePropertyChanged(nameof(IsAxis));
            }
        }

        private IPair _parent;
        /// <summary>
        /// PairBase's OriginalFound setter assigns this to the owning pair.
        /// </summary>
        public IPair Parent
        {
            get { return _parent; }
            set
            {
                if (Equals(_parent, value))
                {
                    return;
                }

                _parent = value;
                RaisePropertyChanged(nameof(IsReordered));
                RaisePropertyChanged(nameof(Parent));
            }
        }

        /// <summary>
        /// True only when attached to a pair whose Index differs from this slave's original index;
        /// OriginalIndex 2 under a pair with Index 4 gives true, and no parent gives false.
        /// </summary>
        public bool IsReordered => (Parent != null && OriginalIndex != Parent.Index);

        private bool _isLocked;
        public bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                if (_isLocked == value)
                {
                    return;
                }
                _isLocked = value;
                RaisePropertyChanged(nameof(IsLocked));
            }
        }

        // using for the first textbox input
        protected string _customNameInput;
        public string CustomNameInput
        {
            get { return _customNameInput; }
            // The raw text is stored before validation, so invalid text stays visible for
            // correction while CustomName keeps the last value that passed.
            set
            {
                if (_customNameInput == value)
                {
                    return;
                }

                _customNameInput = value;

                // only update underlying CustomName property if validation passes
                if (Validator.ValidateCaller(
                    nameof(CustomNameInput)).IsValid)
                {
                    CustomName = value;
                }                    
            }
        }

        /// <summary>
        /// Virtual, so derived slave types can show their own hint in the name text box.
        /// </summary>
        public virtual string CustomNameInputTextBoxHintText => KsLanguage.LAN.CUSTOM_NAME_NO_SEMICOLOM;

        private string _customName;
        public string CustomName
        {
            get { return _customName; }
            set
            {
                // Ordinal comparison: names that differ only in case count as a change.
                if (String.Equals(_customName, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Writing the backing field directly skips validation and raises no
                // CustomNameInput notification, so text bound to CustomNameInput is not refreshed
                // by this setter.
                _customName = value;
                RaisePropertyChanged(nameof(IsCustomNameNotEmpty));
                RaisePropertyChanged(nameof(CustomName));

                _customNameInput = value; // use value directly, no need to "treat empty as null" for _customNameInput
            }
        }

        public bool HasHardwareInfo
        { 
            // Any one nonzero identity number is enough; all four zero gives false.
            get { return VendorId != 0 ||  ProductCode != 0 || RevisionNumber != 0 || SerialNumber != 0; } 
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal)) return;

                _name = value;
                RaisePropertyChanged(nameof(IsNameVisible));
                RaisePropertyChanged(nameof(Name));
            }
        }

        private uint _vendorId;
        public uint VendorId
        {
            get { return _vendorId; }
            set
            {
                if (_vendorId == value) return;

                _vendorId = value;
                // Each of the four identity setters notifies HasHardwareInfo because it reads all
                // of them.
                RaisePropertyChanged(nameof(HasHardwareInfo));
                RaisePropertyChanged(nameof(VendorId));
            }
        }

        private uint _productCode;
        public uint ProductCode
        {
            get { return _productCode; }
            set
            {
                if (_productCode == value) return;

                _productCode = value;
                RaisePropertyChanged(nameof(HasHardwareInfo));
                RaisePropertyChanged(nameof(ProductCode));
            }
        }

        private uint _revisionNumber;
        public uint RevisionNumber
        {
            get { return _revisionNumber; }
            set
            {
                if (_revisionNumber == value) return;

                _revisionNumber = value;
                RaisePropertyChanged(nameof(HasHardwareInfo));
                RaisePropertyChanged(nameof(RevisionNumber));
            }
        }

        private uint _serialNumber;
        public uint SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber == value) return;

                _serialNumber = value;
                RaisePropertyChanged(nameof(HasHardwareInfo));
                RaisePropertyChanged(nameof(SerialNumber));
            }
        }

        private int? _slaveId;
        public int? SlaveId
        {
            get { return _slaveId; }
            set
            {
                // Nullable.Equals treats two nulls as equal, so assigning null over null raises
                // nothing.
                if (Nullable.Equals(_slaveId, value)) return;

                _slaveId = value;
                RaisePropertyChanged(nameof(SlaveId));
            }
        }

        private bool _simulation;
        public bool Simulation
        {
            get { return _simulation; }
            set
            {
                if (_simulation == value) return;

                _simulation = value;
                RaisePropertyChanged(nameof(Simulation));
            }
        }

        private uint _inputLengthInBit;
        public uint InputLengthInBit
        {
            get { return _inputLengthInBit; }
            set
            {
                if (_inputLengthInBit == value) return;

                _inputLengthInBit = value;
                // InputLength is an alias of this bit count, so it is notified here too.
                RaisePropertyChanged(nameof(InputLength));
                RaisePropertyChanged(nameof(InputLengthInBit));
            }
        }

        private uint _outputLengthInBit;
        public uint OutputLengthInBit
        {
            get { return _outputLengthInBit; }
            set
            {
                if (_outputLengthInBit == value) return;

                _outputLengthInBit = value;
                RaisePropertyChanged(nameof(OutputLength));
                RaisePropertyChanged(nameof(OutputLengthInBit));
            }
        }

        /// <summary>
        /// Returns the bit count unchanged; no conversion to bytes happens.
        /// </summary>
        public uint InputLength => InputLengthInBit; // read only

        public uint OutputLength => OutputLengthInBit; // read only

        /// <summary>
        /// Both a null Name and an empty Name hide it.
        /// </summary>
        public bool IsNameVisible => !string.IsNullOrEmpty(Name);

        public bool IsCustomNameNotEmpty => !string.IsNullOrEmpty(CustomName);

        private bool _isVendorProductVisible;
        /// <summary>
        /// This flag and the three after it are set by PairBase's Set...Visible methods, which copy
        /// one value onto every slave present in the pair.
        /// </summary>
        public bool IsVendorProductVisible
        {
            get
            {
                return _isVendorProductVisible;
            }
            set
            {
                if (_isVendorProductVisible == value)
                {
                    return;
                }
                _isVendorProductVisible = value;
                RaisePropertyChanged(nameof(IsVendorProductVisible));
            }
        }

        private bool _isEthercatAliasVisible;
        public bool IsEthercatAliasVisible
        {
            get
            {
                return _isEthercatAliasVisible;
            }
            set
            {
                if (_isEthercatAliasVisible == value)
                {
                    return;
                }
                _isEthercatAliasVisible = value;
                RaisePropertyChanged(nameof(IsEthercatAliasVisible));
            }
        }

        private bool _isExplicitIdVisible;
        public bool IsExplicitIdVisible
        {
            get
            {
                return _isExplicitIdVisible;
            }
            set
            {
                if (_isExplicitIdVisible == value)
                {
                    return;
                }
                _isExplicitIdVisible = value;
                RaisePropertyChanged(nameof(IsExplicitIdVisible));
            }
        }

        private bool _isIoLengthVisible;
        public bool IsIoLengthVisible
        {
            get
            {
                return _isIoLengthVisible;
            }
            set
            {
                if (_isIoLengthVisible == value)
                {
                    return;
                }
                _isIoLengthVisible = value;
                RaisePropertyChanged(nameof(IsIoLengthVisible));
            }
        }

        private bool _isCustomNameEditable;
        public bool IsCustomNameEditable
        {
            get { return _isCustomNameEditable; }
            set
            {
                if (_isCustomNameEditable == value) return;

                _isCustomNameEditable = value;
                RaisePropertyChanged(nameof(IsCustomNameEditable));
            }
        }

        private bool _isNewlyCreated;
        public virtual bool IsNewlyCreated
        {
            get
            {
                return _isNewlyCreated;
            }
            set
            {
                if (_isNewlyCreated == value)
                {
                    return;
                }

                _isNewlyCreated = value;
                RaisePropertyChanged(nameof(IsNewlyCreated));
            }
        }

        /// <summary>
        /// Virtual and false in the base; derived slave types can override it.
        /// </summary>
        public virtual bool IsDisplayVariableNameAsCustomName => false;

        /// <summary>
        /// No snapshot is taken, so CancelEdit has only CustomName to restore from.
        /// </summary>
        public void BeginEdit()
        {
            
        }

        /// <summary>
        /// Drops pending text by restoring the last accepted CustomName through the setter, which
        /// validates it again; other properties changed during the edit are not reverted.
        /// </summary>
        public virtual void CancelEdit()
        {
            CustomNameInput = CustomName;
        }

        /// <summary>
        /// Nothing is committed here; valid input already reached CustomName when it was typed.
        /// </summary>
        public void EndEdit()
        {
            
        }
    }
}
