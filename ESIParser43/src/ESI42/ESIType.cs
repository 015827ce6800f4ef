/*
 * Data classes that XmlSerializer maps to and from XML elements, each reporting edits through
 * INotifyPropertyChanged so bound views can refresh. Every setter follows one pattern: it returns
 * early when the new value equals the stored one, otherwise it stores it and raises
 * PropertyChanged with the property name filled in by CallerMemberName. Byte payloads are kept
 * twice over: an XmlIgnore'd ObservableCollection<byte> holds the bytes, while a paired string
 * property carries them in XML under the element name, converting through
 * XmlExtensions.WriteHexBinary and ReadHexBinary. Instances share no state; nesting is purely by
 * reference, for example DictionaryType holding three wrapper objects that each hold one
 * collection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace ESI42
{
    /// <summary>
    /// Groups one DiagMessage with three lists of EnumInfoType entries; replacing a list raises a
    /// change, but adding or removing items inside a list raises nothing from this class, only the
    /// collection's own CollectionChanged.
    /// </summary>
    [Serializable]
    public class DiagnosticsType : INotifyPropertyChanged
    {
        private DiagMessage _diagMessage;

        private System.Collections.ObjectModel.ObservableCollection<EnumInfoType> _diagReaction;

        private System.Collections.ObjectModel.ObservableCollection<EnumInfoType> _diagReset;

        private System.Collections.ObjectModel.ObservableCollection<EnumInfoType> _diagType;

        public DiagMessage DiagMessage
        {
            get
            {
                return _diagMessage;
            }

            set
            {
                // object.Equals returns true when both are null, so assigning null to an unset
                // property fires no event; for the ObservableCollection properties below, which do
                // not override Equals, the comparison is by reference, so a new collection with
                // identical items still counts as a change.
                if (object.Equals(_diagMessage, value))
                {
                    return;
                }

                _diagMessage = value;
                // With no argument, CallerMemberName passes "DiagMessage", the name of the
                // property whose setter is running.
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// With XmlElement on a collection, each item is written as a repeated DiagReaction sibling
        /// element with no wrapping element, and IsNullable lets a null item be written as an
        /// element marked xsi:nil instead of being dropped.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<EnumInfoType> DiagReaction
        {
            get
            {
                return this._diagReaction;
            }

            set
            {
                if (object.Equals(_diagReaction, value))
                {
                    return;
                }

                _diagReaction = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<EnumInfoType> DiagReset
        {
            get
            {
                return this._diagReset;
            }

            set
            {
                if (object.Equals(_diagReset, value))
                {
                    return;
                }

                _diagReset = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<EnumInfoType> DiagType
        {
            get
            {
                return this._diagType;
            }

            set
            {
                if (object.Equals(_diagType, value))
                {
                    return;
                }

                _diagType = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Raised once per effective assignment; handlers receive this instance as sender and the
        /// property name in the event args.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so a derived class can intercept or add notifications; callers outside a
        /// property setter must pass the name explicitly.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The null-conditional call reads the delegate once, so with no subscribers nothing
            // happens and no NullReferenceException is thrown.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Root of the dictionary part: three child objects, each wrapping one list, which gives the
    /// XML a two-level shape such as a DataTypes element containing repeated DataType elements.
    /// </summary>
    [Serializable]
    public class DictionaryType : INotifyPropertyChanged
    {
        private DictionaryTypeDataTypes _dataTypes;

        private DictionaryTypeObjects _objects;

        private DictionaryTypeUnitTypes _unitTypes;

        /// <summary>
        /// Has no XML attribute, so the serializer writes it as a DataTypes element whose children
        /// come from DictionaryTypeDataTypes; a null value is simply omitted.
        /// </summary>
        public DictionaryTypeDataTypes DataTypes
        {
            get
            {
                return this._dataTypes;
            }

            set
            {
                if (object.Equals(_dataTypes, value))
                {
                    return;
                }

                _dataTypes = value;
                OnNotifyPropertyChanged();
            }
        }

        public DictionaryTypeObjects Objects
        {
            get
            {
                return this._objects;
            }

            set
            {
                if (object.Equals(_objects, value))
                {
                    return;
                }

                _objects = value;
                OnNotifyPropertyChanged();
            }
        }

        public DictionaryTypeUnitTypes UnitTypes
        {
            get
            {
                return this._unitTypes;
            }

            set
            {
                if (object.Equals(_unitTypes, value))
                {
                    return;
                }

                _unitTypes = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// Wrapper whose only job is to supply the DataTypes container element around the repeated
    /// DataType items.
    /// </summary>
    [Serializable]
    public class DictionaryTypeDataTypes : INotifyPropertyChanged
    {
        private System.Collections.ObjectModel.ObservableCollection<DataTypeType> _dataType;

        /// <summary>
        /// Items appear directly inside the DataTypes element as repeated DataType elements; an
        /// empty collection produces an empty container.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<DataTypeType> DataType
        {
            get
            {
                return this._dataType;
            }

            set
            {
                if (object.Equals(_dataType, value))
                {
                    return;
                }

                _dataType = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// Wrapper for the Objects container element around repeated Object items.
    /// </summary>
    [Serializable]
    public class DictionaryTypeObjects : INotifyPropertyChanged
    {
        private System.Collections.ObjectModel.ObservableCollection<ObjectType> _object;

        /// <summary>
        /// The property is named Object, but the setter's object.Equals uses the C# keyword, so it
        /// still calls System.Object.Equals rather than touching this property.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<ObjectType> Object
        {
            get
            {
                return this._object;
            }

            set
            {
                if (object.Equals(_object, value))
                {
                    return;
                }

                _object = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Wrapper for the UnitTypes container element around repeated UnitType items.
    /// </summary>
    [Serializable]
    public class DictionaryTypeUnitTypes : INotifyPropertyChanged
    {
        private System.Collections.ObjectModel.ObservableCollection<UnitTypeType> _unitType;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<UnitTypeType> UnitType
        {
            get
            {
                return this._unitType;
            }

            set
            {
                if (object.Equals(_unitType, value))
                {
                    return;
                }

                _unitType = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// Holds the raw byte blocks plus size, categories and vendor data of one EEPROM description;
    /// each byte block has a hex text twin used only for XML.
    /// </summary>
    [Serializable]
    public class EepromType : INotifyPropertyChanged
    {
        private System.Collections.ObjectModel.ObservableCollection<byte> _bootStrap;

        private int _byteSize;

        private System.Collections.ObjectModel.ObservableCollection<EepromTypeCategory> _category;

        private System.Collections.ObjectModel.ObservableCollection<byte> _configData;

        private System.Collections.ObjectModel.ObservableCollection<byte> _data;

        private VendorSpecificType _vendorSpecific;

        /// <summary>
        /// XmlIgnore keeps the serializer away from the byte collection; BootStrapText below is
        /// what actually reads and writes the BootStrap element.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.ObjectModel.ObservableCollection<byte> BootStrap
        {
            get
            {
                return this._bootStrap;
            }

            set
            {
                if (object.Equals(_bootStrap, value))
                {
                    return;
                }

                _bootStrap = value;
                // The text twin is derived from these bytes, so its listeners are told first, then
                // CallerMemberName raises BootStrap itself.
                OnNotifyPropertyChanged(nameof(BootStrapText));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Takes over the element name BootStrap, so the XML shows a single hex string while code
        /// works with bytes.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BootStrap")]
        public string BootStrapText
        {
            get
            {
                // Nothing is cached: each read converts the current collection again, so the
                // result always matches whatever BootStrap holds at that moment.
                return XmlExtensions.WriteHexBinary(this.BootStrap);
            }

            set
            {
                // Compares against freshly computed text; if the incoming string equals the hex
                // form of the current bytes, the bytes are left untouched and no event fires.
                if (object.Equals(BootStrapText, value))
                {
                    return;
                }

                // Goes through the BootStrap setter, which raises BootStrapText and BootStrap; the
                // next line raises BootStrapText again, so listeners see three notifications for
                // one text change.
                BootStrap = XmlExtensions.ReadHexBinary(value);
                OnNotifyPropertyChanged();
            }
        }

        public int ByteSize
        {
            get
            {
                return this._byteSize;
            }

            set
            {
                // Value comparison on an int; a new instance starts at 0, so setting ByteSize to 0
                // before anything else raises no event.
                if (this._byteSize == value)
                {
                    return;
                }

                _byteSize = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Repeated Category elements directly under the EEPROM element, each mapped to an
        /// EepromTypeCategory.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<EepromTypeCategory> Category
        {
            get
            {
                return this._category;
            }

            set
            {
                if (object.Equals(_category, value))
                {
                    return;
                }

                _category = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same byte-and-text pairing as BootStrap; ConfigDataText carries the ConfigData element
        /// in XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.ObjectModel.ObservableCollection<byte> ConfigData
        {
            get
            {
                return this._configData;
            }

            set
            {
                if (object.Equals(_configData, value))
                {
                    return;
                }

                _configData = value;
                // Dependent text notification first, then ConfigData via CallerMemberName.
                OnNotifyPropertyChanged(nameof(ConfigDataText));
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ConfigData")]
        public string ConfigDataText
        {
            get
            {
                return XmlExtensions.WriteHexBinary(this.ConfigData);
            }

            set
            {
                // A string matching the current bytes' hex form leaves ConfigData unchanged.
                if (object.Equals(ConfigDataText, value))
                {
                    return;
                }

                // Parses the text into a new collection and assigns it through the ConfigData
                // setter, which raises both names.
                ConfigData = XmlExtensions.ReadHexBinary(value);
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same pairing again; DataText carries the Data element.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.ObjectModel.ObservableCollection<byte> Data
        {
            get
            {
                return this._data;
            }

            set
            {
                if (object.Equals(_data, value))
                {
                    return;
                }

                _data = value;
                // DataText is derived from these bytes, so its listeners are notified alongside
                // Data.
                OnNotifyPropertyChanged(nameof(DataText));
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Data")]
        public string DataText
        {
            get
            {
                return XmlExtensions.WriteHexBinary(this.Data);
            }

            set
            {
                if (object.Equals(DataText, value))
                {
                    return;
                }

                // Replacing the text replaces the whole collection object, so anyone holding the
                // old collection keeps the old bytes.
                Data = XmlExtensions.ReadHexBinary(value);
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Compared with object.Equals, so whatever equality VendorSpecificType defines decides
        /// whether assigning an equivalent object raises the event.
        /// </summary>
        public VendorSpecificType VendorSpecific
        {
            get
            {
                return this._vendorSpecific;
            }

            set
            {
                if (object.Equals(_vendorSpecific, value))
                {
                    return;
                }

                _vendorSpecific = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One numbered category of EEPROM content; its payload may be given as bytes, a string or two
    /// integer fields, all stored independently.
    /// </summary>
    [Serializable]
    public class EepromTypeCategory : INotifyPropertyChanged
    {
        private int _catNo;

        private System.Collections.ObjectModel.ObservableCollection<byte> _data;

        private string _dataString;

        private int _dataUDINT;

        private int _dataUINT;

        /// <summary>
        /// Plain int, defaulting to 0 when the XML has no CatNo element.
        /// </summary>
        public int CatNo
        {
            get
            {
                return this._catNo;
            }

            set
            {
                if (this._catNo == value)
                {
                    return;
                }

                _catNo = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Serialized through DataText under the element name Data; this collection itself is
        /// ignored by XmlSerializer.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.ObjectModel.ObservableCollection<byte> Data
        {
            get
            {
                return this._data;
            }

            set
            {
                if (object.Equals(_data, value))
                {
                    return;
                }

                _data = value;
                OnNotifyPropertyChanged(nameof(DataText));
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Data")]
        public string DataText
        {
            get
            {
                return XmlExtensions.WriteHexBinary(this.Data);
            }

            set
            {
                // No change and no event when the incoming hex string matches the current bytes'
                // text form.
                if (object.Equals(DataText, value))
                {
                    return;
                }

                // Delegates to the Data setter, which raises DataText and Data; the following line
                // raises DataText once more.
                Data = XmlExtensions.ReadHexBinary(value);
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Strings compare by value, so assigning a different string instance with the same
        /// characters raises nothing.
        /// </summary>
        public string DataString
        {
            get
            {
                return this._dataString;
            }

            set
            {
                if (object.Equals(_dataString, value))
                {
                    return;
                }

                _dataString = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Stored separately from Data: setting Data never updates DataUDINT or DataUINT, and
        /// setting these never changes the bytes.
        /// </summary>
        public int DataUDINT
        {
            get
            {
                return this._dataUDINT;
            }

            set
            {
                if (this._dataUDINT == value)
                {
                    return;
                }

                _dataUDINT = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same int change check as DataUDINT; 0 is both the default and an unchanged value on a
        /// new instance.
        /// </summary>
        public int DataUINT
        {
            get
            {
                return this._dataUINT;
            }

            set
            {
                if (this._dataUINT == value)
                {
                    return;
                }

                _dataUINT = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Holds a single electrical figure, EBusCurrent, as a plain int with change notification.
    /// </summary>
    [Serializable]
    public class Electrical : INotifyPropertyChanged
    {
        private int _eBusCurrent;

        public int EBusCurrent
        {
            get
            {
                return this._eBusCurrent;
            }

            set
            {
                // An assignment equal to the stored current, including 0 on a fresh object, is
                // ignored.
                if (this._eBusCurrent == value)
                {
                    return;
                }

                _eBusCurrent = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// One enumeration entry pairing an integer code with display text and an optional comment;
    /// DiagnosticsType keeps lists of these.
    /// </summary>
    [Serializable]
    public class EnumInfoType : INotifyPropertyChanged
    {
        private string _comment;

        private int _enum;

        private string _text;

        public string Comment
        {
            get
            {
                return this._comment;
            }

            set
            {
                if (object.Equals(_comment, value))
                {
                    return;
                }

                _comment = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Because int defaults to 0, an entry whose XML omits Enum cannot be told apart from one
        /// that states 0.
        /// </summary>
        public int Enum
        {
            get
            {
                return this._enum;
            }

            set
            {
                if (this._enum == value)
                {
                    return;
                }

                _enum = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Text
        {
            get
            {
                return this._text;
            }

            set
            {
                if (object.Equals(_text, value))
                {
                    return;
                }

                _text = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Settings for one EoE block: two flags written as XML attributes, a list of init commands and
    /// a TimeStamp flag written as an element.
    /// </summary>
    [Serializable]
    public class EoE : INotifyPropertyChanged
    {
        private bool _iP;

        private bool _mAC;

        private System.Collections.ObjectModel.ObservableCollection<EoEInitCmd> _initCmd;

        private bool _timeStamp;

        /// <summary>
        /// XmlAttribute makes this an attribute of the EoE element, written by XmlSerializer as
        /// true or false, rather than a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IP
        {
            get
            {
                return this._iP;
            }

            set
            {
                if (this._iP == value)
                {
                    return;
                }

                _iP = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool MAC
        {
            get
            {
                return this._mAC;
            }

            set
            {
                if (this._mAC == value)
                {
                    return;
                }

                _mAC = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Repeated InitCmd elements inside EoE; each is an EoEInitCmd with its own byte payload.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<EoEInitCmd> InitCmd
        {
            get
            {
                return this._initCmd;
            }

            set
            {
                if (object.Equals(_initCmd, value))
                {
                    return;
                }

                _initCmd = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Lacks XmlAttribute, so unlike IP and MAC it is read and written as a child TimeStamp
        /// element.
        /// </summary>
        public bool TimeStamp
        {
            get
            {
                return this._timeStamp;
            }

            set
            {
                if (this._timeStamp == value)
                {
                    return;
                }

                _timeStamp = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One init command: a comment, a byte payload with hex text twin, a transition string and an
    /// integer type.
    /// </summary>
    [Serializable]
    public class EoEInitCmd : INotifyPropertyChanged
    {
        private string _comment;

        private System.Collections.ObjectModel.ObservableCollection<byte> _data;

        private string _transition;

        private int _type;

        public string Comment
        {
            get
            {
                return this._comment;
            }

            set
            {
                if (object.Equals(_comment, value))
                {
                    return;
                }

                _comment = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.ObjectModel.ObservableCollection<byte> Data
        {
            get
            {
                return this._data;
            }

            set
            {
                if (object.Equals(_data, value))
                {
                    return;
                }

                _data = value;
                // Raises the derived DataText first, then Data, so listeners bound to either form
                // refresh.
                OnNotifyPropertyChanged(nameof(DataText));
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Data")]
        public string DataText
        {
            get
            {
                return XmlExtensions.WriteHexBinary(this.Data);
            }

            set
            {
                // Reads DataText, which recomputes the hex from the current bytes, and returns
                // early if nothing would change.
                if (object.Equals(DataText, value))
                {
                    return;
                }

                // Assigns a newly parsed collection through the Data setter; the old collection
                // object is discarded, not edited.
                Data = XmlExtensions.ReadHexBinary(value);
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Free-form string compared by value; null and an unset field are equal, so assigning null
        /// initially raises nothing.
        /// </summary>
        public string Transition
        {
            get
            {
                return this._transition;
            }

            set
            {
                if (object.Equals(_transition, value))
                {
                    return;
                }

                _transition = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Integer command type stored as given; the setter does no range checking.
        /// </summary>
        public int Type
        {
            get
            {
                return this._type;
            }

            set
            {
                if (this._type == value)
                {
                    return;
                }

                _type = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same notification helper as the other classes; each class keeps its own event and helper
        /// because they share no base type.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
