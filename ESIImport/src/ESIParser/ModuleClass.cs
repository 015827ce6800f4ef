/*
 * Holds data read from XML: modules, objects with their info, flags and index, operating modes
 * with their Sm entries and timing values, and Pdo groups. Every class implements
 * INotifyPropertyChanged the same way: a property setter stores the new value in its private
 * field, then calls the class's own OnNotifyPropertyChanged, which raises PropertyChanged with
 * that property's name. For XmlSerializer, properties marked XmlAttribute map to XML attributes,
 * while unmarked public properties map to child elements. Class-typed properties build the element
 * tree, for example OpMode to OpModeSm to OpModeSmCycleTime. No class does more than store and
 * notify, and every collection and child object stays null until a caller or the deserializer
 * assigns it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    /// <summary>
    /// Root container whose only content is the Module collection. It uses the same notify pattern
    /// as the other classes, written in a shorter property form.
    /// </summary>
    [Serializable]
    public class Modules : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as null. The constructor does not create a collection, so a caller must assign
        /// one before adding modules to it.
        /// </summary>
        private ObservableCollection<KSModuleType> _module;

        public ObservableCollection<KSModuleType> Module
        {
            get { return _module; }
            // Replacing the whole collection raises PropertyChanged for "Module". Adding or
            // removing items in the existing collection does not, so a listener that needs item
            // changes must subscribe to the collection's own CollectionChanged event.
            set { _module = value; OnNotifyPropertyChanged (); }
        }
        /// <summary>
        /// Parameterless and empty. XmlSerializer needs a public parameterless constructor to
        /// create the instance before it fills in properties.
        /// </summary>
        public Modules ()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The C# caller-info attribute fills propertyName with the name of the calling member, so
        /// a call from the Module setter raises the event for "Module" without a hard-coded string.
        /// The method is protected virtual, so a subclass can override how or whether the event is
        /// raised.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged ([CallerMemberName] string propertyName = null)
        {
            // Copying the event into a local before the null check means the delegate invoked is
            // the one that was checked, even if another thread removes the last handler in
            // between. With no subscribers, for example while XmlSerializer is still filling a new
            // object, the call does nothing.
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }
    }

    /// <summary>
    /// Describes one module: flags, names, image strings, a mailbox, a profile, three Pdo
    /// collections, a type element and vendor data. It adds these on top of the members it inherits
    /// from XMLData. Each setter notifies even when the new value equals the old one, so a listener
    /// gets an event for every assignment.
    /// </summary>
    [Serializable]
    public class ModuleType : XMLData, INotifyPropertyChanged
    {
        private bool _sRA_ParameterSupported;

        private string _dcOpModeName;

        private string _image16x14;

        private string _imageData16x14;

        private string _imageFile16x14;

        private ModuleTypeMailbox _mailbox;

        private string _name;

        private ProfileType _profile;

        private ObservableCollection<KSPdoType> _rxPdo;

        private ObservableCollection<KSPdoType> _safetyParaMapping;

        private ObservableCollection<KSPdoType> _txPdo;

        private ModuleTypeType _type;

        private VendorSpecificType _vendorSpecific;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        /// <summary>
        /// Marked as an attribute, so the XML text must be a valid XML boolean ("true", "false",
        /// "1" or "0") for XmlSerializer to read it. If the attribute is absent, the field keeps
        /// false.
        /// </summary>
        [XmlAttribute]
        public bool SRA_ParameterSupported
        {
            get
            {
                return this._sRA_ParameterSupported;
            }
            set
            {
                this._sRA_ParameterSupported = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DcOpModeName
        {
            get
            {
                return this._dcOpModeName;
            }
            set
            {
                this._dcOpModeName = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Image16x14, ImageData16x14 and ImageFile16x14 are three independent strings. Setting one
        /// never changes or clears the others, and nothing here checks that more than one is set.
        /// </summary>
        public string Image16x14
        {
            get
            {
                return this._image16x14;
            }
            set
            {
                this._image16x14 = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ImageData16x14
        {
            get
            {
                return this._imageData16x14;
            }
            set
            {
                this._imageData16x14 = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ImageFile16x14
        {
            get
            {
                return this._imageFile16x14;
            }
            set
            {
                this._imageFile16x14 = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Holds a child object rather than a value. Replacing it notifies for "Mailbox", but
        /// changes made inside the ModuleTypeMailbox raise events only on that object.
        /// </summary>
        public ModuleTypeMailbox Mailbox
        {
            get
            {
                return this._mailbox;
            }
            set
            {
                this._mailbox = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                OnNotifyPropertyChanged();
            }
        }

        public ProfileType Profile
        {
            get
            {
                return this._profile;
            }
            set
            {
                this._profile = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// RxPdo, SafetyParaMapping and TxPdo are separate collections of the same element type.
        /// Nothing here links an entry in one to an entry in another.
        /// </summary>
        public ObservableCollection<KSPdoType> RxPdo
        {
            get
            {
                return this._rxPdo;
            }
            set
            {
                this._rxPdo = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObservableCollection<KSPdoType> SafetyParaMapping
        {
            get
            {
                return this._safetyParaMapping;
            }
            set
            {
                this._safetyParaMapping = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObservableCollection<KSPdoType> TxPdo
        {
            get
            {
                return this._txPdo;
            }
            set
            {
                this._txPdo = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Not marked XmlAttribute, so XmlSerializer maps it to a child element whose own
        /// attributes are ModuleClass, ModuleIdent and ModulePdoGroup.
        /// </summary>
        public ModuleTypeType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
                OnNotifyPropertyChanged();
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get
            {
                return this._vendorSpecific;
            }
            set
            {
                this._vendorSpecific = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Wraps the CoE collection, so the collection appears one element level below the module's
    /// Mailbox element.
    /// </summary>
    [Serializable]
    public class ModuleTypeMailbox : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until assigned, so reading CoE on a fresh instance gives null, not an empty
        /// collection.
        /// </summary>
        private ObservableCollection<ModuleMailboxCoE> _coE;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        public ObservableCollection<ModuleMailboxCoE> CoE
        {
            get
            {
                return this._coE;
            }
            set
            {
                this._coE = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Holds the data of a module's Type element. Three values are attributes, and the unmarked
    /// Type string is a child element.
    /// </summary>
    [Serializable]
    public class ModuleTypeType : INotifyPropertyChanged
    {
        private string _moduleClass;

        private uint _moduleIdent;

        private int _modulePdoGroup;

        private string _type;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        /// <summary>
        /// Has the same name as the ModuleType.Type property that holds this object, but it is a
        /// string inside it. Code reading it must go module.Type.Type.
        /// </summary>
        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public string ModuleClass
        {
            get
            {
                return this._moduleClass;
            }
            set
            {
                this._moduleClass = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Unsigned, so XmlSerializer must find a non-negative integer that fits in 32 bits in the
        /// attribute text. A negative or out-of-range value makes deserialization fail instead of
        /// wrapping.
        /// </summary>
        [XmlAttribute]
        public uint ModuleIdent
        {
            get
            {
                return this._moduleIdent;
            }
            set
            {
                this._moduleIdent = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// A plain int that shares its name with the ModulePdoGroup class declared further down.
        /// Nothing here connects the two.
        /// </summary>
        [XmlAttribute]
        public int ModulePdoGroup
        {
            get
            {
                return this._modulePdoGroup;
            }
            set
            {
                this._modulePdoGroup = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Information attached to an object: default, minimum and maximum values in both numeric and
    /// byte form, a default string, a display name, a unit and nested sub items.
    /// </summary>
    [Serializable]
    public class ObjectInfoType : INotifyPropertyChanged
    {
        /// <summary>
        /// DefaultData, MaxData and MinData hold bytes separately from DefaultValue, MaxValue and
        /// MinValue. Nothing here keeps the byte form and the uint form in step, so both can be set
        /// to different values at once.
        /// </summary>
        private ObservableCollection<byte> _defaultData;

        private string _defaultString;

        /// <summary>
        /// A uint defaulting to 0. An object read from XML without this element cannot be told
        /// apart from one whose default really is 0.
        /// </summary>
        private uint _defaultValue;

        private string _displayName;

        private ObservableCollection<byte> _maxData;

        /// <summary>
        /// No check ties MaxValue to MinValue. A minimum above the maximum is stored as given, and
        /// any range check is left to the code that reads these values.
        /// </summary>
        private uint _maxValue;

        private ObservableCollection<byte> _minData;

        private uint _minValue;

        /// <summary>
        /// Each sub item can carry its own ObjectInfoType, which can again hold SubItem entries, so
        /// info can nest to any depth.
        /// </summary>
        private ObservableCollection<ObjectInfoTypeSubItem> _subItem;

        /// <summary>
        /// A plain uint, stored without any check or conversion.
        /// </summary>
        private uint _unit;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        public ObservableCollection<byte> DefaultData
        {
            get
            {
                return this._defaultData;
            }
            set
            {
                this._defaultData = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DefaultString
        {
            get
            {
                return this._defaultString;
            }
            set
            {
                this._defaultString = value;
                OnNotifyPropertyChanged();
            }
        }

        public uint DefaultValue
        {
            get
            {
                return this._defaultValue;
            }
            set
            {
                this._defaultValue = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DisplayName
        {
            get
            {
                return this._displayName;
            }
            set
            {
                this._displayName = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObservableCollection<byte> MaxData
        {
            get
            {
                return this._maxData;
            }
            set
            {
                this._maxData = value;
                OnNotifyPropertyChanged();
            }
        }

        public uint MaxValue
        {
            get
            {
                return this._maxValue;
            }
            set
            {
                this._maxValue = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObservableCollection<byte> MinData
        {
            get
            {
                return this._minData;
            }
            set
            {
                this._minData = value;
                OnNotifyPropertyChanged();
            }
        }

        public uint MinValue
        {
            get
            {
                return this._minValue;
            }
            set
            {
                this._minValue = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObservableCollection<ObjectInfoTypeSubItem> SubItem
        {
            get
            {
                return this._subItem;
            }
            set
            {
                this._subItem = value;
                OnNotifyPropertyChanged();
            }
        }

        public uint Unit
        {
            get
            {
                return this._unit;
            }
            set
            {
                this._unit = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Pairs a name with an ObjectInfoType. It is the element type of ObjectInfoType.SubItem, which
    /// is how the info tree nests.
    /// </summary>
    [Serializable]
    public class ObjectInfoTypeSubItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Points back to the ObjectInfoType class. A listener on this sub item is notified only
        /// when Info is replaced, not when a property inside that info changes.
        /// </summary>
        private ObjectInfoType _info;

		private string _name;
		public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        public ObjectInfoType Info
        {
            get
            {
                return this._info;
            }
            set
            {
                this._info = value;
                OnNotifyPropertyChanged();
            }
        }

		public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// One object entry: a bit size, a comment, flags, an index, info, a name, properties, a type
    /// name and an Xml value. Every member is an element, since no property here is marked
    /// XmlAttribute.
    /// </summary>
    [Serializable]
    public class ObjectType : INotifyPropertyChanged
    {
        /// <summary>
        /// A signed int with no range check, so zero or negative sizes are stored as given.
        /// </summary>
        private int _bitSize;

        private string _comment;

        private ObjectTypeFlags _flags;

        /// <summary>
        /// An object, not a number. The numeric index is reached through Index.Index, while the
        /// same element also carries the DependOnSlot, DependOnSlotGroup and OverwrittenByModule
        /// attributes.
        /// </summary>
        private ObjectTypeIndex _index;

        private ObjectInfoType _info;

        private string _name;

        private Properties _properties;

        private string _type;

		/// <summary>
		/// Typed as XmlType and named Xml. Its contents come from that type, not from anything in
		/// this class.
		/// </summary>
		private XmlType _xml;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

		public int BitSize
        {
            get
            {
                return this._bitSize;
            }
            set
            {
                this._bitSize = value;
                OnNotifyPropertyChanged();
            }
        }

		public string Comment
        {
            get
            {
                return this._comment;
            }
            set
            {
                this._comment = value;
                OnNotifyPropertyChanged();
            }
        }

		public ObjectTypeFlags Flags
        {
            get
            {
                return this._flags;
            }
            set
            {
                this._flags = value;
                OnNotifyPropertyChanged();
            }
        }

		public ObjectTypeIndex Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
                OnNotifyPropertyChanged();
            }
        }

		public ObjectInfoType Info
        {
            get
            {
                return this._info;
            }
            set
            {
                this._info = value;
                OnNotifyPropertyChanged();
            }
        }

		public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                OnNotifyPropertyChanged();
            }
        }

        public Properties Properties
        {
            get
            {
                return this._properties;
            }
            set
            {
                this._properties = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
                OnNotifyPropertyChanged();
            }
        }

        public XmlType Xml
        {
            get
            {
                return this._xml;
            }
            set
            {
                this._xml = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Per-object flags. Access is a typed object, Attribute is a uint, Backup and Setting are
    /// ints, and the rest are kept as raw strings that nothing here parses or validates.
    /// </summary>
    [Serializable]
    public class ObjectTypeFlags : INotifyPropertyChanged
    {
        /// <summary>
        /// Replacing Access notifies for "Access" only. Changes inside the AccessType instance are
        /// not forwarded to listeners on these flags.
        /// </summary>
        private AccessType _access;

        private uint _attribute;

        /// <summary>
        /// Backup and Setting are ints, not bools, so XmlSerializer needs integer text for them. A
        /// value such as "true" fails to read.
        /// </summary>
        private int _backup;

        private string _category;

        /// <summary>
        /// PdoMapping, SafetyMapping, SdoAccess and Transition keep the XML text exactly as read.
        /// Any meaning has to be parsed by the code that reads them.
        /// </summary>
        private string _pdoMapping;

        private string _safetyMapping;

        private string _sdoAccess;

        private int _setting;

        private string _transition;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        public AccessType Access
        {
            get
            {
                return this._access;
            }
            set
            {
                this._access = value;
                OnNotifyPropertyChanged();
            }
        }

        public uint Attribute
        {
            get
            {
                return this._attribute;
            }
            set
            {
                this._attribute = value;
                OnNotifyPropertyChanged();
            }
        }

        public int Backup
        {
            get
            {
                return this._backup;
            }
            set
            {
                this._backup = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Category
        {
            get
            {
                return this._category;
            }
            set
            {
                this._category = value;
                OnNotifyPropertyChanged();
            }
        }

        public string PdoMapping
        {
            get
            {
                return this._pdoMapping;
            }
            set
            {
                this._pdoMapping = value;
                OnNotifyPropertyChanged();
            }
        }

        public string SafetyMapping
        {
            get
            {
                return this._safetyMapping;
            }
            set
            {
                this._safetyMapping = value;
                OnNotifyPropertyChanged();
            }
        }

        public string SdoAccess
        {
            get
            {
                return this._sdoAccess;
            }
            set
            {
                this._sdoAccess = value;
                OnNotifyPropertyChanged();
            }
        }

        public int Setting
        {
            get
            {
                return this._setting;
            }
            set
            {
                this._setting = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Transition
        {
            get
            {
                return this._transition;
            }
            set
            {
                this._transition = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Holds an object's index number as element content, plus three boolean attributes. The
    /// booleans default to false when absent.
    /// </summary>
    [Serializable]
    public class ObjectTypeIndex : INotifyPropertyChanged
    {
        /// <summary>
        /// Unsigned, so an index written in the XML as a negative number, or one outside the 32-bit
        /// range, fails to deserialize.
        /// </summary>
        private uint _index;

        private bool _dependOnSlot;

        private bool _dependOnSlotGroup;

        private bool _overwrittenByModule;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        [XmlAttribute]
        public bool DependOnSlot
        {
            get
            {
                return this._dependOnSlot;
            }
            set
            {
                this._dependOnSlot = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public bool DependOnSlotGroup
        {
            get
            {
                return this._dependOnSlotGroup;
            }
            set
            {
                this._dependOnSlotGroup = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public bool OverwrittenByModule
        {
            get
            {
                return this._overwrittenByModule;
            }
            set
            {
                this._overwrittenByModule = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The only member here not marked XmlAttribute, so XmlSerializer reads it from a child
        /// element named Index, while the three flags come from attributes.
        /// </summary>
        public uint Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// One operating mode: an activation word, Sync0 and Sync1 cycle and shift settings, a name and
    /// description, and a list of Sm entries. Each setting is a separate child object, so listeners
    /// on the mode hear only when a whole setting is replaced.
    /// </summary>
    [Serializable]
    public class OpMode : INotifyPropertyChanged
    {
        /// <summary>
        /// Stored as a uint. Nothing here decodes its bits.
        /// </summary>
        private uint _assignActivate;

        /// <summary>
        /// The Sync0 settings use the OpModeCycleTimeSync0 and OpModeShiftTimeSync0Class types
        /// declared below, while the Sync1 settings use CycleTimeSync1Class and
        /// ShiftTimeSync1Class.
        /// </summary>
        private OpModeCycleTimeSync0 _cycleTimeSync0;

        private CycleTimeSync1Class _cycleTimeSync1;

        private string _desc;

        private string _name;

        private OpModeShiftTimeSync0Class _shiftTimeSync0;

        private ShiftTimeSync1Class _shiftTimeSync1;

        /// <summary>
        /// Null until assigned. An OpMode read from XML with no Sm entries may leave this null
        /// instead of empty, so callers should check before iterating.
        /// </summary>
        private ObservableCollection<OpModeSm> _sm;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

		public uint AssignActivate
        {
            get
            {
                return this._assignActivate;
            }
            set
            {
                this._assignActivate = value;
                OnNotifyPropertyChanged();
            }
        }

		public OpModeCycleTimeSync0 CycleTimeSync0
        {
            get
            {
                return this._cycleTimeSync0;
            }
            set
            {
                this._cycleTimeSync0 = value;
                OnNotifyPropertyChanged();
            }
        }

        public CycleTimeSync1Class CycleTimeSync1
        {
            get
            {
                return this._cycleTimeSync1;
            }
            set
            {
                this._cycleTimeSync1 = value;
                OnNotifyPropertyChanged();
            }
        }

		public string Desc
        {
            get
            {
                return this._desc;
            }
            set
            {
                this._desc = value;
                OnNotifyPropertyChanged();
            }
        }

		public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                OnNotifyPropertyChanged();
            }
        }

		public OpModeShiftTimeSync0Class ShiftTimeSync0
        {
            get
            {
                return this._shiftTimeSync0;
            }
            set
            {
                this._shiftTimeSync0 = value;
                OnNotifyPropertyChanged();
            }
        }

		public ShiftTimeSync1Class ShiftTimeSync1
        {
            get
            {
                return this._shiftTimeSync1;
            }
            set
            {
                this._shiftTimeSync1 = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObservableCollection<OpModeSm> Sm
        {
            get
            {
                return this._sm;
            }
            set
            {
                this._sm = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Holds a cycle time together with a Factor attribute. Both are signed ints with no range
    /// check, and nothing here combines them.
    /// </summary>
    [Serializable]
    public class OpModeCycleTimeSync0 : INotifyPropertyChanged
    {
        private int _cycleTimeSync0;

        private int _factor;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        [XmlAttribute]
        public int Factor
        {
            get
            {
                return this._factor;
            }
            set
            {
                this._factor = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The only element member of this class. A value of 0 is also what an absent element
        /// leaves, so the two cannot be told apart.
        /// </summary>
        public int CycleTimeSync0
        {
            get
            {
                return this._cycleTimeSync0;
            }
            set
            {
                this._cycleTimeSync0 = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Shift time settings for Sync0. Factor, Input and both delay times are attributes, and the
    /// shift value itself is the OpModeShiftTimeSync0 element.
    /// </summary>
    [Serializable]
    public class OpModeShiftTimeSync0Class : INotifyPropertyChanged
    {
        private int _opModeShiftTimeSync0;

        private int _factor;

        /// <summary>
        /// A bool attribute that defaults to false when absent. Nothing here changes how the delay
        /// times or shift value are stored based on it.
        /// </summary>
        private bool _input;

        /// <summary>
        /// InputDelayTime and OutputDelayTime are independent signed ints. Neither is checked
        /// against the other or against the shift value.
        /// </summary>
        private int _inputDelayTime;

        private int _outputDelayTime;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        [XmlAttribute]
        public int Factor
        {
            get
            {
                return this._factor;
            }
			set
            {
                this._factor = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public bool Input
        {
            get
            {
                return this._input;
            }
            set
            {
                this._input = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public int InputDelayTime
        {
            get
            {
                return this._inputDelayTime;
            }
            set
            {
                this._inputDelayTime = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public int OutputDelayTime
        {
            get
            {
                return this._outputDelayTime;
            }
            set
            {
                this._outputDelayTime = value;
                OnNotifyPropertyChanged();
            }
        }

		/// <summary>
		/// Has a different name from its class (OpModeShiftTimeSync0 versus
		/// OpModeShiftTimeSync0Class), since C# does not let a member share its enclosing type's
		/// name.
		/// </summary>
		public int OpModeShiftTimeSync0
        {
            get
            {
                return this._opModeShiftTimeSync0;
            }
            set
            {
                this._opModeShiftTimeSync0 = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// One Sm entry inside an OpMode: its number as an attribute, plus cycle time, Pdo and shift
    /// time children and a SyncType int.
    /// </summary>
    [Serializable]
    public class OpModeSm : INotifyPropertyChanged
    {
		/// <summary>
		/// Read from the No attribute. Nothing here checks that numbers are unique across the
		/// entries in OpMode.Sm, so duplicates are kept.
		/// </summary>
		private int _no;
		
		private OpModeSmCycleTime _cycleTime;

        private OpModeSmPdo _pdo;

        private OpModeSmShiftTime _shiftTime;

        /// <summary>
        /// A signed int with no range check. Its meaning is left to the code that reads it.
        /// </summary>
        private int _syncType;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        [XmlAttribute]
        public int No
        {
            get
            {
                return this._no;
            }
            set
            {
                this._no = value;
                OnNotifyPropertyChanged();
            }
        }

		public OpModeSmCycleTime CycleTime
        {
            get
            {
                return this._cycleTime;
            }
            set
            {
                this._cycleTime = value;
                OnNotifyPropertyChanged();
            }
        }

		public OpModeSmPdo Pdo
        {
            get
            {
                return this._pdo;
            }
            set
            {
                this._pdo = value;
                OnNotifyPropertyChanged();
            }
        }

		public OpModeSmShiftTime ShiftTime
        {
            get
            {
                return this._shiftTime;
            }
            set
            {
                this._shiftTime = value;
                OnNotifyPropertyChanged();
            }
        }

		public int SyncType
        {
            get
            {
                return this._syncType;
            }
            set
            {
                this._syncType = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// A cycle time paired with a Factor attribute. It has the same shape as OpModeCycleTimeSync0
    /// but is a separate type used under OpModeSm.
    /// </summary>
    [Serializable]
    public class OpModeSmCycleTime : INotifyPropertyChanged
    {
		private int _cycleTime;
		private int _factor;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        [XmlAttribute]
        public int Factor
        {
            get
            {
                return this._factor;
            }
            set
            {
                this._factor = value;
                OnNotifyPropertyChanged();
            }
        }

        public int CycleTime
        {
            get
            {
                return this._cycleTime;
            }
            set
            {
                this._cycleTime = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Wraps a single uint, so the value sits one element deeper than the OpModeSm.Pdo element that
    /// holds it.
    /// </summary>
    [Serializable]
    public class OpModeSmPdo : INotifyPropertyChanged
    {
        private uint _pdo;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        public uint Pdo
        {
            get
            {
                return this._pdo;
            }
            set
            {
                this._pdo = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// A shift time paired with a MinAfterSync attribute. Both are signed ints, and neither limits
    /// the other.
    /// </summary>
    [Serializable]
    public class OpModeSmShiftTime : INotifyPropertyChanged
    {
		private int _shiftTime;
		private int _minAfterSync;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        [XmlAttribute]
        public int MinAfterSync
        {
            get
            {
                return this._minAfterSync;
            }
            set
            {
                this._minAfterSync = value;
                OnNotifyPropertyChanged();
            }
        }

        public int ShiftTime
        {
            get
            {
                return this._shiftTime;
            }
            set
            {
                this._shiftTime = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Wraps one ParentGroup string. Nothing here resolves it to another object, so a name that
    /// matches nothing is still stored.
    /// </summary>
    [Serializable]
    public class ParentGroupType : INotifyPropertyChanged
    {
        private string _parentGroup;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler (this, new PropertyChangedEventArgs (propertyName));
        }

        public string ParentGroup
        {
            get
            {
                return this._parentGroup;
            }
            set
            {
                this._parentGroup = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Three int settings whose fields start at -1 instead of C#'s default of 0. Unlike the int
    /// properties above, a value never assigned here reads as -1.
    /// </summary>
    [Serializable]
    public class ModulePdoGroup : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Field initializers run when the object is constructed, before XmlSerializer assigns
        /// anything. A missing Alignment, TxPdo or RxPdo element therefore leaves -1 in place,
        /// while an explicit 0 in the XML is stored as 0.
        /// </summary>
        private int _alignment = -1;
        public int Alignment
        {
            get { return this._alignment; }
            set
            {
                this._alignment = value;
                OnNotifyPropertyChanged();
            }
        }

        private int _txPdo = -1;
        public int TxPdo
        {
            get { return this._txPdo; }
            set
            {
                this._txPdo = value;
                OnNotifyPropertyChanged();
            }
        }

        private int _rxPdo = -1;
        public int RxPdo
        {
            get { return this._rxPdo; }
            set
            {
                this._rxPdo = value;
                OnNotifyPropertyChanged();
            }
        }
    }

    /// <summary>
    /// One Pdo with its entries, excludes, Sm number, index, name and fixed flag. The class and
    /// each property carry an ESIImport.Order attribute, and the numbers rise in declaration order.
    /// </summary>
    [Serializable]
    [ESIImport.Order(1011)]
    public class PdoType : INotifyPropertyChanged
    {
        /// <summary>
        /// Entry and Exclude are separate collections, both null until assigned. Nothing here
        /// removes an excluded Pdo or checks one list against the other.
        /// </summary>
        private ObservableCollection<PdoTypeEntry> _entry;

        private ObservableCollection<PdoTypeExclude> _exclude;

        /// <summary>
        /// Starts at -1, so a Pdo whose XML has no Sm value keeps -1 and can be told apart from one
        /// assigned to Sm 0.
        /// </summary>
        private int _sm = -1;

        private PdoTypeIndex _index;

        private string _name;

        /// <summary>
        /// Defaults to false when the XML has no Fixed value. Setting it does not lock Entry or any
        /// other property against later changes.
        /// </summary>
        private bool _fixed;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]
                                                       string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only the class and these six properties carry ESIImport.Order here. Its values are 1026,
        /// 1044, 1063, 1080, 1094 and 1105 in declaration order, so a new property placed between
        /// two existing ones needs a value between theirs to keep that rising sequence.
        /// </summary>
        [ESIImport.Order(1026)]
        public ObservableCollection<PdoTypeEntry> Entry
        {
            get
            {
                return this._entry;
            }
            set
            {
                this._entry = value;
                OnNotifyPropertyChanged();
            }
        }

        [ESIImport.Order(1044)]
        public ObservableCollection<PdoTypeExclude> Exclude
        {
            get
            {
                return this._exclude;
            }
            set
            {
                this._exclude = value;
                OnNotifyPropertyChanged();
            }
        }

        [ESIImport.Order(1063)]
        public int Sm
        {
            get
            {
                return this._sm;
            }
            set
            {
                this._sm = value;
                OnNotifyPropertyChanged();
            }
        }

        [ESIImport.Order(1080)]
        public PdoTypeIndex Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
                OnNotifyPropertyChanged();
            }
        }

        [ESIImport.Order(1094)]
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                OnNotifyPropertyChanged();
            }
        }

        [ESIImport.Order(1105)]
        public bool Fixed
        {
            get
            {
                return this._fixed;
            }
            set
            {
                this._fixed = value;
                OnNotifyPropertyChanged();
            }
        }
    }
}
