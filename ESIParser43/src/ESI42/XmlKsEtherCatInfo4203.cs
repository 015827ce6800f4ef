/*
 * Holds data values that XmlSerializer reads and writes, and raises PropertyChanged so bound views
 * see edits. ObjectType groups an ObjectTypeFlags, an ObjectTypeIndex and an ObjectInfoType.
 * OpMode groups sync-timing objects and a list of OpModeSm entries, and each OpModeSm groups
 * cycle-time, Pdo and shift-time objects. Every setter returns early when the new value equals the
 * stored one, so events fire only on real changes. Two numbers, ObjectTypeIndex.Index and
 * OpMode.AssignActivate, are kept as uint but are written to XML only through a text property that
 * converts them with ToHexText and FromHexText.
 */
#region Using directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

#endregion

namespace ESI42
{
    /// <summary>
    /// Pairs a Name with an ObjectInfoType; both are written as child elements because neither
    /// property carries an XML attribute.
    /// </summary>
    [Serializable]
    public class ObjectInfoTypeSubItem : INotifyPropertyChanged
    {
        #region Fields

        private ObjectInfoType _info;
        private string _name;

        #endregion

        #region Properties

        public ObjectInfoType Info
        {
            get { return _info; }
            set
            {
                // object.Equals accepts null on either side, so assigning null over null raises no
                // event, while null over an instance (or the reverse) does.
                if (Equals(_info, value)) return;
                _info = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // string.Equals here is ordinal and null-safe, so null and "" count as different:
                // setting "" over null raises PropertyChanged.
                if (string.Equals(_name, value)) return;
                _name = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Subscribers receive the property name filled in by CallerMemberName, for example "Name"
        /// when the Name setter calls it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local first so that a subscriber removed on another
            // thread between the null check and the call cannot leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Gathers the child elements of one object entry, with nested Flags, Index and Info objects;
    /// every property is serialized as an element named after the property.
    /// </summary>
    [Serializable]
    public class ObjectType : INotifyPropertyChanged
    {
        #region Fields

        private int _bitSize;
        private string _comment;
        private ObjectTypeFlags _flags;
        private ObjectTypeIndex _index;
        private ObjectInfoType _info;
        private string _name;
        private Properties _properties;
        private string _type;
        private XmlType _xml;

        #endregion

        #region Properties

        public int BitSize
        {
            get { return _bitSize; }
            set
            {
                // Value comparison, so setting BitSize to 8 when it is already 8 returns here and
                // raises no event.
                if (_bitSize == value) return;
                _bitSize = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                if (string.Equals(_comment, value)) return;
                _comment = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObjectTypeFlags Flags
        {
            get { return _flags; }
            set
            {
                // ObjectTypeFlags does not override Equals, so this is a reference check: a
                // different instance with identical contents still replaces the old one and raises
                // "Flags".
                if (Equals(_flags, value)) return;
                _flags = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObjectTypeIndex Index
        {
            get { return _index; }
            set
            {
                // ObjectTypeIndex does not override Equals either, so only the same instance
                // counts as unchanged.
                if (Equals(_index, value)) return;
                _index = value;
                OnNotifyPropertyChanged();
            }
        }

        public ObjectInfoType Info
        {
            get { return _info; }
            set
            {
                if (Equals(_info, value)) return;
                _info = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value)) return;
                _name = value;
                OnNotifyPropertyChanged();
            }
        }

        public Properties Properties
        {
            get { return _properties; }
            set
            {
                if (Equals(_properties, value)) return;
                _properties = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                if (string.Equals(_type, value)) return;
                _type = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlType is serialized as a child element named Xml; a null value leaves the element out.
        /// </summary>
        public XmlType Xml
        {
            get { return _xml; }
            set
            {
                if (Equals(_xml, value)) return;
                _xml = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Holds the flag values of an object entry; the three members marked DefaultValue are skipped
    /// by XmlSerializer when they hold that default.
    /// </summary>
    [Serializable]
    public class ObjectTypeFlags : INotifyPropertyChanged
    {
        #region Fields

        private AccessType _access;
        private uint _attribute;
        private int _backup;
        private string _category;
        private string _pdoMapping;
        private string _safetyMapping;
        private string _sdoAccess;
        private int _setting;
        private string _transition;

        #endregion

        #region Properties

        public AccessType Access
        {
            get { return _access; }
            set
            {
                if (Equals(_access, value)) return;
                _access = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// DefaultValue affects only serialization; it does not set the field, which starts at 0
        /// anyway.
        /// </summary>
        [DefaultValue(0)]
        public uint Attribute
        {
            get { return _attribute; }
            set
            {
                if (_attribute == value) return;
                _attribute = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// When Backup is 0 the Backup element is left out of the output, and when the element is
        /// absent on read the field keeps its initial 0.
        /// </summary>
        [DefaultValue(0)]
        public int Backup
        {
            get { return _backup; }
            set
            {
                if (_backup == value) return;
                _backup = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Category
        {
            get { return _category; }
            set
            {
                if (string.Equals(_category, value)) return;
                _category = value;
                OnNotifyPropertyChanged();
            }
        }

        public string PdoMapping
        {
            get { return _pdoMapping; }
            set
            {
                if (string.Equals(_pdoMapping, value)) return;
                _pdoMapping = value;
                OnNotifyPropertyChanged();
            }
        }

        public string SafetyMapping
        {
            get { return _safetyMapping; }
            set
            {
                if (string.Equals(_safetyMapping, value)) return;
                _safetyMapping = value;
                OnNotifyPropertyChanged();
            }
        }

        public string SdoAccess
        {
            get { return _sdoAccess; }
            set
            {
                if (string.Equals(_sdoAccess, value)) return;
                _sdoAccess = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same rule as Backup: a Setting of 0 is not written.
        /// </summary>
        [DefaultValue(0)]
        public int Setting
        {
            get { return _setting; }
            set
            {
                if (_setting == value) return;
                _setting = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Transition
        {
            get { return _transition; }
            set
            {
                if (string.Equals(_transition, value)) return;
                _transition = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Maps to an element whose text is the index and whose three optional flags are attributes,
    /// each dropped from the output when false.
    /// </summary>
    [Serializable]
    public class ObjectTypeIndex : INotifyPropertyChanged
    {
        #region Fields

        private uint _index;
        private bool _dependOnSlot;
        private bool _dependOnSlotGroup;
        private bool _overwrittenByModule;

        #endregion

        #region Properties

        /// <summary>
        /// XmlSerializer writes this as an attribute only when it is true, because false matches
        /// the DefaultValue.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool DependOnSlot
        {
            get { return _dependOnSlot; }
            set
            {
                if (_dependOnSlot == value) return;
                _dependOnSlot = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool DependOnSlotGroup
        {
            get { return _dependOnSlotGroup; }
            set
            {
                if (_dependOnSlotGroup == value) return;
                _dependOnSlotGroup = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool OverwrittenByModule
        {
            get { return _overwrittenByModule; }
            set
            {
                if (_overwrittenByModule == value) return;
                _overwrittenByModule = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlIgnore keeps the numeric form out of the XML, so IndexText is the only way the index
        /// is read or written.
        /// </summary>
        [XmlIgnore]
        public uint Index
        {
            get { return _index; }
            set
            {
                if (_index == value) return;
                _index = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlText puts the converted index into the element's own text next to the flag
        /// attributes.
        /// </summary>
        [XmlText]
        public string IndexText
        {
            // Recomputed from Index on every read, so it always reflects the current numeric value
            // and has no field of its own.
            get { return Index.ToHexText(); }
            set
            {
                // The comparison calls the getter, so assigning text identical to the current
                // conversion of Index returns with no change.
                if (string.Equals(IndexText, value)) return;
                // The change is reported by the Index setter under the name "Index"; no event
                // names "IndexText", so anything bound to IndexText alone is not told about it.
                Index = value.FromHexText();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Holds one operating mode: an activation value, sync timing objects for Sync0 and Sync1, text
    /// fields and a list of OpModeSm entries.
    /// </summary>
    [Serializable]
    public class OpMode : INotifyPropertyChanged
    {
        #region Fields

        private uint _assignActivate;
        private OpModeCycleTimeSync0 _cycleTimeSync0;
        private CycleTimeSync1Class _cycleTimeSync1;
        private string _desc;
        private string _name;
        private OpModeShiftTimeSync0Class _shiftTimeSync0;
        private ShiftTimeSync1Class _shiftTimeSync1;
        private ObservableCollection<OpModeSm> _sm;

        #endregion

        #region Properties

        /// <summary>
        /// Kept out of XML; AssignActivateText carries it under the element name AssignActivate.
        /// </summary>
        [XmlIgnore]
        public uint AssignActivate
        {
            get { return _assignActivate; }
            set
            {
                if (_assignActivate == value) return;
                _assignActivate = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement("AssignActivate")]
        public string AssignActivateText
        {
            // Converted from AssignActivate each time it is read, the same way IndexText works.
            get { return AssignActivate.ToHexText(); }
            set
            {
                // Identical text returns early; other text goes through the AssignActivate setter,
                // which raises "AssignActivate" and not "AssignActivateText".
                if (string.Equals(AssignActivateText, value)) return;
                AssignActivate = value.FromHexText();
            }
        }

        public OpModeCycleTimeSync0 CycleTimeSync0
        {
            get { return _cycleTimeSync0; }
            set
            {
                // OpModeCycleTimeSync0 does not override Equals, so a new instance with equal
                // values still counts as a change.
                if (Equals(_cycleTimeSync0, value)) return;
                _cycleTimeSync0 = value;
                OnNotifyPropertyChanged();
            }
        }

        public CycleTimeSync1Class CycleTimeSync1
        {
            get { return _cycleTimeSync1; }
            set
            {
                if (Equals(_cycleTimeSync1, value)) return;
                _cycleTimeSync1 = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Desc
        {
            get { return _desc; }
            set
            {
                if (string.Equals(_desc, value)) return;
                _desc = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value)) return;
                _name = value;
                OnNotifyPropertyChanged();
            }
        }

        public OpModeShiftTimeSync0Class ShiftTimeSync0
        {
            get { return _shiftTimeSync0; }
            set
            {
                if (Equals(_shiftTimeSync0, value)) return;
                _shiftTimeSync0 = value;
                OnNotifyPropertyChanged();
            }
        }

        public ShiftTimeSync1Class ShiftTimeSync1
        {
            get { return _shiftTimeSync1; }
            set
            {
                if (Equals(_shiftTimeSync1, value)) return;
                _shiftTimeSync1 = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlElement on a collection writes each item as a sibling Sm element with no wrapper
        /// element, and IsNullable lets a null item be written as a nil element instead of being
        /// dropped.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<OpModeSm> Sm
        {
            get { return _sm; }
            set
            {
                // Only replacing the whole collection raises "Sm"; adding or removing items raises
                // the collection's own CollectionChanged and not this event.
                if (Equals(_sm, value)) return;
                _sm = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Maps an element whose text is the Sync0 cycle time and whose Factor is an attribute.
    /// </summary>
    [Serializable]
    public class OpModeCycleTimeSync0 : INotifyPropertyChanged
    {
        #region Fields

        private int _cycleTimeSync0;
        private int _factor;

        #endregion

        #region Properties

        /// <summary>
        /// Factor has no DefaultValue here, so it is written even when it is 0, unlike Factor in
        /// OpModeShiftTimeSync0Class.
        /// </summary>
        [XmlAttribute]
        public int Factor
        {
            get { return _factor; }
            set
            {
                if (_factor == value) return;
                _factor = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlText makes the number the element's content, so the element holds the value directly
        /// with Factor beside it as an attribute.
        /// </summary>
        [XmlText]
        public int CycleTimeSync0
        {
            get { return _cycleTimeSync0; }
            set
            {
                if (_cycleTimeSync0 == value) return;
                _cycleTimeSync0 = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Maps a shift-time element whose text is the shift value; its four attributes are all
    /// optional and are left out when they hold their defaults.
    /// </summary>
    [Serializable]
    public class OpModeShiftTimeSync0Class : INotifyPropertyChanged
    {
        #region Fields

        private int _opModeShiftTimeSync0;
        private int _factor;
        private bool _input;
        private int _inputDelayTime;
        private int _outputDelayTime;

        #endregion

        #region Properties

        /// <summary>
        /// A Factor of 0 is not written, and a missing Factor attribute reads back as 0.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int Factor
        {
            get { return _factor; }
            set
            {
                if (_factor == value) return;
                _factor = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Input appears in the XML only when true.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Input
        {
            get { return _input; }
            set
            {
                if (_input == value) return;
                _input = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// An InputDelayTime of 0 is not written; the same rule applies to OutputDelayTime below.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int InputDelayTime
        {
            get { return _inputDelayTime; }
            set
            {
                if (_inputDelayTime == value) return;
                _inputDelayTime = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int OutputDelayTime
        {
            get { return _outputDelayTime; }
            set
            {
                if (_outputDelayTime == value) return;
                _outputDelayTime = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlText makes this number the element's content; the attributes above sit on the same
        /// element.
        /// </summary>
        [XmlText]
        public int OpModeShiftTimeSync0
        {
            get { return _opModeShiftTimeSync0; }
            set
            {
                if (_opModeShiftTimeSync0 == value) return;
                _opModeShiftTimeSync0 = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Describes one entry of OpMode.Sm: an attribute number plus optional cycle-time, Pdo and
    /// shift-time child objects and a SyncType element.
    /// </summary>
    [Serializable]
    public class OpModeSm : INotifyPropertyChanged
    {
        #region Fields

        private int _no;
        private OpModeSmCycleTime _cycleTime;
        private OpModeSmPdo _pdo;
        private OpModeSmShiftTime _shiftTime;
        private int _syncType;

        #endregion

        #region Properties
        
        /// <summary>
        /// No is written as an attribute of each Sm element and has no DefaultValue, so 0 is still
        /// written.
        /// </summary>
        [XmlAttribute]
        public int No
        {
            get { return _no; }
            set
            {
                if (_no == value) return;
                _no = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// A null CycleTime is omitted from the output; on read the property stays null when the
        /// element is absent.
        /// </summary>
        public OpModeSmCycleTime CycleTime
        {
            get { return _cycleTime; }
            set
            {
                if (Equals(_cycleTime, value)) return;
                _cycleTime = value;
                OnNotifyPropertyChanged();
            }
        }

        public OpModeSmPdo Pdo
        {
            get { return _pdo; }
            set
            {
                if (Equals(_pdo, value)) return;
                _pdo = value;
                OnNotifyPropertyChanged();
            }
        }

        public OpModeSmShiftTime ShiftTime
        {
            get { return _shiftTime; }
            set
            {
                if (Equals(_shiftTime, value)) return;
                _shiftTime = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// SyncType has no XML attribute, so it is written as a child element even when 0.
        /// </summary>
        public int SyncType
        {
            get { return _syncType; }
            set
            {
                if (_syncType == value) return;
                _syncType = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Factor is an attribute, but CycleTime has no XmlText, so the value is written as a nested
    /// child element named CycleTime inside the parent's CycleTime element, unlike the text content
    /// used in OpModeCycleTimeSync0.
    /// </summary>
    [Serializable]
    public class OpModeSmCycleTime : INotifyPropertyChanged
    {
        #region Fields

        private int _cycleTime;
        private int _factor;

        #endregion

        #region Properties

        [XmlAttribute]
        public int Factor
        {
            get { return _factor; }
            set
            {
                if (_factor == value) return;
                _factor = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Serialized as a child element, so the number is not the element's own text.
        /// </summary>
        public int CycleTime
        {
            get { return _cycleTime; }
            set
            {
                if (_cycleTime == value) return;
                _cycleTime = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Wraps a single uint; with no XML attribute on it, the value is written as a nested Pdo child
    /// element inside the parent's Pdo element.
    /// </summary>
    [Serializable]
    public class OpModeSmPdo : INotifyPropertyChanged
    {
        #region Fields

        private uint _pdo;

        #endregion

        #region Properties

        /// <summary>
        /// Stored and written as a plain number, with no hex text conversion, unlike
        /// ObjectTypeIndex.Index.
        /// </summary>
        public uint Pdo
        {
            get { return _pdo; }
            set
            {
                if (_pdo == value) return;
                _pdo = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Holds a shift time and its MinAfterSync attribute for an OpModeSm entry.
    /// </summary>
    [Serializable]
    public class OpModeSmShiftTime : INotifyPropertyChanged
    {
        #region Fields

        private int _shiftTime;
        private int _minAfterSync;

        #endregion

        #region Properties

        /// <summary>
        /// Written as an attribute with no DefaultValue, so a value of 0 still appears.
        /// </summary>
        [XmlAttribute]
        public int MinAfterSync
        {
            get { return _minAfterSync; }
            set
            {
                if (_minAfterSync == value) return;
                _minAfterSync = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Without XmlText this becomes a child element named ShiftTime inside the parent's
        /// ShiftTime element.
        /// </summary>
        public int ShiftTime
        {
            get { return _shiftTime; }
            set
            {
                if (_shiftTime == value) return;
                _shiftTime = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Wraps one string written as a ParentGroup child element; a null value leaves the element
    /// out.
    /// </summary>
    [Serializable]
    public class ParentGroupType : INotifyPropertyChanged
    {
        #region Fields

        private string _parentGroup;

        #endregion

        #region Properties

        public string ParentGroup
        {
            get { return _parentGroup; }
            set
            {
                // Ordinal, null-safe comparison, so changing only the letter case of the group
                // name still counts as a change and raises "ParentGroup".
                if (string.Equals(_parentGroup, value)) return;
                _parentGroup = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
