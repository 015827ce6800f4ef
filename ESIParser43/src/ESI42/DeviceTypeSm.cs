/*
 * Holds one XmlSerializer-mapped element: its text content is the Sm string, and its attributes
 * hold the flags, sizes, control byte and start address. Each change is reported through
 * INotifyPropertyChanged. Every setter compares with the stored value first and returns early, so
 * the event fires only on a real change. ControlByte and StartAddress are stored as uint for code.
 * They reach XML only through companion Text properties that convert with ToHexText and
 * FromHexText.
 */
using System;
using System.Xml.Serialization;
namespace ESI42
{
  [Serializable]
  public class DeviceTypeSm : System.ComponentModel.INotifyPropertyChanged
  {
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName makes the compiler pass the calling property's name, so each setter calls
    /// this with no argument. Copying the delegate to a local first means a subscriber detaching
    /// between the null check and the call cannot cause a null invocation.
    /// </summary>
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      {
        var handler = PropertyChanged;
        if (handler != null)
          handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }

    private string _sm;
    private uint _controlByte;
    /// <summary>
    /// Hidden from XmlSerializer. The XML attribute of the same name is bound to ControlByteText
    /// instead, so the value crosses XML only as text.
    /// </summary>
    [XmlIgnore]
    public uint ControlByte
    {
      get { return _controlByte; }
      set
      {
        if (_controlByte == value) return;
        _controlByte = value;
        OnNotifyPropertyChanged();
      }
    }

    /// <summary>
    /// Setting this parses through FromHexText and assigns ControlByte, so listeners get the change
    /// under the name ControlByte, never ControlByteText. The ordinal check skips parsing when the
    /// text matches the current formatting. Text that differs but parses to the current number
    /// still raises nothing, because ControlByte's own equality check stops it.
    /// </summary>
    [XmlAttribute("ControlByte")]
    public string ControlByteText
    {
      get { return this.ControlByte.ToHexText(); }
      set
      {
        if (string.Equals(this.ControlByteText, value, StringComparison.Ordinal)) return;
        this.ControlByte = value.FromHexText();
      }
    }

    private uint _defaultSize;
    [XmlAttribute]
    public uint DefaultSize
    {
      get { return _defaultSize; }
      set
      {
        if (_defaultSize == value) return;
        _defaultSize = value;
        OnNotifyPropertyChanged();
      }
    }

    private bool _dependOnInputState;
    /// <summary>
    /// With DefaultValue(false), XmlSerializer leaves the attribute out while the value is false,
    /// and a missing attribute leaves the field false on reading. The same holds for the other
    /// flags carrying this attribute.
    /// </summary>
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool DependOnInputState
    {
      get { return _dependOnInputState; }
      set
      {
        if (_dependOnInputState == value) return;
        _dependOnInputState = value;
        OnNotifyPropertyChanged();
      }
    }

    private uint _enable;
    [XmlAttribute]
    public uint Enable
    {
      get { return _enable; }
      set
      {
        if (_enable == value) return;
        _enable = value;
        OnNotifyPropertyChanged();
      }
    }

    private bool _fixedAssignment;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool FixedAssignment
    {
      get { return _fixedAssignment; }
      set
      {
        if (_fixedAssignment == value) return;
        _fixedAssignment = value;
        OnNotifyPropertyChanged();
      }
    }

    private bool _frameRepeatSupport;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool FrameRepeatSupport
    {
      get { return _frameRepeatSupport; }
      set
      {
        if (_frameRepeatSupport == value) return;
        _frameRepeatSupport = value;
        OnNotifyPropertyChanged();
      }
    }

    private uint _maxSize;
    [XmlAttribute]
    public uint MaxSize
    {
      get { return _maxSize; }
      set
      {
        if (_maxSize == value) return;
        _maxSize = value;
        OnNotifyPropertyChanged();
      }
    }

    private uint _minSize;
    [XmlAttribute]
    public uint MinSize
    {
      get { return _minSize; }
      set
      {
        if (_minSize == value) return;
        _minSize = value;
        OnNotifyPropertyChanged();
      }
    }

    private uint _oneByteMode;
    /// <summary>
    /// Omitted from the output while it is 0, whereas DefaultSize, Enable, MaxSize and MinSize have
    /// no DefaultValue and are written even when 0.
    /// </summary>
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public uint OneByteMode
    {
      get { return _oneByteMode; }
      set
      {
        if (_oneByteMode == value) return;
        _oneByteMode = value;
        OnNotifyPropertyChanged();
      }
    }

    private bool _opOnly;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool OpOnly
    {
      get { return _opOnly; }
      set
      {
        if (_opOnly == value) return;
        _opOnly = value;
        OnNotifyPropertyChanged();
      }
    }

    private bool _separateFrame;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool SeparateFrame
    {
      get { return _separateFrame; }
      set
      {
        if (_separateFrame == value) return;
        _separateFrame = value;
        OnNotifyPropertyChanged();
      }
    }

    private bool _separateSu;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool SeparateSu
    {
      get { return _separateSu; }
      set
      {
        if (_separateSu == value) return;
        _separateSu = value;
        OnNotifyPropertyChanged();
      }
    }

    private uint _startAddress;
    /// <summary>
    /// Same split as ControlByte: StartAddressText carries the XML attribute and routes writes back
    /// here, so notifications name StartAddress.
    /// </summary>
    [XmlIgnore]
    public uint StartAddress
    {
      get { return _startAddress; }
      set
      {
        if (_startAddress == value) return;
        _startAddress = value;
        OnNotifyPropertyChanged();
      }
    }

    [XmlAttribute("StartAddress")]
    public string StartAddressText
    {
      get { return this.StartAddress.ToHexText(); }
      set
      {
        if (string.Equals(this.StartAddressText, value, StringComparison.Ordinal)) return;
        this.StartAddress = value.FromHexText();
      }
    }

    private bool _virtual;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool Virtual
    {
      get { return _virtual; }
      set
      {
        if (_virtual == value) return;
        _virtual = value;
        OnNotifyPropertyChanged();
      }
    }

    private bool _watchdog;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool Watchdog
    {
      get { return _watchdog; }
      set
      {
        if (_watchdog == value) return;
        _watchdog = value;
        OnNotifyPropertyChanged();
      }
    }

    /// <summary>
    /// XmlText maps the element's inner text to this property rather than to an attribute or child
    /// element. The comparison is ordinal, so a change in letter case alone counts as a change.
    /// </summary>
    [XmlText]
    public string Sm
    {
      get { return _sm; }
      set
      {
        if (string.Equals(_sm, value, StringComparison.Ordinal)) return;
        _sm = value;
        OnNotifyPropertyChanged();
      }
    }
  }
}
