/*
 * Holds the data of a parsed description as observable, XML-serializable classes: module types,
 * object entries with their info, flags and index, operation modes, and the Sync0 cycle time. In
 * every class, private backing fields sit behind properties whose setters return early when the
 * new value equals the old one, and otherwise store the value and raise PropertyChanged with the
 * property's name. Byte lists and numbers written as text are held as typed values for code and
 * the data file. XmlSerializer instead sees paired text properties marked DatIgnore, built with
 * WriteHexBinary/ReadHexBinary or ToESIHexText/FromESIHexText. ObjectType composes
 * ObjectTypeIndex, ObjectTypeFlags and ObjectInfoType, and ObjectInfoType nests further
 * ObjectInfoType instances through its SubItem list, so info can form a tree of any depth.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel.Design;

namespace ESIParser
{
    /// <summary>
    /// XmlSerializer writes ModuleClass, ModuleIdent and ModulePdoGroup as attributes of this
    /// element. Type carries no XML attribute, so it becomes a child element.
    /// </summary>
    [Serializable]
    public class ModuleTypeType : INotifyPropertyChanged
    {
        /// <summary>
        /// No field is initialised, so both strings stay null and both numbers stay zero until a
        /// setter or the deserializer assigns them.
        /// </summary>
        private string _moduleClass;
        private uint _moduleIdent;
        private int _modulePdoGroup;
        private string _type;

        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                // The comparison is ordinal, so it is case-sensitive and culture-independent.
                // Replacing "abc" with "Abc" counts as a change and raises the event, while two
                // nulls compare equal and raise nothing.
                if (string.Equals(this._type, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._type = value;
                // The event fires only after the field is stored, so a handler that reads Type
                // inside the callback sees the new value.
                OnNotifyPropertyChanged("Type");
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
                if (string.Equals(this._moduleClass, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._moduleClass = value;
                OnNotifyPropertyChanged("ModuleClass");
            }
        }

        [XmlAttribute]
        public uint ModuleIdent
        {
            get
            {
                return this._moduleIdent;
            }
            set
            {
                // Re-assigning the same number is a no-op: no store and no notification.
                if (this._moduleIdent == value)
                {
                    return;
                }
                this._moduleIdent = value;
                OnNotifyPropertyChanged("ModuleIdent");
            }
        }

        [XmlAttribute]
        public int ModulePdoGroup
        {
            get
            {
                return this._modulePdoGroup;
            }
            set
            {
                if (this._modulePdoGroup == value)
                {
                    return;
                }
                this._modulePdoGroup = value;
                OnNotifyPropertyChanged("ModulePdoGroup");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local before the null test, so a handler removed on another
        /// thread between the test and the call cannot leave a null to invoke. CallerMemberName
        /// would supply the caller's name if no argument were given, but each setter in this class
        /// passes its name as a literal.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Value limits and defaults for one object. The default, minimum and maximum each exist both
    /// as a byte list (the Data properties) and as a number (the Value properties). The class also
    /// holds a default string, a display name, a unit, and optional nested sub-items.
    /// </summary>
    [Serializable]
    public class ObjectInfoType : INotifyPropertyChanged
    {
        /// <summary>
        /// All fields start null or zero. The byte lists stay null until a setter, ReadHexBinary
        /// through a Text property, or the data-file reader assigns them.
        /// </summary>
        private ObservableCollection<byte> _defaultData;
        private string _defaultString;
        private uint _defaultValue;
        private string _displayName;
        private ObservableCollection<byte> _maxData;
        private uint _maxValue;
        private ObservableCollection<byte> _minData;
        private uint _minValue;
        private ObservableCollection<ObjectInfoTypeSubItem> _subItem;
        private uint _unit;

        /// <summary>
        /// XmlIgnore stops XmlSerializer from writing the byte list itself; DefaultDataText carries
        /// it in the XML instead.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<byte> DefaultData
        {
            get
            {
                return this._defaultData;
            }
            set
            {
                // ObservableCollection does not override Equals, so Object.Equals here is a
                // reference check. A new list with identical bytes still counts as a change.
                // Adding or removing bytes inside the current list never passes through this
                // setter and raises no PropertyChanged on this object.
                if (Object.Equals(this._defaultData, value))
                {
                    return;
                }
                this._defaultData = value;
                OnNotifyPropertyChanged("DefaultData");
            }
        }

        /// <summary>
        /// DatIgnore keeps this text twin out of the data file, while DefaultData itself carries no
        /// DatIgnore. XmlElement("DefaultData") makes this text the XML element named DefaultData.
        /// </summary>
        [DatIgnore]
        [XmlElement("DefaultData")]
        public string DefaultDataText
        {
            get
            {
                // Rebuilt from the current list on every read, so it has no backing field and
                // always reflects DefaultData.
                return DefaultData.WriteHexBinary();
            }
            set
            {
                // The incoming text is compared with the text rebuilt from the current list.
                // Writing back the same text therefore keeps the existing list object and raises
                // nothing.
                if (string.Equals(DefaultDataText, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Replaces the whole list with the one ReadHexBinary returns. Any notification
                // comes from the DefaultData setter under the name "DefaultData", never under
                // "DefaultDataText".
                DefaultData = XmlExtensions.ReadHexBinary(value);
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
                if (string.Equals(this._defaultString, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._defaultString = value;
                OnNotifyPropertyChanged("DefaultString");
            }
        }

        /// <summary>
        /// DefaultValue(0) marks zero as this property's default for XmlSerializer and any other
        /// reader of DefaultValueAttribute.
        /// </summary>
        [DefaultValue(0)]
        public uint DefaultValue
        {
            get
            {
                return this._defaultValue;
            }
            set
            {
                if (this._defaultValue == value)
                {
                    return;
                }
                this._defaultValue = value;
                OnNotifyPropertyChanged("DefaultValue");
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
                if (string.Equals(this._displayName, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._displayName = value;
                OnNotifyPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Like DefaultData: hidden from XML, reference-compared, and mirrored by MaxDataText.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<byte> MaxData
        {
            get
            {
                return this._maxData;
            }
            set
            {
                if (Object.Equals(this._maxData, value))
                {
                    return;
                }
                this._maxData = value;
                OnNotifyPropertyChanged("MaxData");
            }
        }

        /// <summary>
        /// Text twin of MaxData, following the same read, compare and replace steps as
        /// DefaultDataText.
        /// </summary>
        [DatIgnore]
        [XmlElement("MaxData")]
        public string MaxDataText
        {
            get
            {
                return MaxData.WriteHexBinary();
            }
            set
            {
                if (string.Equals(MaxDataText, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Any event raised is named "MaxData", not "MaxDataText".
                MaxData = XmlExtensions.ReadHexBinary(value);
            }
        }

        [DefaultValue(0)]
        public uint MaxValue
        {
            get
            {
                return this._maxValue;
            }
            set
            {
                if (this._maxValue == value)
                {
                    return;
                }
                this._maxValue = value;
                OnNotifyPropertyChanged("MaxValue");
            }
        }

        /// <summary>
        /// Like DefaultData: hidden from XML, reference-compared, and mirrored by MinDataText.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<byte> MinData
        {
            get
            {
                return this._minData;
            }
            set
            {
                if (Object.Equals(this._minData, value))
                {
                    return;
                }
                this._minData = value;
                OnNotifyPropertyChanged("MinData");
            }
        }

        /// <summary>
        /// Text twin of MinData, following the same steps as DefaultDataText.
        /// </summary>
        [DatIgnore]
        [XmlElement("MinData")]
        public string MinDataText
        {
            get
            {
                return MinData.WriteHexBinary();
            }
            set
            {
                if (string.Equals(MinDataText, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Any event raised is named "MinData", not "MinDataText".
                MinData = XmlExtensions.ReadHexBinary(value);
            }
        }

        [DefaultValue(0)]
        public uint MinValue
        {
            get
            {
                return this._minValue;
            }
            set
            {
                if (this._minValue == value)
                {
                    return;
                }
                this._minValue = value;
                OnNotifyPropertyChanged("MinValue");
            }
        }

        /// <summary>
        /// XmlElement on a collection writes each item as a repeated SubItem element directly
        /// inside this element, with no wrapping list element. IsNullable = true lets a null item
        /// be written as an element marked xsi:nil. Replacing the list is reference-compared like
        /// the byte lists.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<ObjectInfoTypeSubItem> SubItem
        {
            get
            {
                return this._subItem;
            }
            set
            {
                if (Object.Equals(this._subItem, value))
                {
                    return;
                }
                this._subItem = value;
                OnNotifyPropertyChanged("SubItem");
            }
        }

        /// <summary>
        /// A plain number with zero as its declared default; no unit conversion happens here.
        /// </summary>
        [DefaultValue(0)]
        public uint Unit
        {
            get
            {
                return this._unit;
            }
            set
            {
                if (this._unit == value)
                {
                    return;
                }
                this._unit = value;
                OnNotifyPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// Read from the description and kept in the XML form; the data file does not hold it.
        /// </summary>
        [DatIgnore]
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._name = value;
                OnNotifyPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Backing field for Name, declared after its property. XmlSerializer reads only public
        /// members, so where the field sits has no effect on the XML.
        /// </summary>
        private string _name;

        /// <summary>
        /// Same copy-then-invoke pattern as in ModuleTypeType; every setter in this class passes
        /// its name as a literal.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// A named child entry of ObjectInfoType.SubItem. It carries its own ObjectInfoType, which may
    /// in turn hold further SubItem entries.
    /// </summary>
    [Serializable]
    public class ObjectInfoTypeSubItem : INotifyPropertyChanged
    {
        private ObjectInfoType _info;
        private string _name;

        public ObjectInfoType Info
        {
            get
            {
                return this._info;
            }
            set
            {
                // Unqualified Equals with two arguments resolves to the static Object.Equals.
                // ObjectInfoType does not override Equals, so this is a reference check. Edits
                // made inside the current info object are reported by that object, not by this
                // setter.
                if (Equals(this._info, value))
                {
                    return;
                }
                this._info = value;
                OnNotifyPropertyChanged("Info");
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
                // Ordinal comparison: a difference only in letter case still counts as a new name.
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._name = value;
                OnNotifyPropertyChanged("Name");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate before testing it so a concurrent unsubscribe cannot null it
        /// mid-call.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One object entry: name, type, bit size and comment, plus an ObjectTypeIndex,
    /// ObjectTypeFlags, ObjectInfoType, Properties and XmlType, each held by reference.
    /// </summary>
    [Serializable]
    public class ObjectType : INotifyPropertyChanged
    {
        private int _bitSize;
        private string _comment;
        private ObjectTypeFlags _flags;
        private ObjectTypeIndex _index;
        private ObjectInfoType _info;
        private string _name;
        private Properties _properties;
        private string _type;
        private XmlType _xml;

        /// <summary>
        /// A read-only shortcut to the numeric index, so XmlSerializer skips it for lack of a
        /// setter. Unlike the two slot flags below, it dereferences Index without a null check, so
        /// it may only be read once Index has been assigned.
        /// </summary>
        public uint IndexValue
        {
            get
            {
                return this.Index.Index;
            }
        }

        /// <summary>
        /// The slot whose module the object was merged from; -1 for the device's own objects.
        /// Neither written to the XML nor to the data file.
        /// </summary>
        [DatIgnore]
        [XmlIgnore]
        public int KSFromSlotIndex { get; set; } = -1;

        /// <summary>
        /// The null-conditional access makes both report false while no Index is set, so they can
        /// be read on a partly built object. They raise no PropertyChanged of their own when Index
        /// or its flags change.
        /// </summary>
        public bool IndexDependOnSlot => Index?.DependOnSlot ?? false;
        public bool IndexDependOnSlotGroup => Index?.DependOnSlotGroup ?? false;

        public int BitSize
        {
            get
            {
                return this._bitSize;
            }
            set
            {
                // Integer comparison; assigning the current size again raises nothing.
                if (this._bitSize == value)
                {
                    return;
                }
                this._bitSize = value;
                OnNotifyPropertyChanged("BitSize");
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
                if (string.Equals(this._comment, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._comment = value;
                OnNotifyPropertyChanged("Comment");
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
                // ObjectTypeFlags does not override Equals, so this is a reference check. Changing
                // a field of the current flags object raises that object's event, not "Flags".
                if (Equals(this._flags, value))
                {
                    return;
                }
                this._flags = value;
                OnNotifyPropertyChanged("Flags");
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
                // ObjectTypeIndex does not override Equals, so only a different instance raises
                // "Index". Changing the number inside the current index changes IndexValue without
                // any event from this object.
                if (Equals(this._index, value))
                {
                    return;
                }
                this._index = value;
                OnNotifyPropertyChanged("Index");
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
                // ObjectInfoType does not override Equals, so this compares references.
                if (Object.Equals(this._info, value))
                {
                    return;
                }
                this._info = value;
                OnNotifyPropertyChanged("Info");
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
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._name = value;
                OnNotifyPropertyChanged("Name");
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
                // Object.Equals first checks reference identity and nulls, then defers to
                // Properties' own Equals.
                if (Object.Equals(this._properties, value))
                {
                    return;
                }
                this._properties = value;
                OnNotifyPropertyChanged("Properties");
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
                if (string.Equals(this._type, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._type = value;
                OnNotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// The XmlType value is held as given; this class neither reads nor changes its contents.
        /// </summary>
        public XmlType Xml
        {
            get
            {
                return this._xml;
            }
            set
            {
                if (Object.Equals(this._xml, value))
                {
                    return;
                }
                this._xml = value;
                OnNotifyPropertyChanged("Xml");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Same copy-then-invoke pattern; every setter in this class passes a literal name.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Per-object access and mapping settings. Attribute, Backup and Setting are numbers whose
    /// declared default is zero; Category, PdoMapping, SafetyMapping, SdoAccess and Transition are
    /// strings; Access is an AccessType.
    /// </summary>
    [Serializable]
    public class ObjectTypeFlags : INotifyPropertyChanged
    {
        private AccessType _access;
        private uint _attribute;
        private int _backup;
        private string _category;
        private string _pdoMapping;
        private string _safetyMapping;
        private string _sdoAccess;
        private int _setting;
        private string _transition;

        public AccessType Access
        {
            get
            {
                return this._access;
            }
            set
            {
                // Static Object.Equals handles nulls and reference identity, then defers to
                // AccessType's own Equals, so whether an equal but distinct value is skipped
                // depends on that type.
                if (Equals(this._access, value))
                {
                    return;
                }
                this._access = value;
                OnNotifyPropertyChanged("Access");
            }
        }

        /// <summary>
        /// Zero is declared as the default, so XmlSerializer can treat zero as the default for this
        /// element.
        /// </summary>
        [DefaultValue(0)]
        public uint Attribute
        {
            get
            {
                return this._attribute;
            }
            set
            {
                if (this._attribute == value)
                {
                    return;
                }
                this._attribute = value;
                OnNotifyPropertyChanged("Attribute");
            }
        }

        [DefaultValue(0)]
        public int Backup
        {
            get
            {
                return this._backup;
            }
            set
            {
                if (this._backup == value)
                {
                    return;
                }
                this._backup = value;
                OnNotifyPropertyChanged("Backup");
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
                if (string.Equals(this._category, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._category = value;
                OnNotifyPropertyChanged("Category");
            }
        }

        /// <summary>
        /// Kept as the raw string; no parsing or validation happens in this setter.
        /// </summary>
        public string PdoMapping
        {
            get
            {
                return this._pdoMapping;
            }
            set
            {
                if (string.Equals(this._pdoMapping, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._pdoMapping = value;
                OnNotifyPropertyChanged("PdoMapping");
            }
        }

        /// <summary>
        /// Stored as given, like PdoMapping; only exact ordinal equality skips the notification.
        /// </summary>
        public string SafetyMapping
        {
            get
            {
                return this._safetyMapping;
            }
            set
            {
                if (string.Equals(this._safetyMapping, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._safetyMapping = value;
                OnNotifyPropertyChanged("SafetyMapping");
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
                if (string.Equals(this._sdoAccess, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._sdoAccess = value;
                OnNotifyPropertyChanged("SdoAccess");
            }
        }

        [DefaultValue(0)]
        public int Setting
        {
            get
            {
                return this._setting;
            }
            set
            {
                if (this._setting == value)
                {
                    return;
                }
                this._setting = value;
                OnNotifyPropertyChanged("Setting");
            }
        }

        /// <summary>
        /// Stored as given; a null or empty value is accepted like any other string.
        /// </summary>
        public string Transition
        {
            get
            {
                return this._transition;
            }
            set
            {
                if (string.Equals(this._transition, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._transition = value;
                OnNotifyPropertyChanged("Transition");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate before testing it, as in the other classes in this file.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Serializes as one element: its text is the index as produced by ToESIHexText, and its
    /// attributes are the three flags. Flags that are false are left out because they match
    /// DefaultValue(false).
    /// </summary>
    [Serializable]
    public class ObjectTypeIndex : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the number itself. XmlSerializer never touches this field, because only the
        /// IndexText form reaches the XML.
        /// </summary>
        private uint _index;

        private bool _dependOnSlot;

        private bool _dependOnSlotGroup;

        private bool _overwrittenByModule;

        /// <summary>
        /// Omitted from the XML when false; written as an attribute only when true.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool DependOnSlot
        {
            get
            {
                return this._dependOnSlot;
            }
            set
            {
                if (this._dependOnSlot == value)
                {
                    return;
                }
                this._dependOnSlot = value;
                OnNotifyPropertyChanged("DependOnSlot");
            }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool DependOnSlotGroup
        {
            get
            {
                return this._dependOnSlotGroup;
            }
            set
            {
                if (this._dependOnSlotGroup == value)
                {
                    return;
                }
                this._dependOnSlotGroup = value;
                OnNotifyPropertyChanged("DependOnSlotGroup");
            }
        }

        /// <summary>
        /// Like the two slot flags, this is written only when true.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool OverwrittenByModule
        {
            get
            {
                return this._overwrittenByModule;
            }
            set
            {
                if (this._overwrittenByModule == value)
                {
                    return;
                }
                this._overwrittenByModule = value;
                OnNotifyPropertyChanged("OverwrittenByModule");
            }
        }

        /// <summary>
        /// XmlIgnore keeps the raw number out of the XML. IndexText carries it as element text,
        /// while the data file stores this uint.
        /// </summary>
        [XmlIgnore]
        public uint Index
        {
            get
            {
                return this._index;
            }
            set
            {
                if (this._index == value)
                {
                    return;
                }
                this._index = value;
                OnNotifyPropertyChanged("Index");
            }
        }

        /// <summary>
        /// XmlText makes this string the content of the enclosing element itself rather than a
        /// child element, beside the attribute flags. DatIgnore keeps it out of the data file.
        /// </summary>
        [DatIgnore]
        [XmlText]
        public string IndexText
        {
            get
            {
                // Converted on each read, so it always matches Index.
                return Index.ToESIHexText();
            }
            set
            {
                // Text identical to what the current index produces is a no-op. Other text is
                // converted by FromESIHexText and stored through the Index setter, which raises
                // "Index", not "IndexText".
                if (string.Equals(IndexText, value, StringComparison.Ordinal))
                {
                    return;
                }

                Index = value.FromESIHexText();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same copy-then-invoke pattern; each setter here passes its name as a literal.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One operation mode: a name, a description, an AssignActivate number written to XML as text,
    /// Sync0 and Sync1 cycle and shift time objects, and a list of Sm entries.
    /// </summary>
    [Serializable]
    public class OpMode : INotifyPropertyChanged
    {
        private uint _assignActivate;
        private OpModeCycleTimeSync0 _cycleTimeSync0;
        private CycleTimeSync1Class _cycleTimeSync1;
        private string _desc;
        private string _name;
        private OpModeShiftTimeSync0Class _shiftTimeSync0;
        private ShiftTimeSync1Class _shiftTimeSync1;
        private ObservableCollection<OpModeSm> _sm;

        /// <summary>
        /// XmlIgnore keeps the raw number out of the XML, where AssignActivateText stands in for
        /// it.
        /// </summary>
        [XmlIgnore]
        public uint AssignActivate
        {
            get
            {
                return this._assignActivate;
            }
            set
            {
                if (this._assignActivate == value)
                {
                    return;
                }
                this._assignActivate = value;
                OnNotifyPropertyChanged("AssignActivate");
            }
        }

        /// <summary>
        /// XmlElement("AssignActivate") gives the text twin the XML element name AssignActivate;
        /// DatIgnore keeps it out of the data file.
        /// </summary>
        [DatIgnore]
        [XmlElement("AssignActivate")]
        public string AssignActivateText
        {
            get
            {
                return AssignActivate.ToESIHexText();
            }
            set
            {
                // Writing back the text the current number already produces changes nothing and
                // raises no event.
                if (string.Equals(AssignActivateText, value, StringComparison.Ordinal))
                {
                    return;
                }
                // Stored through AssignActivate, so the event raised is "AssignActivate", not
                // "AssignActivateText".
                AssignActivate = value.FromESIHexText();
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
                // OpModeCycleTimeSync0 does not override Equals, so only a different instance
                // counts as a change. Edits to the current instance are reported by that instance.
                if (Object.Equals(this._cycleTimeSync0, value))
                {
                    return;
                }
                this._cycleTimeSync0 = value;
                OnNotifyPropertyChanged("CycleTimeSync0");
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
                if (Object.Equals(this._cycleTimeSync1, value))
                {
                    return;
                }
                this._cycleTimeSync1 = value;
                OnNotifyPropertyChanged("CycleTimeSync1");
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
                // Ordinal comparison: only an exact match, or null replacing null, skips the
                // notification.
                if (string.Equals(this._desc, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._desc = value;
                OnNotifyPropertyChanged("Desc");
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
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._name = value;
                OnNotifyPropertyChanged("Name");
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
                if (Object.Equals(this._shiftTimeSync0, value))
                {
                    return;
                }
                this._shiftTimeSync0 = value;
                OnNotifyPropertyChanged("ShiftTimeSync0");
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
                if (Object.Equals(this._shiftTimeSync1, value))
                {
                    return;
                }
                this._shiftTimeSync1 = value;
                OnNotifyPropertyChanged("ShiftTimeSync1");
            }
        }

        /// <summary>
        /// Like ObjectInfoType.SubItem: each item becomes a repeated Sm element with no wrapper,
        /// and a null item is written as a nil element.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<OpModeSm> Sm
        {
            get
            {
                return this._sm;
            }
            set
            {
                if (Object.Equals(this._sm, value))
                {
                    return;
                }
                this._sm = value;
                OnNotifyPropertyChanged("Sm");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate before testing it so a concurrent unsubscribe cannot null it
        /// mid-call.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Serializes as one element whose integer content is CycleTimeSync0 and whose Factor is an
    /// attribute. For example, Factor 2 and a value of 1000 give an element with attribute Factor
    /// set to 2 and text 1000.
    /// </summary>
    [Serializable]
    public class OpModeCycleTimeSync0 : INotifyPropertyChanged
    {
        /// <summary>
        /// The element's content value; it shares its name with the class, and XmlSerializer
        /// reaches it only through the XmlText property below.
        /// </summary>
        private int _cycleTimeSync0;
        private int _factor;

        /// <summary>
        /// Factor has no DefaultValue, so XmlSerializer writes it as an attribute even when it is
        /// zero.
        /// </summary>
        [XmlAttribute]
        public int Factor
        {
            get
            {
                return this._factor;
            }
            set
            {
                if (this._factor == value)
                {
                    return;
                }
                this._factor = value;
                OnNotifyPropertyChanged("Factor");
            }
        }

        /// <summary>
        /// XmlText on an int writes its decimal form as the element's content. When reading, the
        /// element's text must parse as an int for deserialization to succeed.
        /// </summary>
        [XmlText]
        public int CycleTimeSync0
        {
            get
            {
                return this._cycleTimeSync0;
            }
            set
            {
                // Integer comparison; assigning the current value again raises nothing.
                if (this._cycleTimeSync0 == value)
                {
                    return;
                }
                this._cycleTimeSync0 = value;
                OnNotifyPropertyChanged("CycleTimeSync0");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate before testing it so a concurrent unsubscribe cannot null it
        /// mid-call; both setters here pass their names as literals.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
