using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler; using System.Diagnostics;using System.Runtime.CompilerServices;
using PropertyChanged;


namespace ESI42{/// Represents a KS PDO Assignment. Zero or more CoE SDO download requests performed in PRE_OP to configure a KingStar drive to use a different (and usually more complex) set of TxPDO and RxPDO MAPPING (0x1600, 0x1a00) objects than the default MAPPRING objects. The default set of MAPPING objects typically includes the CONTROL WORD, and STATUS WORD objects and allows a drive to run in simple modes of operation, such as Profile Velocity, Profile Position and Cyclic Synchronous Position modes. In order to use advanced modes of operation such as, for example, Digital Cam, a drive is usually configured with a set of MAPPING objects that include master and slave offsets, the cam table entry and master offset, etc.…
/// <summary>
/// A fresh instance has RxPdoIndex and TxPdoIndex at 0 and PdoEntry null until it is set or loaded.
/// </summary>
[System.Serializable()][AddINotifyPropertyChangedInterface]
public class KSPdoAssignment : INotifyPropertyChanged
{
    /// <summary>
    /// XmlSerializer needs this public parameterless constructor. It creates the instance through
    /// it before filling the properties from XML.
    /// </summary>
    public KSPdoAssignment()
    {
    }


    private uint _RxPdoIndex = default;

    /// <summary>
    /// Gets or sets the RxPdoIndex property value.
    /// </summary>
    public uint RxPdoIndex
    {
        get
        {
            return this._RxPdoIndex;
        }
        set
        {
            // Writing an equal value returns early and raises no event. Repeated loads or UI
            // round-trips that set the same value therefore trigger no dependent updates.
            if ((this._RxPdoIndex == value))
            {
                return;
            }
            this._RxPdoIndex = value;
            this.OnNotifyPropertyChanged(nameof(RxPdoIndex));
        }
    }

    private uint _TxPdoIndex = default;

    /// <summary>
    /// Gets or sets the TxPdoIndex property value.
    /// </summary>
    public uint TxPdoIndex
    {
        get
        {
            return this._TxPdoIndex;
        }
        set
        {
            if ((this._TxPdoIndex == value))
            {
                return;
            }
            this._TxPdoIndex = value;
            this.OnNotifyPropertyChanged(nameof(TxPdoIndex));
        }
    }

    /// <summary>
    /// Because of the XmlElement attribute, entries are written as repeated PdoEntry elements
    /// directly inside the parent, with no wrapping list element.
    /// </summary>
    private ObservableCollection<PdoTypeEntry> _PdoEntry = default;

    /// <summary>
    /// Gets or sets the PdoEntry property value.
    /// </summary>
    [XmlElement(IsNullable = true)]
    public ObservableCollection<PdoTypeEntry> PdoEntry
    {
        get
        {
            return this._PdoEntry;
        }
        set
        {
            // ObservableCollection does not override Equals, so this is a reference check.
            // Assigning a different collection with the same items still raises PropertyChanged.
            // Adding or removing items raises only the collection's own CollectionChanged, not
            // this event.
            if ((object.Equals(this._PdoEntry, value)))
            {
                return;
            }
            this._PdoEntry = value;
            this.OnNotifyPropertyChanged(nameof(PdoEntry));
        }
    }
    public PdoTypeEntry this[string pdoEntryName]
    {
        get
        {
            // A null collection and a name that is not found both return null rather than
            // throwing, so callers must check the result.
            if (PdoEntry == null) return null;
            foreach (var pdoEntry in this.PdoEntry)
            {
                // Matching ignores case under the current culture, so the result can depend on the
                // thread's culture. When names repeat, the first entry in the list wins. A null
                // pdoEntryName matches only an entry whose Name is also null.
                if (string.Compare(pdoEntry.Name, pdoEntryName, System.StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return pdoEntry;
                }
            }
            return null;
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Every setter passes nameof explicitly. CallerMemberName only supplies the name when this is
    /// called with no argument from inside a property.
    /// </summary>
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
    {
        // The handler is copied to a local first, so a subscriber removed on another thread
        // between the null check and the call cannot cause a call through null.
        var handler = PropertyChanged;
        if ((handler != null))
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
}

namespace ESI42{/// Represents a PDO entry contained in an RxPDO or TxPDO assingnment mapping.
/// <summary>
/// A fresh entry has a null Name, Offset -1 and BitLen 0.
/// </summary>
[System.Serializable()][AddINotifyPropertyChangedInterface]
public class KSPdoAssignmentEntry : INotifyPropertyChanged
{
    public KSPdoAssignmentEntry()
    {
    }

    private string _name;

    /// <summary>
    /// Gets or sets the Name property value.
    /// </summary>
    public string Name
    {
        get
        {
            return this._name;
        }
        set
        {
            // The comparison is ordinal, so a change in letter case alone counts as a change and
            // notifies. This differs from the case-insensitive lookup by name in KSPdoAssignment.
            if (string.Equals(this._name, value, System.StringComparison.Ordinal))
            {
                return;
            }
            this._name = value;
            this.OnNotifyPropertyChanged(nameof(Name));
        }
    }

    /// <summary>
    /// Offset starts at -1, so an unassigned entry can be told apart from one at offset 0.
    /// </summary>
    private int _offset = -1;

    /// <summary>
    /// Gets or sets the Offset property value.
    /// </summary>
    public int Offset
    {
        get
        {
            return this._offset;
        }
        set
        {
            if ((this._offset == value))
            {
                return;
            }
            this._offset = value;
            this.OnNotifyPropertyChanged(nameof(Offset));
        }
    }

    private int _bitLen;

    /// <summary>
    /// Gets or sets the BitLen property value.
    /// </summary>
    public int BitLen
    {
        get
        {
            return this._bitLen;
        }
        set
        {
            if ((this._bitLen == value))
            {
                return;
            }
            this._bitLen = value;
            this.OnNotifyPropertyChanged(nameof(BitLen));
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
    {
        var handler = PropertyChanged;
        if ((handler != null))
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
}

namespace ESI42{/// Represents a KS PDO Configuration.
/// <summary>
/// This mirrors KSPdoAssignment member for member, but a change to one type is not carried over to
/// the other.
/// </summary>
[System.Serializable()][AddINotifyPropertyChangedInterface]
public class KSPdoConfiguration : INotifyPropertyChanged
{
    public KSPdoConfiguration()
    {
    }
    private uint _RxPdoIndex = default;

    /// <summary>
    /// Gets or sets the RxPdoIndex property value.
    /// </summary>
    public uint RxPdoIndex
    {
        get
        {
            return this._RxPdoIndex;
        }
        set
        {
            if ((this._RxPdoIndex == value))
            {
                return;
            }
            this._RxPdoIndex = value;
            this.OnNotifyPropertyChanged(nameof(RxPdoIndex));
        }
    }

    private uint _TxPdoIndex = default;

    /// <summary>
    /// Gets or sets the TxPdoIndex property value.
    /// </summary>
    public uint TxPdoIndex
    {
        get
        {
            return this._TxPdoIndex;
        }
        set
        {
            if ((this._TxPdoIndex == value))
            {
                return;
            }
            this._TxPdoIndex = value;
            this.OnNotifyPropertyChanged(nameof(TxPdoIndex));
        }
    }

    /// <summary>
    /// Entries are written as repeated PdoEntry elements with no wrapping list element.
    /// </summary>
    private ObservableCollection<PdoTypeEntry> _PdoEntry = default;

    /// <summary>
    /// Gets or sets the PdoEntry property value.
    /// </summary>
    [XmlElement(IsNullable = true)]
    public ObservableCollection<PdoTypeEntry> PdoEntry
    {
        get
        {
            return this._PdoEntry;
        }
        set
        {
            // This is a reference check: an equal but distinct collection still notifies, and
            // in-place edits raise only CollectionChanged.
            if ((object.Equals(this._PdoEntry, value)))
            {
                return;
            }
            this._PdoEntry = value;
            this.OnNotifyPropertyChanged(nameof(PdoEntry));
        }
    }
    public PdoTypeEntry this[string pdoEntryName]
    {
        get
        {
            if (PdoEntry == null) return null;
            foreach (var pdoEntry in this.PdoEntry)
            {
                // This uses the same culture-dependent, case-insensitive, first-match lookup as
                // KSPdoAssignment, with the same null result.
                if (string.Compare(pdoEntry.Name, pdoEntryName, System.StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return pdoEntry;
                }
            }
            return null;
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
    {
        var handler = PropertyChanged;
        if ((handler != null))
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
}

namespace ESI42{/// Represents a KS module setting element. These are optional fields which can be used to override the default behaviour of the C# API.
/// <summary>
/// Every member is optional. A fresh instance carries the numeric defaults below, and DisplayName,
/// Resolution, MaxPdoObjects, PdoConfiguration, RxPdo and TxPdo start null.
/// </summary>
[System.Serializable()][AddINotifyPropertyChangedInterface]
public class KSSettings : INotifyPropertyChanged
{
    public KSSettings()
    {
    }
    private string _displayName;

    /// <summary>
    /// Gets or sets the DisplayName property value.
    /// </summary>
    public string DisplayName
    {
        get
        {
            return this._displayName;
        }
        set
        {
            if (string.Equals(this._displayName, value, System.StringComparison.Ordinal))
            {
                return;
            }
            this._displayName = value;
            this.OnNotifyPropertyChanged(nameof(DisplayName));
        }
    }

    /// <summary>
    /// MinimumCycleTime, CycleTimeInterval and MotionProtocol start at 1, not 0. A file that omits
    /// them keeps 1 after loading.
    /// </summary>
    private int _minimumCycleTime = 1;

    /// <summary>
    /// Gets or sets the MinimumCycleTime property value.
    /// </summary>
    public int MinimumCycleTime
    {
        get
        {
            return this._minimumCycleTime;
        }
        set
        {
            if ((this._minimumCycleTime == value))
            {
                return;
            }
            this._minimumCycleTime = value;
            this.OnNotifyPropertyChanged(nameof(MinimumCycleTime));
        }
    }

    private int _cycleTimeInterval = 1;

    /// <summary>
    /// Gets or sets the CycleTimeInterval property value.
    /// </summary>
    public int CycleTimeInterval
    {
        get
        {
            return this._cycleTimeInterval;
        }
        set
        {
            if ((this._cycleTimeInterval == value))
            {
                return;
            }
            this._cycleTimeInterval = value;
            this.OnNotifyPropertyChanged(nameof(CycleTimeInterval));
        }
    }

    private int _motionProtocol = 1;

    /// <summary>
    /// Gets or sets the MotionProtocol property value.
    /// </summary>
    public int MotionProtocol
    {
        get
        {
            return this._motionProtocol;
        }
        set
        {
            if ((this._motionProtocol == value))
            {
                return;
            }
            this._motionProtocol = value;
            this.OnNotifyPropertyChanged(nameof(MotionProtocol));
        }
    }

    /// <summary>
    /// Both offsets start at -1, which keeps an offset that was never assigned apart from a real
    /// offset of 0.
    /// </summary>
    private int _potOffset = -1;

    /// <summary>
    /// Gets or sets the PotOffset property value.
    /// </summary>
    public int PotOffset
    {
        get
        {
            return this._potOffset;
        }
        set
        {
            if ((this._potOffset == value))
            {
                return;
            }
            this._potOffset = value;
            this.OnNotifyPropertyChanged(nameof(PotOffset));
        }
    }

    private int _notOffset = -1;

    /// <summary>
    /// Gets or sets the NotOffset property value.
    /// </summary>
    public int NotOffset
    {
        get
        {
            return this._notOffset;
        }
        set
        {
            if ((this._notOffset == value))
            {
                return;
            }
            this._notOffset = value;
            this.OnNotifyPropertyChanged(nameof(NotOffset));
        }
    }

    private bool _otReverse;

    /// <summary>
    /// Gets or sets the OtReverse property value.
    /// </summary>
    public bool OtReverse
    {
        get
        {
            return this._otReverse;
        }
        set
        {
            if ((this._otReverse == value))
            {
                return;
            }
            this._otReverse = value;
            this.OnNotifyPropertyChanged(nameof(OtReverse));
        }
    }

    /// <summary>
    /// XmlSerializer runs the parameterless constructor and field initializers before reading. An
    /// element absent from the file therefore leaves 10000 here, and the same holds for every
    /// initializer in this class.
    /// </summary>
    private int _defaultResolution = ((int)(10000));

    /// <summary>
    /// Gets or sets the DefaultResolution property value.
    /// </summary>
    public int DefaultResolution
    {
        get
        {
            return this._defaultResolution;
        }
        set
        {
            if ((this._defaultResolution == value))
            {
                return;
            }
            this._defaultResolution = value;
            this.OnNotifyPropertyChanged(nameof(DefaultResolution));
        }
    }

    private int _defaultPitch = ((int)(1));

    /// <summary>
    /// Gets or sets the DefaultPitch property value.
    /// </summary>
    public int DefaultPitch
    {
        get
        {
            return this._defaultPitch;
        }
        set
        {
            if ((this._defaultPitch == value))
            {
                return;
            }
            this._defaultPitch = value;
            this.OnNotifyPropertyChanged(nameof(DefaultPitch));
        }
    }

    private PdoTypeEntry _resolution;

    /// <summary>
    /// Gets or sets the Resolution property value.
    /// </summary>
    public PdoTypeEntry Resolution
    {
        get
        {
            return this._resolution;
        }
        set
        {
            // object.Equals handles null on either side, so assigning null over null raises no
            // event.
            if ((object.Equals(this._resolution, value)))
            {
                return;
            }
            this._resolution = value;
            this.OnNotifyPropertyChanged(nameof(Resolution));
        }
    }

    private PdoTypeEntry _mxPdoObjects;

    /// <summary>
    /// Gets or sets the MaxPdoObjects property value.
    /// </summary>
    public PdoTypeEntry MaxPdoObjects
    {
        get
        {
            return this._mxPdoObjects;
        }
        set
        {
            if ((object.Equals(this._mxPdoObjects, value)))
            {
                return;
            }
            this._mxPdoObjects = value;
            this.OnNotifyPropertyChanged(nameof(MaxPdoObjects));
        }
    }

    private KSPdoConfiguration _PdoConfiguration;

    /// <summary>
    /// Gets or sets the PdoConfiguration property value.
    /// </summary>
    public KSPdoConfiguration PdoConfiguration
    {
        get
        {
            return this._PdoConfiguration;
        }
        set
        {
            if ((object.Equals(this._PdoConfiguration, value)))
            {
                return;
            }
            this._PdoConfiguration = value;
            this.OnNotifyPropertyChanged(nameof(PdoConfiguration));
        }
    }

    /// <summary>
    /// Because of the XmlElement attribute, items are written as repeated RxPdo elements with no
    /// wrapper. Replacing the collection notifies; editing it in place does not raise this event.
    /// </summary>
    private ObservableCollection<KSPdoType> _rxPdo;

    /// <summary>
    /// Gets or sets the RxPdo property value.
    /// </summary>
    [XmlElement(IsNullable = true)]
    public ObservableCollection<KSPdoType> RxPdo
    {
        get
        {
            return this._rxPdo;
        }
        set
        {
            if ((object.Equals(this._rxPdo, value)))
            {
                return;
            }
            this._rxPdo = value;
            this.OnNotifyPropertyChanged(nameof(RxPdo));
        }
    }

    /// <summary>
    /// Items are written as repeated TxPdo elements with no wrapper. Replacing the collection
    /// notifies; editing it in place does not raise this event.
    /// </summary>
    private ObservableCollection<KSPdoType> _txPdo;

    /// <summary>
    /// Gets or sets the TxPdo property value.
    /// </summary>
    [XmlElement(IsNullable = true)]
    public ObservableCollection<KSPdoType> TxPdo
    {
        get
        {
            return this._txPdo;
        }
        set
        {
            if ((object.Equals(this._txPdo, value)))
            {
                return;
            }
            this._txPdo = value;
            this.OnNotifyPropertyChanged(nameof(TxPdo));
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
    {
        var handler = PropertyChanged;
        if ((handler != null))
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
}

namespace ESI42
{/// Device Module Class Ident
/// <summary>
/// All strings start null and VendorId starts at 0. String setters compare ordinally, so a change
/// in letter case alone still notifies.
/// </summary>
[Serializable()][AddINotifyPropertyChangedInterface]
public class ModuleClass : INotifyPropertyChanged
{
    public ModuleClass()
    {
    }

    private string _class;

    /// <summary>
    /// Gets or sets the Class property value.
    /// </summary>
    public string Class
    {
        get
        {
            return this._class;
        }
        set
        {
            // An ordinal comparison means a null Class and an empty one count as different values,
            // so switching between them notifies.
            if (string.Equals(this._class, value, StringComparison.Ordinal))
            {
                return;
            }
            this._class = value;
            this.OnNotifyPropertyChanged(nameof(Class));
        }
    }

    private string _image16x14;

    /// <summary>
    /// Gets or sets the Image16x14 property value.
    /// </summary>
    public string Image16x14
    {
        get
        {
            return this._image16x14;
        }
        set
        {
            if (string.Equals(this._image16x14, value, StringComparison.Ordinal))
            {
                return;
            }
            this._image16x14 = value;
            this.OnNotifyPropertyChanged(nameof(Image16x14));
        }
    }

    private string _imageData16x14;

    /// <summary>
    /// Gets or sets the ImageData16x14 property value.
    /// </summary>
    public string ImageData16x14
    {
        get
        {
            return this._imageData16x14;
        }
        set
        {
            if (string.Equals(this._imageData16x14, value, StringComparison.Ordinal))
            {
                return;
            }
            this._imageData16x14 = value;
            this.OnNotifyPropertyChanged(nameof(ImageData16x14));
        }
    }

    private string _imageFile16x14;

    /// <summary>
    /// Gets or sets the ImageFile16x14 property value.
    /// </summary>
    public string ImageFile16x14
    {
        get
        {
            return this._imageFile16x14;
        }
        set
        {
            if (string.Equals(this._imageFile16x14, value, StringComparison.Ordinal))
            {
                return;
            }
            this._imageFile16x14 = value;
            this.OnNotifyPropertyChanged(nameof(ImageFile16x14));
        }
    }

    private string _name;

    /// <summary>
    /// Gets or sets the Name property value.
    /// </summary>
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
            this.OnNotifyPropertyChanged(nameof(Name));
        }
    }

    private uint _vendorId;

    /// <summary>
    /// Gets or sets the VendorId property value.
    /// </summary>
    public uint VendorId
    {
        get
        {
            return this._vendorId;
        }
        set
        {
            if ((this._vendorId == value))
            {
                return;
            }
            this._vendorId = value;
            this.OnNotifyPropertyChanged(nameof(VendorId));
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
    {
        var handler = PropertyChanged;
        if ((handler != null))
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/// Device Module Ident
[Serializable()][AddINotifyPropertyChangedInterface]
public class ModuleIdent : INotifyPropertyChanged
{
    public ModuleIdent()
    {
    }
    /// <summary>
    /// Default is written as an XML attribute on the ModuleIdent element, while Ident is written as
    /// a child element. Both start at 0.
    /// </summary>
    private uint _default;

    /// <summary>
    /// Gets or sets the Default property value.
    /// </summary>
[XmlAttribute] 
    public uint Default
    {
        get
        {
            return this._default;
        }
        set
        {
            if ((this._default == value))
            {
                return;
            }
            this._default = value;
            this.OnNotifyPropertyChanged(nameof(Default));
        }
    }

    private uint _ident;

    /// <summary>
    /// Gets or sets the Ident property value.
    /// </summary>
    public uint Ident
    {
        get
        {
            return this._ident;
        }
        set
        {
            if ((this._ident == value))
            {
                return;
            }
            this._ident = value;
            this.OnNotifyPropertyChanged(nameof(Ident));
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
    {
        var handler = PropertyChanged;
        if ((handler != null))
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
}
