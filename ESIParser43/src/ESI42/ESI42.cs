/*
 * These classes form an object model for device description data, built for
 * System.Xml.Serialization and for data binding through INotifyPropertyChanged. Each setter
 * compares the incoming value with the stored one: ordinal comparison for strings, object.Equals
 * for references, == for numbers. It returns early when they match, and otherwise stores the value
 * and raises PropertyChanged with a literal property name. Some uint identifiers (Index,
 * ProductCode, RevisionNo) are hidden from XML and written through a string twin that converts
 * with XmlExtensions.ToESIHexText and FromESIHexText. DeviceType keeps KSPdoType and PdoType
 * collections for receive and transmit PDOs in separate fields, and only the PdoType ones reach
 * XML.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ESI42
{
    /// <summary>
    /// Describes one data type entry: name, base type, bit size, optional array, enum and sub-item
    /// details, comment, Properties and Xml payloads. Its Index is stored as a number but appears
    /// in XML only as text.
    /// </summary>
    [Serializable()]
    public class DataTypeType : INotifyPropertyChanged
    {

        private ArrayInfoType _arrayInfo;

        private string _baseType;

        private int _bitSize;

        private string _comment;

        private ObservableCollection<EnumInfoType> _enumInfo;

        /// <summary>
        /// Numeric backing for Index; XmlSerializer never reads this directly, because Index is
        /// ignored and IndexText is the serialized form.
        /// </summary>
        private uint _index;

        private string _name;

        private Properties _properties;

        private ObservableCollection<SubItemType> _subItem;

        private XmlType _xml;

        public ArrayInfoType ArrayInfo
        {
            get
            {
                return _arrayInfo;
            }
            set
            {
                // object.Equals returns true for the same instance or two nulls and false when
                // exactly one side is null; otherwise it defers to the stored object's Equals, so
                // reassigning the current instance raises nothing.
                if ((object.Equals(_arrayInfo, value) == true))
                {
                    return;
                }
                _arrayInfo = value;
                this.OnNotifyPropertyChanged("ArrayInfo");
            }
        }

        public string BaseType
        {
            get
            {
                return _baseType;
            }
            set
            {
                // Ordinal comparison is case-sensitive: changing "Bool" to "BOOL" counts as a
                // change and raises the event, while null to null does not, and null to "" does.
                if ((string.Equals(_baseType, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _baseType = value;
                this.OnNotifyPropertyChanged("BaseType");
            }
        }

        public int BitSize
        {
            get
            {
                return _bitSize;
            }
            set
            {
                if ((_bitSize == value))
                {
                    return;
                }
                _bitSize = value;
                this.OnNotifyPropertyChanged("BitSize");
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if ((string.Equals(_comment, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _comment = value;
                this.OnNotifyPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// An unnamed XmlElement on a collection makes XmlSerializer write each item as a repeated
        /// EnumInfo element directly inside the parent, with no wrapper element; IsNullable lets a
        /// null item be written as a nil element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<EnumInfoType> EnumInfo
        {
            get
            {
                return _enumInfo;
            }
            set
            {
                if ((object.Equals(_enumInfo, value) == true))
                {
                    return;
                }
                _enumInfo = value;
                this.OnNotifyPropertyChanged("EnumInfo");
            }
        }

        /// <summary>
        /// Kept out of XML so that the number is serialized only once, through IndexText in its
        /// text form.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint Index
        {
            get
            {
                return _index;
            }
            set
            {
                if ((_index == value))
                {
                    return;
                }
                _index = value;
                this.OnNotifyPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Without an explicit name the XML element is called IndexText, unlike the
        /// alternative-type attributes, which are renamed to the numeric property's name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public string IndexText
        {
            get
            {
                // The text is recomputed from Index on every read and no input string is kept, so
                // writing a loaded document back reproduces ToESIHexText's formatting rather than
                // the original spelling.
                return XmlExtensions.ToESIHexText(Index);
            }
            set
            {
                // Compared with the freshly formatted current text: a different spelling of the
                // same number passes this check, is parsed, and then stops at Index's own equality
                // test, so no event is raised.
                if ((string.Equals(IndexText, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                // Goes through the Index setter, so listeners receive "Index", never "IndexText".
                Index = XmlExtensions.FromESIHexText(value);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if ((string.Equals(_name, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _name = value;
                this.OnNotifyPropertyChanged("Name");
            }
        }

        public Properties Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                if ((object.Equals(_properties, value) == true))
                {
                    return;
                }
                _properties = value;
                this.OnNotifyPropertyChanged("Properties");
            }
        }

        /// <summary>
        /// Serialized like EnumInfo: each sub-item becomes a repeated SubItem element directly
        /// under the data type element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<SubItemType> SubItem
        {
            get
            {
                return _subItem;
            }
            set
            {
                if ((object.Equals(_subItem, value) == true))
                {
                    return;
                }
                _subItem = value;
                this.OnNotifyPropertyChanged("SubItem");
            }
        }

        public XmlType Xml
        {
            get
            {
                return _xml;
            }
            set
            {
                if ((object.Equals(_xml, value) == true))
                {
                    return;
                }
                _xml = value;
                this.OnNotifyPropertyChanged("Xml");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name only when a caller omits it; each call here passes a
        /// literal, so renaming a property also requires changing its string.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // With no subscriber attached, the change is stored silently and no event arguments
            // are allocated.
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Groups the three top-level sections Devices, Groups and Modules, each held as one nullable
    /// object reference.
    /// </summary>
    [Serializable()]
    public class Description : INotifyPropertyChanged
    {

        private Devices _devices;

        private Groups _groups;

        private Modules _modules;

        public Devices Devices
        {
            get
            {
                return _devices;
            }
            set
            {
                if ((object.Equals(_devices, value) == true))
                {
                    return;
                }
                _devices = value;
                this.OnNotifyPropertyChanged("Devices");
            }
        }

        public Groups Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                if ((object.Equals(_groups, value) == true))
                {
                    return;
                }
                _groups = value;
                this.OnNotifyPropertyChanged("Groups");
            }
        }

        public Modules Modules
        {
            get
            {
                return _modules;
            }
            set
            {
                if ((object.Equals(_modules, value) == true))
                {
                    return;
                }
                _modules = value;
                this.OnNotifyPropertyChanged("Modules");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A named device feature with free-text Description and Value strings plus an optional
    /// Register that locates it.
    /// </summary>
    [Serializable()]
    public class DeviceFeature : INotifyPropertyChanged
    {

        private string _description;

        private string _name;

        /// <summary>
        /// Null when the feature has no register location; the setter accepts null like any other
        /// value.
        /// </summary>
        private DeviceFeatureRegister _register;

        private string _value;

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if ((string.Equals(_description, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _description = value;
                this.OnNotifyPropertyChanged("Description");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if ((string.Equals(_name, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _name = value;
                this.OnNotifyPropertyChanged("Name");
            }
        }

        public DeviceFeatureRegister Register
        {
            get
            {
                return _register;
            }
            set
            {
                if ((object.Equals(_register, value) == true))
                {
                    return;
                }
                _register = value;
                this.OnNotifyPropertyChanged("Register");
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                if ((string.Equals(_value, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _value = value;
                this.OnNotifyPropertyChanged("Value");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Locates a feature by StartAddress, Length and BitMask. These numbers have no text twin, so
    /// XmlSerializer writes them in its own plain numeric form, not through the XmlExtensions
    /// helpers.
    /// </summary>
    [Serializable()]
    public class DeviceFeatureRegister : INotifyPropertyChanged
    {

        private uint _bitMask;

        private int _length;

        private int _startAddress;

        public uint BitMask
        {
            get
            {
                return _bitMask;
            }
            set
            {
                if ((_bitMask == value))
                {
                    return;
                }
                _bitMask = value;
                this.OnNotifyPropertyChanged("BitMask");
            }
        }

        public int Length
        {
            get
            {
                return _length;
            }
            set
            {
                if ((_length == value))
                {
                    return;
                }
                _length = value;
                this.OnNotifyPropertyChanged("Length");
            }
        }

        public int StartAddress
        {
            get
            {
                return _startAddress;
            }
            set
            {
                if ((_startAddress == value))
                {
                    return;
                }
                _startAddress = value;
                this.OnNotifyPropertyChanged("StartAddress");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Wraps the device list. Each KSDeviceType is written as a repeated element named Device, with
    /// no extra wrapper inside Devices.
    /// </summary>
    [Serializable()]
    public class Devices : INotifyPropertyChanged
    {

        private ObservableCollection<KSDeviceType> _device;

        /// <summary>
        /// The explicit "Device" name keeps the singular element name even though the item type is
        /// KSDeviceType.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Device", IsNullable = true)]
        public ObservableCollection<KSDeviceType> Device
        {
            get
            {
                return _device;
            }
            set
            {
                if ((object.Equals(_device, value) == true))
                {
                    return;
                }
                _device = value;
                this.OnNotifyPropertyChanged("Device");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// The main device record, extending XMLData. Besides plain pass-through properties it derives
    /// PDO capability flags from the mailbox, exposes Physics as a string over a nested object, and
    /// keeps parallel PDO collections.
    /// </summary>
    [Serializable()]
    public class DeviceType : XMLData, INotifyPropertyChanged
    {

        private uint _crc32;

        private bool _invisible;

        /// <summary>
        /// Holds the Physics text inside a PhysicsTypeClass; it is created lazily by the Physics
        /// setter and reachable as PhysicsForDatSerialize.
        /// </summary>
        private PhysicsTypeClass _physics;

        private DeviceTypeAlternativeType _alternativeType;

        private string _comment;

        private DeviceTypeDc _dc;

        private EepromType _eeprom;

        private DeviceTypeESC _eSC;

        private ObservableCollection<DeviceTypeFmmu> _fmmu;

        private string _groupType;

        private DeviceTypeHideType _hideType;

        private string _image16x14;

        private string _imageData16x14;

        private string _imageFile16x14;

        private InfoType _info;

        private DeviceTypeMailbox _mailbox;

        private string _name;

        private ObservableCollection<DeviceTypeProfileType> _profile;

        /// <summary>
        /// Receive PDOs as KSPdoType, exposed as RxPdo and never serialized; kept separate from
        /// _rxPdo, and assigning one does not change the other.
        /// </summary>
        private ObservableCollection<KSPdoType> _rxKsPdo;

        /// <summary>
        /// Receive PDOs as PdoType, exposed as RxPdoForXmlSerialize; this is the collection written
        /// and read under the RxPdo element name.
        /// </summary>
        private ObservableCollection<PdoType> _rxPdo;

        private ObservableCollection<KSPdoType> _txKsPdo;

        private ObservableCollection<PdoType> _txPdo;

        private DeviceTypeSlots _slots;

        private ObservableCollection<DeviceTypeSm> _sm;

        private ObservableCollection<DeviceTypeSu> _su;

        private DeviceTypeSubDevice _subDevice;

        private DeviceTypeType _type;

        private string _uRL;

        private VendorSpecificType _vendorSpecific;

        /// <summary>
        /// Computed from Mailbox on each read and not stored, so it raises no change event of its
        /// own and is excluded from XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPdoConfigSupported
        {
            get
            {
                DeviceTypeMailbox i = this.Mailbox;
                if ((i == null))
                {
                    return false;
                }
                // The bool? casts make missing data count as unsupported. A null CoE yields null
                // and a false PdoConfig yields false, both unequal to true, so only an explicit
                // true returns true.
                return (((bool?)(i.CoE?.PdoConfig)) == (bool?)(true));
            }
        }

        /// <summary>
        /// Same derivation as IsPdoConfigSupported, reading CoE.PdoAssign instead of CoE.PdoConfig.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPdoAssignmentSupported
        {
            get
            {
                DeviceTypeMailbox i = this.Mailbox;
                if ((i == null))
                {
                    return false;
                }
                // A null Mailbox returns false above, a null CoE or a PdoAssign that isn't true
                // returns false here, and only PdoAssign equal to true gives true.
                return (((bool?)(i.CoE?.PdoAssign)) == (bool?)(true));
            }
        }

        /// <summary>
        /// Written as an XML attribute on the device element rather than as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public uint Crc32
        {
            get
            {
                return _crc32;
            }
            set
            {
                if ((_crc32 == value))
                {
                    return;
                }
                _crc32 = value;
                this.OnNotifyPropertyChanged("Crc32");
            }
        }

        /// <summary>
        /// XmlSerializer leaves the attribute out when Invisible is false, and a document without
        /// it leaves the field false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Invisible
        {
            get
            {
                return _invisible;
            }
            set
            {
                if ((_invisible == value))
                {
                    return;
                }
                _invisible = value;
                this.OnNotifyPropertyChanged("Invisible");
            }
        }

        /// <summary>
        /// Ignored by XmlSerializer; the Physics string attribute below carries its content
        /// instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public PhysicsTypeClass PhysicsForDatSerialize
        {
            get
            {
                return _physics;
            }
            set
            {
                if ((object.Equals(_physics, value) == true))
                {
                    return;
                }
                _physics = value;
                this.OnNotifyPropertyChanged("PhysicsForDatSerialize");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Physics
        {
            get
            {
                // Returns null when no PhysicsTypeClass exists yet, so XmlSerializer omits the
                // attribute in that case.
                return this.PhysicsForDatSerialize?.Physics;
            }
            set
            {
                // Creates the holder on first assignment, even when the value is null, so setting
                // Physics always leaves PhysicsForDatSerialize non-null and raises
                // "PhysicsForDatSerialize" once.
                if ((this.PhysicsForDatSerialize == null))
                {
                    this.PhysicsForDatSerialize = new PhysicsTypeClass();
                }
                // This class raises no "Physics" event; any notification for the inner value is up
                // to PhysicsTypeClass.
                this.PhysicsForDatSerialize.Physics = value;
            }
        }

        public DeviceTypeAlternativeType AlternativeType
        {
            get
            {
                return _alternativeType;
            }
            set
            {
                if ((object.Equals(_alternativeType, value) == true))
                {
                    return;
                }
                _alternativeType = value;
                this.OnNotifyPropertyChanged("AlternativeType");
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if ((string.Equals(_comment, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _comment = value;
                this.OnNotifyPropertyChanged("Comment");
            }
        }

        public DeviceTypeDc Dc
        {
            get
            {
                return _dc;
            }
            set
            {
                if ((object.Equals(_dc, value) == true))
                {
                    return;
                }
                _dc = value;
                this.OnNotifyPropertyChanged("Dc");
            }
        }

        public EepromType Eeprom
        {
            get
            {
                return _eeprom;
            }
            set
            {
                if ((object.Equals(_eeprom, value) == true))
                {
                    return;
                }
                _eeprom = value;
                this.OnNotifyPropertyChanged("Eeprom");
            }
        }

        public DeviceTypeESC ESC
        {
            get
            {
                return _eSC;
            }
            set
            {
                if ((object.Equals(_eSC, value) == true))
                {
                    return;
                }
                _eSC = value;
                this.OnNotifyPropertyChanged("ESC");
            }
        }

        /// <summary>
        /// Like the other unnamed collection elements, each FMMU entry is written as a repeated
        /// Fmmu element directly under the device.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<DeviceTypeFmmu> Fmmu
        {
            get
            {
                return _fmmu;
            }
            set
            {
                if ((object.Equals(_fmmu, value) == true))
                {
                    return;
                }
                _fmmu = value;
                this.OnNotifyPropertyChanged("Fmmu");
            }
        }

        public string GroupType
        {
            get
            {
                return _groupType;
            }
            set
            {
                if ((string.Equals(_groupType, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _groupType = value;
                this.OnNotifyPropertyChanged("GroupType");
            }
        }

        public DeviceTypeHideType HideType
        {
            get
            {
                return _hideType;
            }
            set
            {
                if ((object.Equals(_hideType, value) == true))
                {
                    return;
                }
                _hideType = value;
                this.OnNotifyPropertyChanged("HideType");
            }
        }

        public string Image16x14
        {
            get
            {
                return _image16x14;
            }
            set
            {
                if ((string.Equals(_image16x14, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _image16x14 = value;
                this.OnNotifyPropertyChanged("Image16x14");
            }
        }

        public string ImageData16x14
        {
            get
            {
                return _imageData16x14;
            }
            set
            {
                if ((string.Equals(_imageData16x14, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _imageData16x14 = value;
                this.OnNotifyPropertyChanged("ImageData16x14");
            }
        }

        public string ImageFile16x14
        {
            get
            {
                return _imageFile16x14;
            }
            set
            {
                if ((string.Equals(_imageFile16x14, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _imageFile16x14 = value;
                this.OnNotifyPropertyChanged("ImageFile16x14");
            }
        }

        public InfoType Info
        {
            get
            {
                return _info;
            }
            set
            {
                if ((object.Equals(_info, value) == true))
                {
                    return;
                }
                _info = value;
                this.OnNotifyPropertyChanged("Info");
            }
        }

        public DeviceTypeMailbox Mailbox
        {
            get
            {
                return _mailbox;
            }
            set
            {
                if ((object.Equals(_mailbox, value) == true))
                {
                    return;
                }
                _mailbox = value;
                this.OnNotifyPropertyChanged("Mailbox");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if ((string.Equals(_name, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _name = value;
                this.OnNotifyPropertyChanged("Name");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<DeviceTypeProfileType> Profile
        {
            get
            {
                return _profile;
            }
            set
            {
                if ((object.Equals(_profile, value) == true))
                {
                    return;
                }
                _profile = value;
                this.OnNotifyPropertyChanged("Profile");
            }
        }

        /// <summary>
        /// Excluded from XML. After deserialization this collection is only what was assigned in
        /// code, because XML fills RxPdoForXmlSerialize instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ObservableCollection<KSPdoType> RxPdo
        {
            get
            {
                return _rxKsPdo;
            }

            // This setter has no equality check, so assigning the same instance again still raises
            // "RxPdo", unlike the other setters here.
            set
            {
                _rxKsPdo = value;
                this.OnNotifyPropertyChanged("RxPdo");
            }
        }

        /// <summary>
        /// Renamed to "RxPdo" so the XML keeps the plain element name while the C# name RxPdo
        /// refers to the KSPdoType collection.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("RxPdo", IsNullable = true)]
        public ObservableCollection<PdoType> RxPdoForXmlSerialize
        {
            get
            {
                return _rxPdo;
            }
            set
            {
                // Compares through the getter, which returns _rxPdo, so it behaves like the direct
                // field comparisons elsewhere.
                if ((object.Equals(RxPdoForXmlSerialize, value) == true))
                {
                    return;
                }
                _rxPdo = value;
                this.OnNotifyPropertyChanged("RxPdoForXmlSerialize");
            }
        }

        public DeviceTypeSlots Slots
        {
            get
            {
                return _slots;
            }
            set
            {
                if ((object.Equals(_slots, value) == true))
                {
                    return;
                }
                _slots = value;
                this.OnNotifyPropertyChanged("Slots");
            }
        }

        /// <summary>
        /// Each sync manager entry is written as a repeated Sm element directly under the device.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<DeviceTypeSm> Sm
        {
            get
            {
                return _sm;
            }
            set
            {
                if ((object.Equals(_sm, value) == true))
                {
                    return;
                }
                _sm = value;
                this.OnNotifyPropertyChanged("Sm");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<DeviceTypeSu> Su
        {
            get
            {
                return _su;
            }
            set
            {
                if ((object.Equals(_su, value) == true))
                {
                    return;
                }
                _su = value;
                this.OnNotifyPropertyChanged("Su");
            }
        }

        public DeviceTypeSubDevice SubDevice
        {
            get
            {
                return _subDevice;
            }
            set
            {
                if ((object.Equals(_subDevice, value) == true))
                {
                    return;
                }
                _subDevice = value;
                this.OnNotifyPropertyChanged("SubDevice");
            }
        }

        /// <summary>
        /// Transmit counterpart of RxPdo: a KSPdoType collection kept out of XML and separate from
        /// the serialized PdoType list.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ObservableCollection<KSPdoType> TxPdo
        {
            get
            {
                return _txKsPdo;
            }

            // As with RxPdo, no equality check guards this setter, so every assignment raises
            // "TxPdo".
            set
            {
                _txKsPdo = value;
                this.OnNotifyPropertyChanged("TxPdo");
            }
        }

        /// <summary>
        /// Serialized under the element name "TxPdo" and filled by XmlSerializer when a document is
        /// read.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TxPdo", IsNullable = true)]
        public ObservableCollection<PdoType> TxPdoForXmlSerialize
        {
            get
            {
                return _txPdo;
            }

            set
            {
                // Reads through the getter, which returns the _txPdo field, so unchanged
                // assignments stop here without an event.
                if ((object.Equals(TxPdoForXmlSerialize, value) == true))
                {
                    return;
                }
                _txPdo = value;
                this.OnNotifyPropertyChanged("TxPdoForXmlSerialize");
            }
        }

        public DeviceTypeType Type
        {
            get
            {
                return _type;
            }
            set
            {
                if ((object.Equals(_type, value) == true))
                {
                    return;
                }
                _type = value;
                this.OnNotifyPropertyChanged("Type");
            }
        }

        public string URL
        {
            get
            {
                return _uRL;
            }
            set
            {
                if ((string.Equals(_uRL, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _uRL = value;
                this.OnNotifyPropertyChanged("URL");
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get
            {
                return _vendorSpecific;
            }
            set
            {
                if ((object.Equals(_vendorSpecific, value) == true))
                {
                    return;
                }
                _vendorSpecific = value;
                this.OnNotifyPropertyChanged("VendorSpecific");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a subclass can intercept every named change raised by the setters of this
        /// class.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises PropertyChanged with shared event arguments (see KSPropertyChangedArgs).
        /// </summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            // Takes a prebuilt PropertyChangedEventArgs, so callers can reuse one instance instead
            // of allocating per raise. It does not pass through the virtual
            // OnNotifyPropertyChanged, so overrides of that method never see these raises.
            this.PropertyChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// An alternative identity for a device: a product code and revision number, stored as numbers
    /// and written as text attributes, plus the AlternativeType string.
    /// </summary>
    [Serializable()]
    public class DeviceTypeAlternativeType : INotifyPropertyChanged
    {

        private string _alternativeType;

        private uint _productCode;

        private uint _revisionNo;

        /// <summary>
        /// Ignored by XmlSerializer; ProductCodeText is the serialized form, and this numeric
        /// property is the one that raises change events.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint ProductCode
        {
            get
            {
                return _productCode;
            }
            set
            {
                if ((_productCode == value))
                {
                    return;
                }
                _productCode = value;
                this.OnNotifyPropertyChanged("ProductCode");
            }
        }

        /// <summary>
        /// Takes the XML attribute name "ProductCode"; the numeric property is ignored, so the two
        /// never compete for that name.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("ProductCode")]
        public string ProductCodeText
        {
            get
            {
                // Formatted from the stored number on every read, so the attribute always reflects
                // ProductCode's current value.
                return XmlExtensions.ToESIHexText(this.ProductCode);
            }
            set
            {
                // A different spelling of the same number passes this check, but once parsed the
                // ProductCode setter finds the value unchanged and raises nothing.
                if ((string.Equals(ProductCodeText, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                // Listeners see "ProductCode" when the parsed value differs; no "ProductCodeText"
                // event is ever raised.
                ProductCode = XmlExtensions.FromESIHexText(value);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint RevisionNo
        {
            get
            {
                return _revisionNo;
            }
            set
            {
                if ((_revisionNo == value))
                {
                    return;
                }
                _revisionNo = value;
                this.OnNotifyPropertyChanged("RevisionNo");
            }
        }

        /// <summary>
        /// Serialized as the "RevisionNo" attribute, in the same way that ProductCodeText stands in
        /// for ProductCode.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("RevisionNo")]
        public string RevisionNoText
        {
            get
            {
                return XmlExtensions.ToESIHexText(this.RevisionNo);
            }
            set
            {
                // Compared against the formatted current value, so only input that parses to a
                // different number ends up raising "RevisionNo".
                if ((string.Equals(RevisionNoText, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                RevisionNo = XmlExtensions.FromESIHexText(value);
            }
        }

        /// <summary>
        /// Not marked as an attribute, so XmlSerializer writes it as a child element, while the two
        /// codes sit as attributes on the same element.
        /// </summary>
        public string AlternativeType
        {
            get
            {
                return _alternativeType;
            }
            set
            {
                if ((string.Equals(_alternativeType, value, System.StringComparison.Ordinal) == true))
                {
                    return;
                }
                _alternativeType = value;
                this.OnNotifyPropertyChanged("AlternativeType");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
