/*
 * Holds the settings of several device-description XML elements as classes that
 * System.Xml.Serialization.XmlSerializer reads and writes: slot layout, sync managers, sync units,
 * sub-devices and the device type with its identity numbers. Each value lives in a private field
 * behind a property. A setter returns early when the new value equals the stored one, comparing
 * strings ordinally and collections with Equals; otherwise it stores the value and raises
 * PropertyChanged, named by CallerMemberName. Identity numbers and addresses are stored as uint
 * and hidden from XML with XmlIgnore. A paired string property marked DatIgnore carries the XML
 * attribute and converts through ToESIHexText and FromESIHexText, so writing and reading pass
 * through that text form while the rest of the program works with the number.
 */
namespace ESIParser
{
    /// <summary>
    /// Slot layout of a device. Scalar settings become attributes of the element. The four
    /// collections become repeated child elements with no wrapper element, written in the order the
    /// properties are declared.
    /// </summary>
    [System.SerializableAttribute()]
    public class DeviceTypeSlots : object, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Fields start at the CLR defaults (false, 0, null). XmlSerializer assigns only the
        /// attributes that are present, so a missing attribute leaves that default after a read.
        /// </summary>
        private bool _downloadModuleAddressList;
        
        private bool _downloadModuleIdentList;
        
        /// <summary>
        /// String fields are compared ordinally by their setters, so a change that only alters
        /// letter case still counts as a change and raises the event.
        /// </summary>
        private string _downloadModuleListTransition;
        
        private string _identifyModuleBy;
        
        /// <summary>
        /// The counts are unsigned, so a negative value in the XML fails to convert while reading
        /// instead of being stored.
        /// </summary>
        private uint _maxSlotCount;
        
        private uint _maxSlotGroupCount;
        
        /// <summary>
        /// The increments are signed int, unlike the uint counts, so the type allows a negative
        /// step.
        /// </summary>
        private int _slotGroupIndexIncrement;
        
        private int _slotIndexIncrement;
        
        private int _slotPdoIncrement;
        
        /// <summary>
        /// No constructor creates these collections, so code that enumerates them has to allow for
        /// null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<SlotType> _slot;
        
        private System.Collections.ObjectModel.ObservableCollection<SlotGroupData> _slotGroupData;
        
        private System.Collections.ObjectModel.ObservableCollection<SlotSelections> _slotSelections;
        
        private  System.Collections.ObjectModel.ObservableCollection<ModulePdoGroup> _modulePdoGroup;

        /// <summary>
        /// The bool attributes in this class carry no DefaultValueAttribute, so they are written on
        /// every save, false included.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DownloadModuleAddressList
        {
            get
            {
                return _downloadModuleAddressList;
            }
            set
            {
                // Returning before the assignment means that storing an equal value, for example
                // when the same file is read again, raises no PropertyChanged.
                if (_downloadModuleAddressList == value)
                    return;

                _downloadModuleAddressList = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DownloadModuleIdentList
        {
            get
            {
                return _downloadModuleIdentList;
            }
            set
            {
                if (_downloadModuleIdentList == value)
                    return;

                _downloadModuleIdentList = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DownloadModuleListTransition
        {
            get
            {
                return this._downloadModuleListTransition;
            }
            set
            {
                // string.Equals with Ordinal accepts null on either side: null against null counts
                // as equal, and null against any text counts as a change.
                if (string.Equals(_downloadModuleListTransition, value, System.StringComparison.Ordinal))
                    return;

                _downloadModuleListTransition = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IdentifyModuleBy
        {
            get
            {
                return _identifyModuleBy;
            }
            set
            {
                if (string.Equals(_identifyModuleBy, value, System.StringComparison.Ordinal))
                    return;

                _identifyModuleBy = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Only stored and announced here; no code in this class compares the Slot count against
        /// this limit.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MaxSlotCount
        {
            get
            {
                return _maxSlotCount;
            }
            set
            {
                if (_maxSlotCount == value)
                    return;

                _maxSlotCount = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MaxSlotGroupCount
        {
            get
            {
                return _maxSlotGroupCount;
            }
            set
            {
                if (_maxSlotGroupCount == value)
                    return;

                _maxSlotGroupCount = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SlotGroupIndexIncrement
        {
            get
            {
                return _slotGroupIndexIncrement;
            }
            set
            {
                if (_slotGroupIndexIncrement == value)
                    return;

                _slotGroupIndexIncrement = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SlotIndexIncrement
        {
            get
            {
                return _slotIndexIncrement;
            }
            set
            {
                if (_slotIndexIncrement == value)
                    return;

                _slotIndexIncrement = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SlotPdoIncrement
        {
            get
            {
                return _slotPdoIncrement;
            }
            set
            {
                if (_slotPdoIncrement == value)
                    return;

                _slotPdoIncrement = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The PDO index increment per slot group, for slots that give none of their own. The data
        /// file does not hold it.
        /// </summary>
        [DatIgnore]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SlotGroupPdoIncrement
        {
            get
            {
                return _slotGroupPdoIncrement;
            }
            set
            {
                // Same early-return rule as the other int settings. Per the summary above, this
                // value reaches only the XML, so after a read from the data file it stays 0.
                if (_slotGroupPdoIncrement == value)
                    return;

                _slotGroupPdoIncrement = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Backing field of SlotGroupPdoIncrement, declared after its property. Where a field sits
        /// does not change the XML order, which follows the properties.
        /// </summary>
        private int _slotGroupPdoIncrement;

        /// <summary>
        /// IsNullable lets a null entry inside the collection be written as an element marked
        /// xsi:nil rather than dropped.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<SlotType> Slot
        {
            get
            {
                return this._slot;
            }
            set
            {
                // For ObservableCollection, Equals compares references. Assigning a new collection
                // with the same items still raises PropertyChanged, while adding to or removing
                // from the current one does not; listeners must use the collection's
                // CollectionChanged for that.
                if (Equals(_slot, value))
                    return;

                _slot = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<SlotGroupData> SlotGroupData
        {
            get
            {
                return this._slotGroupData;
            }
            set
            {
                // Same reference check as Slot: replacing the collection notifies, changing its
                // contents does not.
                if (Equals(_slotGroupData,value))
                    return;

                _slotGroupData = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<SlotSelections> SlotSelections
        {
            get
            {
                return _slotSelections;
            }
            set
            {
                // Same reference check as Slot: replacing the collection notifies, changing its
                // contents does not.
                if (Equals(_slotSelections, value))
                    return;

                _slotSelections = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<ModulePdoGroup> ModulePdoGroup { get { return _modulePdoGroup; } set
            {
                // Same reference check as the other collections, written on fewer lines.
                if (Equals(_modulePdoGroup, value)) return;
                _modulePdoGroup = value; OnNotifyPropertyChanged();
            } }
       /// <summary>
       /// Raised once for each actual change, with the name of the property whose setter ran.
       /// </summary>
       public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the name of the calling setter, so a plain call
        /// inside MaxSize reports "MaxSize". Passing a name explicitly, as the MaxSize setter does
        /// for MaxBitLength, reports a property whose own setter did not run. The method is
        /// virtual, so a subclass can hook every notification in one place.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The null-conditional call reads the handler once and skips the whole invocation,
            // including creating the event arguments, when nobody is subscribed.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
    
    /// <summary>
    /// One sync manager entry. Its XML element carries the settings as attributes and the Sm text
    /// as element content. Bool attributes marked DefaultValue(false) are left out of the output
    /// while false.
    /// </summary>
    [System.SerializableAttribute()]
    public class DeviceTypeSm : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string _sm;
        
        private uint _controlByte;
        
        private uint _defaultSize;
        
        private bool _dependOnInputState;
        
        private uint _enable;
        
        private bool _fixedAssignment;
        
        private bool _frameRepeatSupport;
        
        private uint _maxSize;
        
        private uint _minSize;
        
        private uint _oneByteMode;
        
        private bool _opOnly;
        
        private bool _separateFrame;
        
        private bool _separateSu;
        
        private uint _startAddress;
        
        private bool _virtual;
        
        private bool _watchdog;

        /// <summary>
        /// Kept out of the XML by XmlIgnore. ControlByteText writes and reads the attribute named
        /// ControlByte in its place.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint ControlByte
        {
            get
            {
                return _controlByte;
            }
            set
            {
                if (_controlByte == value)
                    return;

                _controlByte = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Getter: formats the current ControlByte as ESI hex text for writing. Setter: the path
        /// XmlSerializer takes when it reads the attribute.
        /// </summary>
        [DatIgnore]
        [System.Xml.Serialization.XmlAttribute("ControlByte")]
        public string ControlByteText { get { return ControlByte.ToESIHexText(); }
            set
            {
                // The compare is against a fresh rendering of the stored number. Text spelled the
                // way ToESIHexText renders the current value returns here without being parsed;
                // any other spelling is parsed.
                if (string.Equals(ControlByteText, value, System.StringComparison.Ordinal))
                    return;

                // Assigning through ControlByte, not the field, applies the numeric setter's
                // equality check. The event therefore names ControlByte, and only fires if the
                // parsed number differs. No event names ControlByteText.
                ControlByte = value.FromESIHexText();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint DefaultSize
        {
            get
            {
                return this._defaultSize;
            }
            set
            {
                if (_defaultSize == value)
                    return;

                _defaultSize = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// With DefaultValue(false), XmlSerializer omits the attribute while the value is false,
        /// and a read that finds no attribute leaves false. A round trip therefore gives back the
        /// same value.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnInputState
        {
            get
            {
                return _dependOnInputState;
            }
            set
            {
                if (_dependOnInputState == value)
                    return;

                _dependOnInputState = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Enable has no DefaultValueAttribute, so it is written on every save, 0 included.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                if (_enable == value)
                    return;

                _enable = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FixedAssignment
        {
            get
            {
                return _fixedAssignment;
            }
            set
            {
                if (_fixedAssignment == value)
                    return;

                _fixedAssignment = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FrameRepeatSupport
        {
            get
            {
                return _frameRepeatSupport;
            }
            set
            {
                if (_frameRepeatSupport == value)
                    return;
                _frameRepeatSupport = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MaxSize
        {
            get
            {
                return _maxSize;
            }
            set
            {
                if (_maxSize == value)
                    return;

                _maxSize = value;
                OnNotifyPropertyChanged();
                // MaxBitLength has no setter or field of its own. Its listeners learn about
                // changes only through this extra notification that MaxSize sends.
                OnNotifyPropertyChanged("MaxBitLength");
            }
        }

        /// <summary>
        /// Derived on every read and never stored. Having no setter, it is not written by
        /// XmlSerializer. MaxSize 0 gives null rather than 0 bits; MaxSize 128 gives 128 * 8 =
        /// 1024.
        /// </summary>
        public uint? MaxBitLength
        {
            get
            {
                return MaxSize == 0 ? (uint?)null : MaxSize * 8;
            }
        }
        /// <summary>
        /// Stored independently of MaxSize. No code here checks that MinSize stays below MaxSize.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MinSize
        {
            get
            {
                return _minSize;
            }
            set
            {
                if (_minSize == value)
                    return;

                _minSize = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The default is the int 0 while the property is uint; XmlSerializer uses it to decide
        /// whether the attribute is omitted on write.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint OneByteMode
        {
            get
            {
                return _oneByteMode;
            }
            set
            {
                if (_oneByteMode == value)
                    return;

                _oneByteMode = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OpOnly
        {
            get
            {
                return _opOnly;
            }
            set
            {
                if (_opOnly == value)
                    return;

                _opOnly = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SeparateFrame
        {
            get
            {
                return _separateFrame;
            }
            set
            {
                if (_separateFrame == value)
                    return;
                _separateFrame = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SeparateSu
        {
            get
            {
                return _separateSu;
            }
            set
            {
                if (_separateSu == value)
                    return;
                _separateSu = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Hidden from XML like ControlByte. StartAddressText carries the attribute named
        /// StartAddress.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint StartAddress
        {
            get
            {
                return _startAddress;
            }
            set
            {
                if (_startAddress == value)
                    return;

                _startAddress = value;
                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlAttribute("StartAddress")]
        public string StartAddressText
        {
            get { return StartAddress.ToESIHexText(); }
            set
            {
                // As with ControlByteText, this compares against the current rendering, and parsed
                // values go through StartAddress so that its event and equality check apply.
                if (string.Equals(StartAddressText, value, System.StringComparison.Ordinal))
                    return;

                StartAddress = value.FromESIHexText();
            }
        }

        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Virtual
        {
            get
            {
                return _virtual;
            }
            set
            {
                if (_virtual == value)
                    return;

                _virtual = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Watchdog
        {
            get
            {
                return _watchdog;
            }
            set
            {
                if (_watchdog == value)
                    return;

                _watchdog = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// XmlText maps this to the element's inner text rather than to an attribute or a child
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Sm
        {
            get
            {
                return _sm;
            }
            set
            {
                if (string.Equals(_sm, value, System.StringComparison.Ordinal))
                    return;
                _sm = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Parsed again on each read and never cached. System.Enum.Parse is case-sensitive here. It
        /// throws ArgumentNullException when Sm is null and ArgumentException when the text matches
        /// no SmType name. It also accepts numeric text, returning that value even if no member
        /// defines it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public SmType Type
        {
            get
            {
                return (SmType)System.Enum.Parse(typeof(SmType), Sm);
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
    
    /// <summary>
    /// One sync unit entry. None of its bools have a DefaultValueAttribute, so unlike DeviceTypeSm
    /// all four are written on every save, false included.
    /// </summary>
    [System.SerializableAttribute()]
    public class DeviceTypeSu : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string _su;
        
        private bool _dependOnInputState;
        
        private bool _frameRepeatSupport;
        
        private bool _separateFrame;
        
        private bool _separateSu;

        /// <summary>
        /// Only the bools here are XML attributes; Su, having no XML attribute, is handled
        /// differently.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnInputState
        {
            get
            {
                return _dependOnInputState;
            }
            set
            {
                if (_dependOnInputState == value)
                    return;
                _dependOnInputState = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FrameRepeatSupport
        {
            get
            {
                return _frameRepeatSupport;
            }
            set
            {
                if (_frameRepeatSupport == value)
                    return;

                _frameRepeatSupport = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SeparateFrame
        {
            get
            {
                return _separateFrame;
            }
            set
            {
                if (_separateFrame == value)
                    return;
                _separateFrame = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SeparateSu
        {
            get
            {
                return _separateSu;
            }
            set
            {
                if (_separateSu == value)
                    return;

                _separateSu = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// With no Xml attribute, XmlSerializer maps Su to a child element named Su rather than to
        /// element text as Sm is in DeviceTypeSm.
        /// </summary>
        public string Su
        {
            get
            {
                return _su;
            }
            set
            {
                if (string.Equals(_su, value, System.StringComparison.Ordinal))
                    return;

                _su = value;
                OnNotifyPropertyChanged();
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
    
    /// <summary>
    /// One sub-device entry. It links to its predecessor by device and port number and holds
    /// product and revision codes in the same number-plus-hex-text pairing as DeviceTypeSm.
    /// </summary>
    [System.SerializableAttribute()]
    public class DeviceTypeSubDevice : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string _subDevice;
        
        /// <summary>
        /// PreviousDevice and PreviousPortNo are signed int with no default attribute, so 0 is
        /// written, and a missing attribute also reads back as 0.
        /// </summary>
        private int _previousDevice;
        
        private int _previousPortNo;

        private uint _productCode;

        private uint _revisionNo;
       
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PreviousDevice
        {
            get
            {
                return _previousDevice;
            }
            set
            {
                if (_previousDevice == value)
                    return;

                _previousDevice = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PreviousPortNo
        {
            get
            {
                return _previousPortNo;
            }
            set
            {
                if (_previousPortNo == value)
                    return;
                _previousPortNo = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Hidden from XML. ProductCodeText carries the ProductCode attribute and converts it to
        /// and from this number.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint ProductCode
        {
            get
            {
                return _productCode;
            }
            set
            {
                if (_productCode == value)
                    return;
                _productCode = value;

                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlAttribute("ProductCode")]
        public string ProductCodeText
        {
            get { return ProductCode.ToESIHexText(); }
            set
            {
                // Text already matching the current rendering returns here. Other text is parsed
                // and stored through ProductCode, whose event carries the name ProductCode.
                if (string.Equals(ProductCodeText, value, System.StringComparison.Ordinal))
                    return;

                ProductCode = value.FromESIHexText();
            }
        }

        /// <summary>
        /// Same pairing as ProductCode: RevisionNoText carries the RevisionNo attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint RevisionNo
        {
            get
            {
                return this._revisionNo;
            }
            set
            {
                if (_revisionNo == value)
                    return;

                _revisionNo = value;
                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlAttribute("RevisionNo")]
        public string RevisionNoText
        {
            get { return RevisionNo.ToESIHexText(); }
            set
            {
                // Parsed text goes through RevisionNo, so an unchanged number raises no event.
                if (string.Equals(RevisionNoText, value, System.StringComparison.Ordinal))
                    return;

                RevisionNo = value.FromESIHexText();
            }
        }

        /// <summary>
        /// No Xml attribute, so XmlSerializer maps this to a child element named SubDevice rather
        /// than to element text.
        /// </summary>
        public string SubDevice
        {
            get
            {
                return _subDevice;
            }
            set
            {
                if (string.Equals(_subDevice, value, System.StringComparison.Ordinal))
                    return;

                _subDevice = value;
                OnNotifyPropertyChanged();
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


    }
    
    /// <summary>
    /// Device type entry. The element text is the type name; the identity numbers are attributes in
    /// ESI hex text, and a set of Check and Tc settings sits beside them.
    /// </summary>
    [System.SerializableAttribute()]
    public class DeviceTypeType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string _type;
        
        /// <summary>
        /// The Check settings stay verbatim strings with no conversion. Only ProductCode,
        /// RevisionNo and SerialNo go through the hex text helpers.
        /// </summary>
        private string _checkProductCode;
        
        private string _checkRevisionNo;
        
        private string _checkSerialNo;
        
        private bool _downloadModuleList;
        
        /// <summary>
        /// An int here, unlike the ModulePdoGroup collection of the same name in DeviceTypeSlots.
        /// </summary>
        private int _modulePdoGroup;

        private uint _productCode;

        private uint _revisionNo;

        private uint _serialNo;
       
        private bool _tcCfgModeSafeOp;

        private string _tcSmClass;
        
        /// <summary>
        /// Starts true. A file without a UseLrdLwr attribute therefore reads back as true, not
        /// false. The property has no DefaultValueAttribute, so the value is written on every save.
        /// </summary>
        private bool _useLrdLwr = true;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CheckProductCode
        {
            get
            {
                return _checkProductCode;
            }
            set
            {
                if (string.Equals(_checkProductCode, value, System.StringComparison.Ordinal))
                    return;
                _checkProductCode = value;
                OnNotifyPropertyChanged();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CheckRevisionNo
        {
            get
            {
                return _checkRevisionNo;
            }
            set
            {
                if (string.Equals(_checkRevisionNo, value, System.StringComparison.Ordinal))
                    return;
                _checkRevisionNo = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CheckSerialNo
        {
            get
            {
                return _checkSerialNo;
            }
            set
            {
                if (string.Equals(_checkSerialNo, value, System.StringComparison.Ordinal))
                    return;
                _checkSerialNo = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DownloadModuleList
        {
            get
            {
                return _downloadModuleList;
            }
            set
            {
                if (_downloadModuleList == value)
                    return;
                _downloadModuleList = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// DefaultValue(0) matches the int type: 0 is omitted on write, and a missing attribute
        /// reads back as 0.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ModulePdoGroup
        {
            get
            {
                return _modulePdoGroup;
            }
            set
            {
                if (_modulePdoGroup == value)
                    return;
                _modulePdoGroup = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Hidden from XML. ProductCodeText carries the ProductCode attribute for this number.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint ProductCode
        {
            get
            {
                return _productCode;
            }
            set
            {
                if (_productCode == value)
                    return;
                _productCode = value;

                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlAttribute("ProductCode")]
        public string ProductCodeText
        {
            get { return ProductCode.ToESIHexText(); }
            set
            {
                // Text already matching the current rendering returns here. Other text is parsed
                // and assigned through ProductCode, so the event names ProductCode.
                if (string.Equals(ProductCodeText, value, System.StringComparison.Ordinal))
                    return;

                ProductCode = value.FromESIHexText();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public uint RevisionNo
        {
            get
            {
                return _revisionNo;
            }
            set
            {
                if (_revisionNo == value)
                    return;

                _revisionNo = value;
                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlAttribute("RevisionNo")]
        public string RevisionNoText
        {
            get { return RevisionNo.ToESIHexText(); }
            set
            {
                // Same compare-then-parse path as ProductCodeText, stored through RevisionNo.
                if (string.Equals(RevisionNoText, value, System.StringComparison.Ordinal))
                    return;

                RevisionNo = value.FromESIHexText();
            }
        }

        /// <summary>
        /// Third identity number, again hidden from XML in favor of its text twin SerialNoText.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint SerialNo
        {
            get
            {
                return _serialNo;
            }
            set
            {
                if (_serialNo == value)
                    return;

                _serialNo = value;
                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlAttribute("SerialNo")]
        public string SerialNoText
        {
            get { return SerialNo.ToESIHexText(); }
            set
            {
                // Same compare-then-parse path, stored through SerialNo. No event names
                // SerialNoText.
                if (string.Equals(SerialNoText, value, System.StringComparison.Ordinal))
                    return;

                SerialNo = value.FromESIHexText();
            }
        }
        /// <summary>
        /// Omitted from the XML while false because of DefaultValue(false).
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TcCfgModeSafeOp
        {
            get
            {
                return _tcCfgModeSafeOp;
            }
            set
            {
                if (_tcCfgModeSafeOp == value)
                    return;

                _tcCfgModeSafeOp = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TcSmClass
        {
            get
            {
                return _tcSmClass;
            }
            set
            {
                // Kept as the raw string with an ordinal compare; no code here checks it against
                // known classes.
                if (string.Equals(_tcSmClass, value, System.StringComparison.Ordinal))
                    return;
                _tcSmClass = value;
                OnNotifyPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UseLrdLwr
        {
            get
            {
                return _useLrdLwr;
            }
            set
            {
                // Because the field starts true, the first change is usually to false; setting
                // true on a fresh object raises nothing.
                if (_useLrdLwr == value)
                    return;

                _useLrdLwr = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// XmlText maps the type name to the element's inner text, the same as Sm in DeviceTypeSm.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (string.Equals(_type, value, System.StringComparison.Ordinal))
                    return;
                _type = value;
                OnNotifyPropertyChanged();
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Same notifier as the other classes: the setter's name by default, no work without
        /// subscribers.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
