/*
 * Describes a PDO and its parts as observable, XML-serialisable classes. PdoType holds a list of
 * PdoTypeEntry items, a list of PdoTypeExclude items, a PdoTypeIndex, a name, three flags, and the
 * integers Sm and ExcludedSm. Numeric indices are held as uint and exposed to XML as text through
 * ToESIHexText and FromESIHexText, so XmlSerializer round-trips each number through a string
 * property while code works with the integer. A numeric setter keeps its derived text property in
 * step by raising notifications for both names. Most setters raise PropertyChanged twice per
 * change, once with cached args and once through OnNotifyPropertyChanged; a few raise it only
 * once.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ESIBase43;

namespace ESIParser43
{
    /// <summary>
    /// PDO object (within RxPdo or TxPdo sections).
    /// </summary>
    [Serializable]
    [Order(1011)]
    public class PdoType : INotifyPropertyChanged
    {
        /// <summary>
        /// Static args shared across instances, including one for IndexHex, which has no field of
        /// its own and is announced whenever Index is replaced.
        /// </summary>
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsEntry = new PropertyChangedEventArgs("Entry");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsExclude = new PropertyChangedEventArgs("Exclude");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsSm = new PropertyChangedEventArgs("Sm");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsIndexHex = new PropertyChangedEventArgs("IndexHex");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsIndex = new PropertyChangedEventArgs("Index");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsName = new PropertyChangedEventArgs("Name");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsFixed = new PropertyChangedEventArgs("Fixed");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsMandatory = new PropertyChangedEventArgs("Mandatory");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsExcludedSm = new PropertyChangedEventArgs("ExcludedSm");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsVirtual = new PropertyChangedEventArgs("Virtual");

        private PdoTypeIndex _index;

        private string _name;

        private bool _fixed;

        private bool _mandatory;

        private bool _virtual;

        /// <summary>
        /// Both collections start empty, so readers and writers can add items without a null check
        /// until a setter replaces the list. Item additions and removals are reported by
        /// ObservableCollection's own CollectionChanged event, not by this class's PropertyChanged.
        /// </summary>
        private ObservableCollection<PdoTypeEntry> _entry = new ObservableCollection<PdoTypeEntry>();

        private ObservableCollection<PdoTypeExclude> _exclude = new ObservableCollection<PdoTypeExclude>();

        /// <summary>
        /// -1 is the value Sm and ExcludedSm hold until set; for Sm it matches DefaultValue(-1), so
        /// an unset Sm produces no attribute on output.
        /// </summary>
        private int _sm = -1;

        private int _excludedSm = -1;

        /// <summary>
        /// Sets _sm to the same -1 its field initialiser gives it, so a new instance starts with Sm
        /// equal to its DefaultValue.
        /// </summary>
        public PdoType()
        {
            this._sm = -1;
        }

        /// <summary>
        /// XmlElement without a name on a collection writes each PdoTypeEntry as a repeated Entry
        /// element directly under the PDO element, with no wrapping list element.
        /// </summary>
        [ESIBase43.Order(1033)]
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public ObservableCollection<PdoTypeEntry> Entry
        {
            get
            {
                return this._entry;
            }
            set
            {
                // The check is reference equality for the list, so assigning a new collection
                // holding the same items still raises both events.
                if (System.Object.Equals(this._entry, value))
                {
                    return;
                }
                this._entry = value;
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsEntry);
                this.OnNotifyPropertyChanged(); //^= "Entry"
            }
        }

        /// <summary>
        /// Serialised the same way as Entry: one Exclude element per item, directly under the PDO
        /// element.
        /// </summary>
        [ESIBase43.Order(1052)]
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public ObservableCollection<PdoTypeExclude> Exclude
        {
            get
            {
                return this._exclude;
            }
            set
            {
                if (System.Object.Equals(this._exclude, value))
                {
                    return;
                }
                this._exclude = value;
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsExclude);
                this.OnNotifyPropertyChanged(); //^= "Exclude"
            }
        }

        /// <summary>
        /// XmlSerializer omits the Sm attribute while Sm is -1, and a missing attribute on input
        /// leaves the -1 set at construction.
        /// </summary>
        [ESIBase43.Order(1072)]
        [XmlAttribute]
        [DefaultValue(-1)]
        public int Sm
        {
            get
            {
                return this._sm;
            }
            set
            {
                if (this._sm == value)
                {
                    return;
                }
                this._sm = value;
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsSm);
                this.OnNotifyPropertyChanged(); //^= "Sm"
            }
        }

        /// <summary>
        /// Has no XML marker, so it is written as an Index child element whose text comes from
        /// PdoTypeIndex.IndexText and whose flags become that element's attributes.
        /// </summary>
        [ESIBase43.Order(1090)]
        public PdoTypeIndex Index
        {
            get
            {
                return this._index;
            }
            set
            {
                if (System.Object.Equals(this._index, value))
                {
                    return;
                }
                this._index = value;
                // IndexHex is read from Index, so it is announced first and Index after it. An
                // edit made inside the same PdoTypeIndex instance raises events only on that
                // instance, not IndexHex here, because this class does not subscribe to it.
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsIndexHex);
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsIndex);
                this.OnNotifyPropertyChanged(); //^= "Index"
            }
        }

        [ESIBase43.Order(1104)]
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                // Ordinal comparison treats strings that differ only in case as different values,
                // and it treats null and "" as different too.
                if (System.String.Equals(this._name, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._name = value;
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsName);
                this.OnNotifyPropertyChanged(); //^= "Name"
            }
        }

        /// <summary>
        /// Fixed, Mandatory and Virtual are attributes omitted from the output while false.
        /// </summary>
        [ESIBase43.Order(1115)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Fixed
        {
            get
            {
                return this._fixed;
            }
            set
            {
                if (this._fixed == value)
                {
                    return;
                }
                this._fixed = value;
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsFixed);
                this.OnNotifyPropertyChanged(); //^= "Fixed"
            }
        }

        [ESIBase43.Order(1127)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Mandatory
        {
            get
            {
                return this._mandatory;
            }
            set
            {
                if (this._mandatory == value)
                {
                    return;
                }
                this._mandatory = value;
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsMandatory);
                this.OnNotifyPropertyChanged(); //^= "Mandatory"
            }
        }

        /// <summary>
        /// With no XmlAttribute or DefaultValue, ExcludedSm is written as a child element on every
        /// serialisation, its initial -1 included.
        /// </summary>
        [ESIBase43.Order(1139)]
        public int ExcludedSm
        {
            get
            {
                return this._excludedSm;
            }
            set
            {
                if (this._excludedSm == value)
                {
                    return;
                }
                this._excludedSm = value;
                // Only the cached notification is raised here; OnNotifyPropertyChanged is not
                // called, so overrides of that method do not see ExcludedSm changes.
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsExcludedSm);
            }
        }

        [DatIgnore]
        [XmlAttribute]
        public string IndexHex
        {
            get
            {
                // With no Index object the attribute text is an empty string rather than null;
                // otherwise it is whatever PdoTypeIndex.IndexText renders for the current number.
                return this.Index != null ? this.Index.IndexText : "";
            }
            set
            {
                if (System.String.Equals(IndexHex, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsIndexHex);
            }
        }

        [ESIBase43.Order(1153)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Virtual
        {
            get
            {
                return this._virtual;
            }
            set
            {
                if (this._virtual == value)
                {
                    return;
                }
                this._virtual = value;
                // As with ExcludedSm, a change raises a single notification and skips
                // OnNotifyPropertyChanged.
                this.NotifyPropertyChanged(PdoType.PropertyChangedEventArgsVirtual);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        /// <summary>
        /// Joins IndexHex and Name with one space. With Index null and Name "Outputs" the result is
        /// " Outputs"; a null Name gives IndexHex followed by a trailing space, because
        /// string.Format renders null as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", IndexHex, Name);
        }

        /// <summary>
        /// Shared by every setter; derived classes cannot override it, unlike
        /// OnNotifyPropertyChanged.
        /// </summary>
        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }

    /// <summary>
    /// Entry within a PDO.
    /// </summary>
    [Serializable]
    public class PdoTypeEntry : INotifyPropertyChanged, IPdoEntryInfo
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsBitLen = new PropertyChangedEventArgs("BitLen");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsComment = new PropertyChangedEventArgs("Comment");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsDataType = new PropertyChangedEventArgs("DataType");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsIndexHex = new PropertyChangedEventArgs("IndexHex");

        /// <summary>
        /// Named after the explicit interface member, so a listener watching IPdoEntryInfo.Index
        /// can be told when the underlying index object changes.
        /// </summary>
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsPdoEntryInfoIndex = new PropertyChangedEventArgs("ESIBase43.IPdoEntryInfo.Index");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsIndex = new PropertyChangedEventArgs("Index");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsName = new PropertyChangedEventArgs("Name");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsSubIndex = new PropertyChangedEventArgs("SubIndex");

        private int _bitLen;

        private string _comment;

        private PdoTypeEntryDataType _dataType;

        private PdoTypeIndex _index;

        private string _name;

        private uint _subIndex;

        /// <summary>
        /// Apart from IndexHex, none of the entry's properties carry XML markers, so BitLen,
        /// Comment, DataType, Index, Name and SubIndex are written as child elements of the Entry
        /// element.
        /// </summary>
        public int BitLen
        {
            get
            {
                return this._bitLen;
            }
            set
            {
                if (this._bitLen == value)
                {
                    return;
                }
                this._bitLen = value;
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsBitLen);
                this.OnNotifyPropertyChanged(); //^= "BitLen"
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
                // Ordinal comparison, so a null Comment and an empty one count as different and
                // switching between them raises events.
                if (System.String.Equals(this._comment, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._comment = value;
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsComment);
                this.OnNotifyPropertyChanged(); //^= "Comment"
            }
        }

        public PdoTypeEntryDataType DataType
        {
            get
            {
                return this._dataType;
            }
            set
            {
                // Reference comparison: a new PdoTypeEntryDataType with the same texts still
                // replaces the stored one and notifies.
                if (Object.Equals(this._dataType, value))
                {
                    return;
                }
                this._dataType = value;
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsDataType);
                this.OnNotifyPropertyChanged(); //^= "DataType"
            }
        }

        public PdoTypeIndex Index
        {
            get
            {
                return this._index;
            }
            set
            {
                if (Object.Equals(this._index, value))
                {
                    return;
                }
                this._index = value;
                // A change to Index fans out to three names: the derived IndexHex text, the
                // interface member that reads Index.Index, and Index itself. The CallerMemberName
                // call that follows announces Index a second time.
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsIndexHex);
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsPdoEntryInfoIndex);
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsIndex);
                this.OnNotifyPropertyChanged(); //^= "Index"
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
                if (System.String.Equals(this._name, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._name = value;
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsName);
                this.OnNotifyPropertyChanged(); //^= "Name"
            }
        }

        /// <summary>
        /// Stored unsigned, so a subindex below zero cannot be held.
        /// </summary>
        public uint SubIndex
        {
            get
            {
                return this._subIndex;
            }
            set
            {
                if (this._subIndex == value)
                {
                    return;
                }
                this._subIndex = value;
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsSubIndex);
                this.OnNotifyPropertyChanged(); //^= "SubIndex"
            }
        }

        [DatIgnore]
        [XmlAttribute]
        public string IndexHex
        {
            get
            {
                // Returns "" when no index object is set, otherwise the text of the current Index.
                return this.Index != null ? this.Index.IndexText : "";
            }
            set
            {
                if (System.String.Equals(IndexHex, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.NotifyPropertyChanged(PdoTypeEntry.PropertyChangedEventArgsIndexHex);
            }
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IPdoEntryInfo reference. It
        /// dereferences Index without a check, so Index must be set before this is read, or a
        /// NullReferenceException results.
        /// </summary>
        uint ESIBase43.IPdoEntryInfo.Index
        {
            get
            {
                return this.Index.Index;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Builds a fresh args object named by CallerMemberName each time, so this path
            // allocates on every change, unlike the cached path.
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }

    [Serializable]
    public class PdoTypeEntryDataType : INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsDScale = new PropertyChangedEventArgs("DScale");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsSwapData = new PropertyChangedEventArgs("SwapData");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsDataType = new PropertyChangedEventArgs("DataType");

        private string _dScale;

        private string _swapData;

        private string _dataType;

        /// <summary>
        /// DScale and SwapData are attributes of the DataType element and the DataType string is
        /// its text, so one XML element yields all three values.
        /// </summary>
        [XmlAttribute]
        public string DScale
        {
            get
            {
                return this._dScale;
            }
            set
            {
                if (System.String.Equals(this._dScale, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._dScale = value;
                this.NotifyPropertyChanged(PdoTypeEntryDataType.PropertyChangedEventArgsDScale);
                this.OnNotifyPropertyChanged(); //^= "DScale"
            }
        }

        [XmlAttribute]
        public string SwapData
        {
            get
            {
                return this._swapData;
            }
            set
            {
                if (System.String.Equals(this._swapData, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._swapData = value;
                this.NotifyPropertyChanged(PdoTypeEntryDataType.PropertyChangedEventArgsSwapData);
                this.OnNotifyPropertyChanged(); //^= "SwapData"
            }
        }

        [XmlText]
        public string DataType
        {
            get
            {
                return this._dataType;
            }
            set
            {
                if (System.String.Equals(this._dataType, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._dataType = value;
                // Raises only the cached DataType notification, unlike DScale and SwapData, which
                // also go through OnNotifyPropertyChanged.
                this.NotifyPropertyChanged(PdoTypeEntryDataType.PropertyChangedEventArgsDataType);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }

    [Serializable]
    public class PdoTypeExclude : INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsDependOnSlot = new PropertyChangedEventArgs("DependOnSlot");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsDependOnSlotGroup = new PropertyChangedEventArgs("DependOnSlotGroup");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsExcludeText = new PropertyChangedEventArgs("ExcludeText");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsExclude = new PropertyChangedEventArgs("Exclude");

        private uint _exclude;

        private bool _dependOnSlot;

        private bool _dependOnSlotGroup;

        /// <summary>
        /// DependOnSlot and DependOnSlotGroup are omitted from the output while false, and a
        /// missing attribute leaves them false.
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
                this.NotifyPropertyChanged(PdoTypeExclude.PropertyChangedEventArgsDependOnSlot);
                this.OnNotifyPropertyChanged(); //^= "DependOnSlot"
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
                this.NotifyPropertyChanged(PdoTypeExclude.PropertyChangedEventArgsDependOnSlotGroup);
                this.OnNotifyPropertyChanged(); //^= "DependOnSlotGroup"
            }
        }

        /// <summary>
        /// Exclude is the working number and is kept out of XML. ExcludeText below carries it as
        /// hex text in a child element named Exclude, so the numeric and text forms share one
        /// stored field.
        /// </summary>
        [XmlIgnore]
        public uint Exclude
        {
            get
            {
                return this._exclude;
            }
            set
            {
                if (this._exclude == value)
                {
                    return;
                }
                this._exclude = value;
                // ExcludeText is derived from this field, so its change is announced before
                // Exclude's own.
                this.NotifyPropertyChanged(PdoTypeExclude.PropertyChangedEventArgsExcludeText);
                this.NotifyPropertyChanged(PdoTypeExclude.PropertyChangedEventArgsExclude);
                this.OnNotifyPropertyChanged(); //^= "Exclude"
            }
        }

        [DatIgnore]
        [XmlElement("Exclude")]
        public string ExcludeText
        {
            get
            {
                // Rendered from the number on every read; no text is stored.
                return this.Exclude.ToESIHexText();
            }
            set
            {
                // Comparing with the current rendered text skips work when the incoming string
                // already matches that form. Any other text is parsed, even one that parses to the
                // number already held.
                if (System.String.Equals(ExcludeText, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                // Assigning through the Exclude property rather than the field raises ExcludeText,
                // Exclude and Exclude, and the next line raises ExcludeText once more. A changed
                // value therefore reaches listeners as four events; if the parsed number equals
                // the stored one, only the final ExcludeText event is raised.
                this.Exclude = value.FromESIHexText();
                this.NotifyPropertyChanged(PdoTypeExclude.PropertyChangedEventArgsExcludeText);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The local copy keeps the null test and the call on the same delegate even if another
            // thread unsubscribes in between.
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }

    [Serializable]
    public class PdoTypeIndex : INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsDependOnSlot = new PropertyChangedEventArgs("DependOnSlot");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsDependOnSlotGroup = new PropertyChangedEventArgs("DependOnSlotGroup");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsIndexText = new PropertyChangedEventArgs("IndexText");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsIndex = new PropertyChangedEventArgs("Index");

        private uint _index;

        private bool _dependOnSlot;

        private bool _dependOnSlotGroup;

        /// <summary>
        /// Attributes of the Index element, omitted from the output while false.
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
                this.NotifyPropertyChanged(PdoTypeIndex.PropertyChangedEventArgsDependOnSlot);
                this.OnNotifyPropertyChanged(); //^= "DependOnSlot"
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
                this.NotifyPropertyChanged(PdoTypeIndex.PropertyChangedEventArgsDependOnSlotGroup);
                this.OnNotifyPropertyChanged(); //^= "DependOnSlotGroup"
            }
        }

        /// <summary>
        /// The number never appears in XML under its own name; IndexText reads this field when
        /// writing and sets it when reading.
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
                // IndexText is announced before Index because it is computed from this field.
                // PdoType and PdoTypeEntry, whose IndexHex reads this text, do not subscribe here,
                // so only subscribers of this instance are told.
                this.NotifyPropertyChanged(PdoTypeIndex.PropertyChangedEventArgsIndexText);
                this.NotifyPropertyChanged(PdoTypeIndex.PropertyChangedEventArgsIndex);
                this.OnNotifyPropertyChanged(); //^= "Index"
            }
        }

        /// <summary>
        /// XmlText makes this the element's character content, so XmlSerializer fills Index by
        /// passing the element text to this setter.
        /// </summary>
        [DatIgnore]
        [XmlText]
        public string IndexText
        {
            get
            {
                return this.Index.ToESIHexText();
            }
            set
            {
                if (System.String.Equals(this.IndexText, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                // For example, if Index holds 0 and the incoming text parses to a different
                // number, the Index setter raises IndexText, Index and Index, then the next line
                // raises IndexText again: four events in all. If the text parses to the number
                // already held, only that last IndexText event is raised.
                this.Index = value.FromESIHexText();
                this.NotifyPropertyChanged(PdoTypeIndex.PropertyChangedEventArgsIndexText);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Virtual hook reached from most setters; an override sees each change once, after the
            // cached notification has already gone out.
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }
}
