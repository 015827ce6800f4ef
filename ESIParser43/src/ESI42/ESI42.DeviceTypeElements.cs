/*
 * Seven XmlSerializer-mapped classes hold device-level settings as XML attributes, element text,
 * child elements and repeated element lists. Every class follows one pattern: each setter compares
 * the incoming value with the current one and returns with no side effects when they match;
 * otherwise it updates the state and raises PropertyChanged so listeners learn of it. The classes
 * never call one another and are linked only by holding each other's instances or collections,
 * which XmlSerializer builds on read or callers assign on edit. Two classes also derive a text
 * attribute or a write-or-skip flag from another member, and their setters raise those derived
 * names as well.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;
using ESIBase;
using ESIParser;
using Utils = ESIBase.Utils;

namespace ESI42
{
    /// <summary>
    /// Holds five flags written as XML attributes plus a list of OpMode entries;
    /// DefaultValue(false) makes XmlSerializer omit a flag's attribute while it is false, so only
    /// true flags appear in the written XML.
    /// </summary>
    [Serializable]
    public class DeviceTypeDc : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields start at false and null; XmlSerializer assigns through the public
        /// setters, so during a read the setters fire only for attributes whose value differs from
        /// false.
        /// </summary>
        private bool _externalRefClock;
        private bool _potentialReferenceClock;
        private bool _timeLoopControlOnly;
        private bool _unknown64Bit;
        private bool _unknownFRMW;
        /// <summary>
        /// Stays null until assigned, because nothing here creates an empty list; code reading
        /// OpMode has to handle null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<OpMode> _opMode;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool ExternalRefClock
        {
            get => _externalRefClock;
            set
            {
                // The early return keeps a same-value assignment silent: setting true twice raises
                // PropertyChanged only on the first call.
                if (_externalRefClock == value) return;
                _externalRefClock = value;
                // A real change raises this name twice: once here with an explicit name, and again
                // through OnNotifyPropertyChanged, whose CallerMemberName fills in the same
                // property name. Handlers should not count events.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ExternalRefClock)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool PotentialReferenceClock
        {
            get => _potentialReferenceClock;
            set
            {
                if (_potentialReferenceClock == value) return;
                _potentialReferenceClock = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PotentialReferenceClock)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool TimeLoopControlOnly
        {
            get => _timeLoopControlOnly;
            set
            {
                if (_timeLoopControlOnly == value) return;
                _timeLoopControlOnly = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TimeLoopControlOnly)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Unknown64Bit
        {
            get => _unknown64Bit;
            set
            {
                if (_unknown64Bit == value) return;
                _unknown64Bit = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Unknown64Bit)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool UnknownFRMW
        {
            get => _unknownFRMW;
            set
            {
                if (_unknownFRMW == value) return;
                _unknownFRMW = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UnknownFRMW)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlElement on a collection writes each item as a repeated OpMode sibling element with no
        /// wrapping element, and reading gathers those siblings back into this list in document
        /// order.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<OpMode> OpMode
        {
            get => _opMode;
            set
            {
                // ObservableCollection does not override Equals, so this compares references:
                // assigning a new list with identical items still raises, while adding or removing
                // items in the current list raises nothing on this object.
                if (Equals(_opMode, value)) return;
                _opMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OpMode)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Raised after each real change. With no subscribers, both helpers below do nothing
        /// because of the null-conditional invoke.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling member's name, so a call from a setter yields that
        /// property's name. Because the method is virtual, a subclass can replace this second
        /// notification while OnPropertyChanged stays fixed.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Takes prebuilt arguments so a setter can announce a name other than its own;
        /// DeviceTypeHideType and DeviceTypeProfileType use this for derived properties.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Holds four register values and a vendor block, none with an XML attribute. XmlSerializer
    /// writes each as a child element named after the property, and since the uints carry no
    /// DefaultValue, a zero register is still written.
    /// </summary>
    [Serializable]
    public class DeviceTypeESC : INotifyPropertyChanged
    {
        private uint _reg0108;
        private uint _reg0400;
        private uint _reg0410;
        private uint _reg0420;
        private VendorSpecificType _vendorSpecific;

        /// <summary>
        /// The uint range is 0 to 4294967295, and the setter adds no further check, so any value in
        /// that range is stored and serialized unchanged.
        /// </summary>
        public uint Reg0108
        {
            get => _reg0108;
            set
            {
                if (_reg0108 == value) return;
                _reg0108 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Reg0108)));
                OnNotifyPropertyChanged();
            }
        }

        public uint Reg0400
        {
            get => _reg0400;
            set
            {
                if (_reg0400 == value) return;
                _reg0400 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Reg0400)));
                OnNotifyPropertyChanged();
            }
        }

        public uint Reg0410
        {
            get => _reg0410;
            set
            {
                if (_reg0410 == value) return;
                _reg0410 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Reg0410)));
                OnNotifyPropertyChanged();
            }
        }

        public uint Reg0420
        {
            get => _reg0420;
            set
            {
                if (_reg0420 == value) return;
                _reg0420 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Reg0420)));
                OnNotifyPropertyChanged();
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get => _vendorSpecific;
            set
            {
                // Sameness here depends on VendorSpecificType's Equals; without an override, only
                // the very same instance is skipped.
                if (Equals(_vendorSpecific, value)) return;
                _vendorSpecific = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VendorSpecific)));
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Maps one element whose inner text is Fmmu and whose attributes are OpOnly, Sm and Su.
    /// Attributes equal to their DefaultValue are left out on write, so an entry with OpOnly false,
    /// Sm 0 and Su 0 serializes as the bare text alone.
    /// </summary>
    [Serializable]
    public class DeviceTypeFmmu : INotifyPropertyChanged
    {
        private string _fmmu;
        private bool _opOnly;
        private int _sm;
        private int _su;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool OpOnly
        {
            get => _opOnly;
            set
            {
                if (_opOnly == value) return;
                _opOnly = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OpOnly)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// int admits negative numbers, and nothing here limits Sm or Su, so a value read from XML
        /// is stored exactly as parsed.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int Sm
        {
            get => _sm;
            set
            {
                if (_sm == value) return;
                _sm = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Sm)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Su
        {
            get => _su;
            set
            {
                if (_su == value) return;
                _su = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Su)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlText makes this the element's own text content rather than an attribute or a child
        /// element; it is kept as a string with no parsing.
        /// </summary>
        [XmlText]
        public string Fmmu
        {
            get => _fmmu;
            set
            {
                // Ordinal comparison counts case differences as changes and treats null as
                // distinct from an empty string, so switching from null to empty text raises
                // PropertyChanged.
                if (string.Equals(_fmmu, value, System.StringComparison.Ordinal)) return;
                _fmmu = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Fmmu)));
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Keeps ProductCode and RevisionNo as numbers for code, while XmlSerializer reads and writes
    /// their text forms through ProductCodeText and RevisionNoText. XmlIgnore on the numeric
    /// properties makes each value appear only once in the XML.
    /// </summary>
    [Serializable]
    public class DeviceTypeHideType : INotifyPropertyChanged
    {
        private string _type;
        private uint _productCode;
        private string _productRevision;
        private uint _revisionNo;

        /// <summary>
        /// This field is the single source for the product code; ProductCodeText has no field of
        /// its own and always reflects this value.
        /// </summary>
        [XmlIgnore]
        public uint ProductCode
        {
            get => _productCode;
            set
            {
                if (_productCode == value) return;
                _productCode = value;
                // ProductCodeText is raised first because its getter formats this field. Without
                // it, anything bound to the text would keep showing the old code after a numeric
                // edit.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductCodeText)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductCode)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlSerializer uses this property for the ProductCode attribute in both directions, so
        /// reading calls the setter below and writing calls the getter.
        /// </summary>
        [XmlAttribute("ProductCode")]
        public string ProductCodeText
        {
            // Formats on every read, so the attribute text is always regenerated from the number
            // rather than echoing the string that was assigned.
            get => ProductCode.ToESIHexText();
            set
            {
                // The check compares against the regenerated text, so input spelled differently
                // from the formatted form gets past it even when it denotes the same number.
                // ProductCode's own equality check then leaves the number untouched.
                if (string.Equals(ProductCodeText, value, System.StringComparison.Ordinal)) return;
                // Parsing is left to FromESIHexText. If it throws, the assignment never runs, so
                // ProductCode keeps its old value.
                ProductCode = value.FromESIHexText();
                // After a real change, the ProductCode setter has already raised ProductCodeText,
                // so it is raised twice. When the parsed number matched the old one, this is the
                // only notification sent.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductCodeText)));
            }
        }

        /// <summary>
        /// Stored as plain text with no parsing, unlike the two numeric pairs; while it is null,
        /// XmlSerializer writes no ProductRevision attribute.
        /// </summary>
        [XmlAttribute]
        public string ProductRevision
        {
            get => _productRevision;
            set
            {
                if (string.Equals(_productRevision, value, System.StringComparison.Ordinal)) return;
                _productRevision = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductRevision)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Numeric side of the RevisionNo pair, mirroring ProductCode and ProductCodeText.
        /// </summary>
        [XmlIgnore]
        public uint RevisionNo
        {
            get => _revisionNo;
            set
            {
                if (_revisionNo == value) return;
                _revisionNo = value;
                // RevisionNoText is raised first for the same reason as in ProductCode: its getter
                // recomputes from this field.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RevisionNoText)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RevisionNo)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute("RevisionNo")]
        public string RevisionNoText
        {
            get => RevisionNo.ToESIHexText();
            set
            {
                // Follows the same steps as ProductCodeText: compare with the formatted current
                // value, parse, then let the RevisionNo setter decide whether anything changed.
                if (string.Equals(RevisionNoText, value, System.StringComparison.Ordinal)) return;
                RevisionNo = value.FromESIHexText();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RevisionNoText)));
            }
        }

        /// <summary>
        /// Type has no XML attribute, so unlike its siblings it is written as a child element named
        /// Type.
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                if (string.Equals(_type, value, System.StringComparison.Ordinal)) return;
                _type = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Type)));
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Groups one attribute flag with seven optional child objects. Each object property is null
    /// until assigned, and XmlSerializer skips null children on write, so only the blocks that are
    /// present produce elements.
    /// </summary>
    [Serializable]
    public class DeviceTypeMailbox : INotifyPropertyChanged
    {
        private bool _dataLinkLayer;
        private AoE _aoE;
        private CoE _coE;
        private EoE _eoE;
        private FoE _foE;
        private SoE _soE;
        private VendorSpecificType _vendorSpecific;
        private VoE _voE;

        /// <summary>
        /// DefaultValue(false) drops the attribute from the output while it is false, so a document
        /// lacking it still lacks it after a round trip.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool DataLinkLayer
        {
            get => _dataLinkLayer;
            set
            {
                if (_dataLinkLayer == value) return;
                _dataLinkLayer = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataLinkLayer)));
                OnNotifyPropertyChanged();
            }
        }

        public AoE AoE
        {
            get => _aoE;
            set
            {
                // Replacing AoE with a new object raises AoE even when its contents match, unless
                // AoE overrides Equals. Edits inside the current AoE instance raise nothing here.
                if (Equals(_aoE, value)) return;
                _aoE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AoE)));
                OnNotifyPropertyChanged();
            }
        }

        public CoE CoE
        {
            get => _coE;
            set
            {
                if (Equals(_coE, value)) return;
                _coE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CoE)));
                OnNotifyPropertyChanged();
            }
        }

        public EoE EoE
        {
            get => _eoE;
            set
            {
                if (Equals(_eoE, value)) return;
                _eoE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EoE)));
                OnNotifyPropertyChanged();
            }
        }

        public FoE FoE
        {
            get => _foE;
            set
            {
                if (Equals(_foE, value)) return;
                _foE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FoE)));
                OnNotifyPropertyChanged();
            }
        }

        public SoE SoE
        {
            get => _soE;
            set
            {
                if (Equals(_soE, value)) return;
                _soE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SoE)));
                OnNotifyPropertyChanged();
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get => _vendorSpecific;
            set
            {
                if (Equals(_vendorSpecific, value)) return;
                _vendorSpecific = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VendorSpecific)));
                OnNotifyPropertyChanged();
            }
        }

        public VoE VoE
        {
            get => _voE;
            set
            {
                if (Equals(_voE, value)) return;
                _voE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VoE)));
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Holds profile data mixing one attribute (Channel), numeric child elements, optional objects
    /// and two element lists. Profile stays in memory only, and Dictionary is written only when
    /// DictionarySpecified finds content in it.
    /// </summary>
    [Serializable]
    public class DeviceTypeProfileType : INotifyPropertyChanged
    {
        private string _profile;
        private int _channel;
        private int _addInfo;
        private int _channelCount;
        private System.Collections.ObjectModel.ObservableCollection<ChannelInfo> _channelInfo;
        private string _diagFile;
        private DiagnosticsType _diagMessages;
        private DictionaryType _dictionary;
        private System.Collections.ObjectModel.ObservableCollection<string> _dictionaryFile;
        private int _profileNo;
        private VendorSpecificType _vendorSpecific;

        /// <summary>
        /// As an XmlElement with DefaultValue(0), ProfileNo is omitted while it is 0 and written as
        /// a child element otherwise; AddInfo and ChannelCount below follow the same rule.
        /// </summary>
        [XmlElement]
        [DefaultValue(0)]
        public int ProfileNo
        {
            get => _profileNo;
            set
            {
                if (_profileNo == value) return;
                _profileNo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProfileNo)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Channel
        {
            get => _channel;
            set
            {
                if (_channel == value) return;
                _channel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Channel)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlIgnore keeps Profile out of both reading and writing, so it is filled only by code
        /// and does not survive a save followed by a reload.
        /// </summary>
        [XmlIgnore]
        public string Profile
        {
            get => _profile;
            set
            {
                if (string.Equals(_profile, value, System.StringComparison.Ordinal)) return;
                _profile = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Profile)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement]
        [DefaultValue(0)]
        public int AddInfo
        {
            get => _addInfo;
            set
            {
                if (_addInfo == value) return;
                _addInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddInfo)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement]
        [DefaultValue(0)]
        public int ChannelCount
        {
            get => _channelCount;
            set
            {
                if (_channelCount == value) return;
                _channelCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChannelCount)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Repeated ChannelInfo elements become items of this list in document order; it stays null
        /// while none are assigned.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<ChannelInfo> ChannelInfo
        {
            get => _channelInfo;
            set
            {
                if (Equals(_channelInfo, value)) return;
                _channelInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChannelInfo)));
                OnNotifyPropertyChanged();
            }
        }

        public string DiagFile
        {
            get => _diagFile;
            set
            {
                if (string.Equals(_diagFile, value, System.StringComparison.Ordinal)) return;
                _diagFile = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DiagFile)));
                OnNotifyPropertyChanged();
            }
        }

        public DiagnosticsType DiagMessages
        {
            get => _diagMessages;
            set
            {
                if (Equals(_diagMessages, value)) return;
                _diagMessages = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DiagMessages)));
                OnNotifyPropertyChanged();
            }
        }

        public DictionaryType Dictionary
        {
            get => _dictionary;
            set
            {
                if (Equals(_dictionary, value)) return;
                _dictionary = value;
                // DictionarySpecified is raised first because its value is computed from
                // Dictionary. It is raised only when the Dictionary reference changes, so adding
                // entries inside the current dictionary does not announce a new
                // DictionarySpecified value.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DictionarySpecified)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Dictionary)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// By XmlSerializer's Specified naming rule, a false result here suppresses the Dictionary
        /// element on write. It is true when Utils.Get yields at least one entry from any of the
        /// three lists, so a dictionary with one object and no data or unit types is still written.
        /// The null-conditional chain hands null to Utils.Get whenever Dictionary or an
        /// intermediate holder is missing.
        /// </summary>
        public bool DictionarySpecified => Utils.Get<DataTypeType>(Dictionary?.DataTypes?.DataType).Any()
                                           || Utils.Get<ObjectType>(Dictionary?.Objects?.Object).Any()
                                           || Utils.Get<UnitTypeType>(Dictionary?.UnitTypes?.UnitType).Any();

        /// <summary>
        /// Each DictionaryFile element's text becomes one string in this list, kept in document
        /// order.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<string> DictionaryFile
        {
            get => _dictionaryFile;
            set
            {
                if (Equals(_dictionaryFile, value)) return;
                _dictionaryFile = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DictionaryFile)));
                OnNotifyPropertyChanged();
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get => _vendorSpecific;
            set
            {
                if (Equals(_vendorSpecific, value)) return;
                _vendorSpecific = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VendorSpecific)));
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Describes a slot layout with nine attributes and four repeated element lists. No attribute
    /// has a DefaultValue, so XmlSerializer writes both bools and all five uints even when they are
    /// false or 0, and writes the two strings whenever they are not null.
    /// </summary>
    [Serializable]
    public class DeviceTypeSlots : INotifyPropertyChanged
    {
        private bool _downloadModuleAddressList;
        private bool _downloadModuleIdentList;
        private string _downloadModuleListTransition;
        private string _identifyModuleBy;
        private uint _maxSlotCount;
        private uint _maxSlotGroupCount;
        private uint _slotGroupIndexIncrement;
        private uint _slotIndexIncrement;
        private uint _slotPdoIncrement;
        private System.Collections.ObjectModel.ObservableCollection<SlotType> _slot;
        private System.Collections.ObjectModel.ObservableCollection<SlotGroupData> _slotGroupData;
        private System.Collections.ObjectModel.ObservableCollection<SlotSelections> _slotSelections;
        private System.Collections.ObjectModel.ObservableCollection<ModulePdoGroup> _modulePdoGroup;

        [XmlAttribute]
        public bool DownloadModuleAddressList
        {
            get => _downloadModuleAddressList;
            set
            {
                // A same-value assignment sends no notification; this also holds when
                // XmlSerializer assigns false to a flag that is already false during a read.
                if (_downloadModuleAddressList == value) return;
                _downloadModuleAddressList = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DownloadModuleAddressList)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public bool DownloadModuleIdentList
        {
            get => _downloadModuleIdentList;
            set
            {
                if (_downloadModuleIdentList == value) return;
                _downloadModuleIdentList = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DownloadModuleIdentList)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Kept as raw text; the setter does not check it against any set of allowed values.
        /// </summary>
        [XmlAttribute]
        public string DownloadModuleListTransition
        {
            get => _downloadModuleListTransition;
            set
            {
                if (string.Equals(_downloadModuleListTransition, value, System.StringComparison.Ordinal)) return;
                _downloadModuleListTransition = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DownloadModuleListTransition)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public string IdentifyModuleBy
        {
            get => _identifyModuleBy;
            set
            {
                if (string.Equals(_identifyModuleBy, value, System.StringComparison.Ordinal)) return;
                _identifyModuleBy = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdentifyModuleBy)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Because this is a uint, a count can never be negative, and a negative number in the XML
        /// fails during deserialization instead of reaching this setter.
        /// </summary>
        [XmlAttribute]
        public uint MaxSlotCount
        {
            get => _maxSlotCount;
            set
            {
                if (_maxSlotCount == value) return;
                _maxSlotCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MaxSlotCount)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public uint MaxSlotGroupCount
        {
            get => _maxSlotGroupCount;
            set
            {
                if (_maxSlotGroupCount == value) return;
                _maxSlotGroupCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MaxSlotGroupCount)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public uint SlotGroupIndexIncrement
        {
            get => _slotGroupIndexIncrement;
            set
            {
                if (_slotGroupIndexIncrement == value) return;
                _slotGroupIndexIncrement = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SlotGroupIndexIncrement)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public uint SlotIndexIncrement
        {
            get => _slotIndexIncrement;
            set
            {
                if (_slotIndexIncrement == value) return;
                _slotIndexIncrement = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SlotIndexIncrement)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public uint SlotPdoIncrement
        {
            get => _slotPdoIncrement;
            set
            {
                if (_slotPdoIncrement == value) return;
                _slotPdoIncrement = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SlotPdoIncrement)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Each Slot element becomes one SlotType item in document order; the element name comes
        /// from the property, not from the SlotType class name.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<SlotType> Slot
        {
            get => _slot;
            set
            {
                // As with the other lists, only a different list instance counts as a change;
                // edits inside the list are not reported here.
                if (Equals(_slot, value)) return;
                _slot = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Slot)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<SlotGroupData> SlotGroupData
        {
            get => _slotGroupData;
            set
            {
                if (Equals(_slotGroupData, value)) return;
                _slotGroupData = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SlotGroupData)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<SlotSelections> SlotSelections
        {
            get => _slotSelections;
            set
            {
                if (Equals(_slotSelections, value)) return;
                _slotSelections = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SlotSelections)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(IsNullable = true)]
        public System.Collections.ObjectModel.ObservableCollection<ModulePdoGroup> ModulePdoGroup
        {
            get => _modulePdoGroup;
            set
            {
                if (Equals(_modulePdoGroup, value)) return;
                _modulePdoGroup = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ModulePdoGroup)));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same notification helpers as the other classes; each class declares its own copy because
        /// none of them shares a base class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
