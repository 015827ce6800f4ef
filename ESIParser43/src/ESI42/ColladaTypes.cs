/*
 * Maps PdoType, PdoTypeEntry, PdoTypeEntryDataType, PdoTypeExclude, PdoTypeIndex, PhysicsTypeClass
 * and Port to XML for XmlSerializer, and lets bound views follow edits through
 * INotifyPropertyChanged. Most setters compare the incoming value with the backing field and
 * return at once when they match; otherwise they store it and raise PropertyChanged with the
 * property's name. PdoType owns collections of PdoTypeEntry and PdoTypeExclude and refers to a
 * PdoTypeIndex, which PdoTypeEntry also uses. Numeric indexes are held as uint and reach the XML
 * through text properties that convert with hex helpers defined elsewhere in the assembly.
 */
namespace ESI42 {
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using PropertyChanged;


    /// <summary>
    /// One PDO: an optional Index, a Name, the Sm attribute, the Fixed and Mandatory flags, and
    /// lists of entries and excludes.
    /// </summary>
    [Serializable()]
    public class PdoType : INotifyPropertyChanged {
    
        private PdoTypeIndex _index;
        
        private string _name;
        
        private bool _fixed;
        
        private bool _mandatory;
        
        /// <summary>
        /// Starts as an empty collection, so a PdoType built in code has an empty list instead of
        /// null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PdoTypeEntry> _entry = new System.Collections.ObjectModel.ObservableCollection<PdoTypeEntry> ();

        private System.Collections.ObjectModel.ObservableCollection<PdoTypeExclude> _exclude = new System.Collections.ObjectModel.ObservableCollection<PdoTypeExclude> ();

        /// <summary>
        /// Starts at -1 and the constructor assigns -1 again. XmlSerializer does not apply
        /// DefaultValueAttribute when reading, so a PDO read without an Sm attribute keeps this -1.
        /// </summary>
        private int _sm = -1;

        public PdoType() {
            this._sm = -1;
        }
        
        /// <summary>
        /// XmlElement on the collection writes each item as its own Entry element directly under
        /// the PDO, with no wrapping element. The setter uses reference equality, so assigning a
        /// different collection with the same contents still raises PropertyChanged. Adding to or
        /// removing from the current collection does not raise it; those changes surface only
        /// through the collection's own CollectionChanged.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<PdoTypeEntry> Entry {
            get {
                return this._entry;
            }
            set {
                if (object.Equals (this._entry, value))
                    return;

                this._entry = value;
                OnNotifyPropertyChanged ("Entry");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<PdoTypeExclude> Exclude {
            get {
                return this._exclude;
            }
            set {
                if (object.Equals (this._exclude, value))
                    return;

                this._exclude = value;
                OnNotifyPropertyChanged ("Exclude");
            }
        }
        
        /// <summary>
        /// With DefaultValueAttribute(-1), XmlSerializer leaves the Sm attribute out when the value
        /// is -1, the same value the constructor gives.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(-1)]
        public int Sm {
            get {
                return this._sm;
            }
            set {
                if ((this._sm == value))
                    return;

                this._sm = value;
                OnNotifyPropertyChanged ("Sm");
            }
        }
        
        /// <summary>
        /// Carries no XML attribute, so it is written as an Index child element whose text comes
        /// from PdoTypeIndex.IndexText. PdoTypeIndex does not override Equals, so the early return
        /// fires only when the same instance is assigned again.
        /// </summary>
        public PdoTypeIndex Index {
            get {
                return this._index;
            }
            set {
                if (object.Equals (this._index, value))
                    return;

                this._index = value;
                OnNotifyPropertyChanged ("Index");
            }
        }
        
        public string Name {
            get {
                return this._name;
            }
            set {
                if (string.Equals (this._name, value, StringComparison.Ordinal))
                    return;

                this._name = value;
                OnNotifyPropertyChanged ("Name");
            }
        }
        
        /// <summary>
        /// Written only when true, since false is the declared default; Mandatory below follows the
        /// same rule.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool Fixed {
            get {
                return this._fixed;
            }
            set {
                if ((this._fixed == value))
                    return;

                this._fixed = value;
                OnNotifyPropertyChanged ("Fixed");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool Mandatory {
            get {
                return this._mandatory;
            }
            set {
                if ((this._mandatory == value))
                    return;

                this._mandatory = value;
                OnNotifyPropertyChanged ("Mandatory");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IndexHex {
            // Yields an empty string when Index is null, otherwise the index text, so the
            // attribute never reads as null.
            get {
                if ((this.Index != null))
                    return this.Index.IndexText;

                return "";
            }
            set {
                if (string.Equals (this.IndexHex, value, StringComparison.Ordinal))
                    return;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each class in this file declares its own copy of this event and helper. Setters pass
        /// their name explicitly, which overrides the CallerMemberName default. Invoke runs only
        /// when at least one handler is attached.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged with shared event arguments (see KSPropertyChangedArgs).
        /// </summary>
        protected void RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs e) {
            // Unlike OnNotifyPropertyChanged this method is not virtual, so a subclass override of
            // that method does not see events raised here.
            this.PropertyChanged?.Invoke(this, e);
        }
    }
    
    /// <summary>
    /// One mapped object inside a PDO: Index and SubIndex, BitLen, Name, DataType and Comment. It
    /// also implements ESIBase43.IPdoEntryInfo, whose Index member is implemented explicitly below.
    /// </summary>
    [Serializable()]
    public class PdoTypeEntry : INotifyPropertyChanged, ESIBase43.IPdoEntryInfo {
    
        private int _bitLen;
        
        private string _comment;
        
        private PdoTypeEntryDataType _dataType;
        
        private PdoTypeIndex _index;
        
        private string _name;
        
        private uint _subIndex;
        
        public int BitLen {
            get {
                return this._bitLen;
            }
            set {
                if ((this._bitLen == value))
                    return;

                this._bitLen = value;
                OnNotifyPropertyChanged ("BitLen");
            }
        }
        
        public string Comment {
            get {
                return this._comment;
            }
            set {
                if (string.Equals (this._comment, value, StringComparison.Ordinal))
                    return;

                this._comment = value;
                OnNotifyPropertyChanged ("Comment");
            }
        }
        
        /// <summary>
        /// The setter uses reference comparison, so assigning a new PdoTypeEntryDataType with the
        /// same text still raises the event.
        /// </summary>
        public PdoTypeEntryDataType DataType {
            get {
                return this._dataType;
            }
            set {
                if (object.Equals (this._dataType, value))
                    return;

                this._dataType = value;
                OnNotifyPropertyChanged ("DataType");
            }
        }
        
        public PdoTypeIndex Index {
            get {
                return this._index;
            }
            set {
                if (object.Equals (this._index, value))
                    return;

                this._index = value;
                OnNotifyPropertyChanged ("Index");
            }
        }
        
        public string Name {
            get {
                return this._name;
            }
            set {
                if (string.Equals (this._name, value, StringComparison.Ordinal))
                    return;

                this._name = value;
                OnNotifyPropertyChanged ("Name");
            }
        }
        
        public uint SubIndex {
            get {
                return this._subIndex;
            }
            set {
                if ((this._subIndex == value))
                    return;

                this._subIndex = value;
                OnNotifyPropertyChanged ("SubIndex");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IndexHex {
            // Same rule as PdoType.IndexHex: an empty string when Index is null.
            get {
                if ((this.Index != null))
                    return this.Index.IndexText;

                return "";
            }
            set {
                if (string.Equals (this.IndexHex, value, StringComparison.Ordinal))
                    return;
            }
        }
        
        /// <summary>
        /// Implemented explicitly because the public Index property already uses this name with
        /// type PdoTypeIndex. Through the interface, callers get the plain uint instead. It
        /// dereferences Index without a null check, so Index must be set before this is read;
        /// otherwise a NullReferenceException is thrown.
        /// </summary>
        uint ESIBase43.IPdoEntryInfo.Index {
            get {
                return this.Index.Index;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// The data type name is the element's text, and DScale and SwapData are optional attributes on
    /// the same element.
    /// </summary>
    [Serializable()]
    public class PdoTypeEntryDataType : INotifyPropertyChanged {
        
        private string _dScale;

        private string _swapData;

        private string _dataType;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DScale {
            get {
                return this._dScale;
            }
            set {
                if (string.Equals(this._dScale, value, StringComparison.Ordinal))
                    return;

                this._dScale = value;
                OnNotifyPropertyChanged ("DScale");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SwapData {
            get {
                return this._swapData;
            }
            set {
                if (string.Equals(this._swapData, value, StringComparison.Ordinal))
                    return;

                this._swapData = value;
                OnNotifyPropertyChanged ("SwapData");
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string DataType {
            get {
                return this._dataType;
            }
            set {
                if (string.Equals (this._dataType, value, StringComparison.Ordinal))
                    return;

                this._dataType = value;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// One excluded PDO reference. The number is held in Exclude and written as the text of an
    /// Exclude element through ExcludeText. The two DependOn flags become attributes, written only
    /// when true.
    /// </summary>
    [Serializable]
    public class PdoTypeExclude : INotifyPropertyChanged {

        private uint _exclude;

        private bool _dependOnSlot;

        private bool _dependOnSlotGroup;

        [XmlAttribute]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DependOnSlot {
            get {
                return this._dependOnSlot;
            }
            set {
                if (_dependOnSlot == value)
                    return;

                this._dependOnSlot = value;
                OnNotifyPropertyChanged ("DependOnSlot");
            }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool DependOnSlotGroup {
            get {
                return this._dependOnSlotGroup;
            }
            set {
                if (_dependOnSlotGroup == value)
                    return;

                this._dependOnSlotGroup = value;
                OnNotifyPropertyChanged ("DependOnSlotGroup");
            }
        }

        /// <summary>
        /// XmlIgnore keeps the uint itself out of the XML. ExcludeText carries it instead, so both
        /// properties share one stored value.
        /// </summary>
        [XmlIgnore]
        public uint Exclude {
            get {
                return this._exclude;
            }
            set {
                if (_exclude == value)
                    return;

                this._exclude = value;
                OnNotifyPropertyChanged ("Exclude");
            }
        }

        /// <summary>
        /// Reading converts the stored uint with ToESIHexText, and writing parses with
        /// FromESIHexText; both are defined elsewhere. The setter first compares against the
        /// current text, so writing back the text just read skips parsing. Any other text is parsed
        /// and passed to Exclude. That raises PropertyChanged for "Exclude", never for
        /// "ExcludeText", and only if the parsed number differs.
        /// </summary>
        [XmlElement("Exclude")]
        public string ExcludeText {
            get {
                return this.Exclude.ToESIHexText();
            }
            set {
                if (string.Equals(this.ExcludeText, value, StringComparison.Ordinal))
                    return;
                this.Exclude = value.FromESIHexText();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// Holds an object index as a uint and writes it as the text of the element that contains it.
    /// DependOnSlot and DependOnSlotGroup become attributes, written only when true. PdoType and
    /// PdoTypeEntry both refer to this class.
    /// </summary>
    [Serializable]
    public class PdoTypeIndex : INotifyPropertyChanged {

        private uint _index;

        private bool _dependOnSlot;

        private bool _dependOnSlotGroup;

        [XmlAttribute]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DependOnSlot
        {
            get {
                return this._dependOnSlot;
            }
            set {
                if (_dependOnSlot == value)
                    return;

                this._dependOnSlot = value;
                OnNotifyPropertyChanged("DependOnSlot");
            }
        }
        
        [XmlAttribute]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DependOnSlotGroup {
            get {
                return this._dependOnSlotGroup;
            }
            set {
                if (_dependOnSlotGroup == value)
                    return;

                this._dependOnSlotGroup = value;
                OnNotifyPropertyChanged("DependOnSlotGroup");
            }
        }
        
        [XmlIgnore]
        public uint Index {
            get {
                return this._index;
            }
            set {
                if (_index == value)
                    return;

                this._index = value;
                OnNotifyPropertyChanged("Index");
            }
        }
        
        /// <summary>
        /// XmlText makes this the inner text of whichever element holds the PdoTypeIndex, such as
        /// the Index child of a PDO. It converts with ToHexText and FromHexText rather than the ESI
        /// helpers PdoTypeExclude uses. Identical text returns early. Different text that parses to
        /// the current number reaches the Index setter, which then returns without notifying.
        /// </summary>
        [XmlText]
        public string IndexText {
            get {
                return this.Index.ToHexText();
            }
            set {
                if (string.Equals(this.IndexText, value, StringComparison.Ordinal))
                    return;
                this.Index = value.FromHexText();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Wraps one string written as the Physics attribute. The ordinal comparison treats null and an
    /// empty string as different, so switching between them raises the event.
    /// </summary>
    [Serializable]
    public class PhysicsTypeClass : INotifyPropertyChanged {

        private string _physics;

        [XmlAttribute]
        public string Physics {
            get {
                return this._physics;
            }
            set {
                if (string.Equals(this._physics, value, StringComparison.Ordinal))
                    return;

                this._physics = value;
                OnNotifyPropertyChanged("Physics");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// None of the properties carry XML attributes, so XmlSerializer writes Connector, Label,
    /// PhysicalPhyAddr, RxDelay, TxDelay and Type as child elements named after the properties. The
    /// int values are written even when they are 0.
    /// </summary>
    [Serializable]
    public class Port : INotifyPropertyChanged {
        
        private string _connector;

        private string _label;

        private int _physicalPhyAddr;

        private int _rxDelay;

        private int _txDelay;

        private string _type;

        public string Connector {
            get {
                return this._connector;
            }
            set {
                if (string.Equals(this._connector, value, StringComparison.Ordinal))
                    return;

                this._connector = value;
                OnNotifyPropertyChanged("Connector");
            }
        }

        public string Label {
            get {
                return this._label;
            }
            set {
                if (string.Equals (this._label, value, StringComparison.Ordinal))
                    return;

                this._label = value;
                OnNotifyPropertyChanged ("Label");
            }
        }

        public int PhysicalPhyAddr {
            get {
                return this._physicalPhyAddr;
            }
            set {
                if (this._physicalPhyAddr == value)
                    return;

                this._physicalPhyAddr = value;
                OnNotifyPropertyChanged("PhysicalPhyAddr");
            }
        }

        public int RxDelay {
            get {
                return this._rxDelay;
            }
            set {
                if (this._rxDelay == value)
                    return;

                this._rxDelay = value;
                OnNotifyPropertyChanged("RxDelay");
            }
        }

        public int TxDelay {
            get {
                return this._txDelay;
            }
            set {
                if (this._txDelay == value)
                    return;

                this._txDelay = value;
                OnNotifyPropertyChanged("TxDelay");
            }
        }

        public string Type {
            get {
                return this._type;
            }
            set {
                if (string.Equals(this._type, value, StringComparison.Ordinal))
                    return;

                this._type = value;
                OnNotifyPropertyChanged("Type");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
