/*
 * Represents a device type element whose inner text is the Type string. Its attributes hold check
 * settings, module options and the product code, revision number and serial number. Those three
 * numbers are stored as uint and reach XML only through Text properties converted with ToHexText
 * and FromHexText, which write back through the numeric setters. Every setter returns early on an
 * unchanged value, so PropertyChanged is raised only for real changes. For the text-backed values
 * it is raised under the numeric property's name.
 */
using System;
using System.Xml.Serialization;
namespace ESI42
{
  [Serializable]
  public class DeviceTypeType : System.ComponentModel.INotifyPropertyChanged
  {
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Copying the delegate to a local keeps the null check and the call on one snapshot even if a
    /// subscriber detaches meanwhile. CallerMemberName supplies the setter's property name.
    /// </summary>
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      {
        var handler = PropertyChanged;
        if (handler != null)
          handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }

    private string _type;
    private string _checkProductCode;
    /// <summary>
    /// The Check attributes are kept as raw strings with no parsing or validation here.
    /// XmlSerializer omits each one while it is null and leaves it null when the attribute is
    /// absent.
    /// </summary>
    [XmlAttribute]
    public string CheckProductCode
    {
      get { return _checkProductCode; }
      set
      {
        if (string.Equals(_checkProductCode, value, StringComparison.Ordinal)) return;
        _checkProductCode = value;
        OnNotifyPropertyChanged();
      }
    }

    private string _checkRevisionNo;
    [XmlAttribute]
    public string CheckRevisionNo
    {
      get { return _checkRevisionNo; }
      set
      {
        if (string.Equals(_checkRevisionNo, value, StringComparison.Ordinal)) return;
        _checkRevisionNo = value;
        OnNotifyPropertyChanged();
      }
    }

    private string _checkSerialNo;
    [XmlAttribute]
    public string CheckSerialNo
    {
      get { return _checkSerialNo; }
      set
      {
        if (string.Equals(_checkSerialNo, value, StringComparison.Ordinal)) return;
        _checkSerialNo = value;
        OnNotifyPropertyChanged();
      }
    }

    private bool _downloadModuleList;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool DownloadModuleList
    {
      get { return _downloadModuleList; }
      set
      {
        if (_downloadModuleList == value) return;
        _downloadModuleList = value;
        OnNotifyPropertyChanged();
      }
    }

    private int _modulePdoGroup;
    /// <summary>
    /// Left out of the XML while 0, and a missing attribute reads back as 0.
    /// </summary>
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int ModulePdoGroup
    {
      get { return _modulePdoGroup; }
      set
      {
        if (_modulePdoGroup == value) return;
        _modulePdoGroup = value;
        OnNotifyPropertyChanged();
      }
    }

    private uint _productCode;
    [XmlIgnore]
    public uint ProductCode
    {
      get { return _productCode; }
      set
      {
        if (_productCode == value) return;
        _productCode = value;
        OnNotifyPropertyChanged();
      }
    }

    /// <summary>
    /// Text that formats identically to the current number returns before parsing. Other text is
    /// parsed and handed to ProductCode, which raises the event as ProductCode.
    /// </summary>
    [XmlAttribute("ProductCode")]
    public string ProductCodeText
    {
      get { return this.ProductCode.ToHexText(); }
      set
      {
        if (string.Equals(this.ProductCodeText, value, StringComparison.Ordinal)) return;
        this.ProductCode = value.FromHexText();
      }
    }

    private uint _revisionNo;
    [XmlIgnore]
    public uint RevisionNo
    {
      get { return _revisionNo; }
      set
      {
        if (_revisionNo == value) return;
        _revisionNo = value;
        OnNotifyPropertyChanged();
      }
    }

    [XmlAttribute("RevisionNo")]
    public string RevisionNoText
    {
      get { return this.RevisionNo.ToHexText(); }
      set
      {
        if (string.Equals(this.RevisionNoText, value, StringComparison.Ordinal)) return;
        this.RevisionNo = value.FromHexText();
      }
    }

    private uint _serialNo;
    [XmlIgnore]
    public uint SerialNo
    {
      get { return _serialNo; }
      set
      {
        if (_serialNo == value) return;
        _serialNo = value;
        OnNotifyPropertyChanged();
      }
    }

    /// <summary>
    /// Same conversion path as ProductCodeText, here feeding SerialNo.
    /// </summary>
    [XmlAttribute("SerialNo")]
    public string SerialNoText
    {
      get { return this.SerialNo.ToHexText(); }
      set
      {
        if (string.Equals(this.SerialNoText, value, StringComparison.Ordinal)) return;
        this.SerialNo = value.FromHexText();
      }
    }

    private bool _tcCfgModeSafeOp;
    [XmlAttribute]
    [System.ComponentModel.DefaultValue(false)]
    public bool TcCfgModeSafeOp
    {
      get { return _tcCfgModeSafeOp; }
      set
      {
        if (_tcCfgModeSafeOp == value) return;
        _tcCfgModeSafeOp = value;
        OnNotifyPropertyChanged();
      }
    }

    private string _tcSmClass;
    [XmlAttribute]
    public string TcSmClass
    {
      get { return _tcSmClass; }
      set
      {
        if (string.Equals(_tcSmClass, value, StringComparison.Ordinal)) return;
        _tcSmClass = value;
        OnNotifyPropertyChanged();
      }
    }

    /// <summary>
    /// Starts as true through the field initializer. With no DefaultValue attribute, XmlSerializer
    /// writes it whether true or false, and a missing attribute on reading leaves it true.
    /// </summary>
    private bool _useLrdLwr = true;
    [XmlAttribute]
    public bool UseLrdLwr
    {
      get { return _useLrdLwr; }
      set
      {
        if (_useLrdLwr == value) return;
        _useLrdLwr = value;
        OnNotifyPropertyChanged();
      }
    }

    /// <summary>
    /// XmlText binds the element's inner text to this property.
    /// </summary>
    [XmlText]
    public string Type
    {
      get { return _type; }
      set
      {
        if (string.Equals(_type, value, StringComparison.Ordinal)) return;
        _type = value;
        OnNotifyPropertyChanged();
      }
    }
  }
}
