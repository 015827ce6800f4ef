/*
 * Describes a sub-device element. Its attributes give a previous device and port number as plain
 * integers, and a product code and revision number as text. That text is converted to and from
 * uint through ToESIHexText and FromESIHexText, and every setter notifies only on an actual
 * change.
 */
using System;
using System.Xml.Serialization;
namespace ESI42
{
  [Serializable]
  public class DeviceTypeSubDevice : System.ComponentModel.INotifyPropertyChanged
  {
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      {
        var handler = PropertyChanged;
        if (handler != null)
          handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }

    private string _subDevice;
    private int _previousDevice;
    /// <summary>
    /// Plain int attribute with no DefaultValue, so 0 is still written out; PreviousPortNo behaves
    /// the same.
    /// </summary>
    [XmlAttribute]
    public int PreviousDevice
    {
      get { return _previousDevice; }
      set
      {
        if (_previousDevice == value) return;
        _previousDevice = value;
        OnNotifyPropertyChanged();
      }
    }

    private int _previousPortNo;
    [XmlAttribute]
    public int PreviousPortNo
    {
      get { return _previousPortNo; }
      set
      {
        if (_previousPortNo == value) return;
        _previousPortNo = value;
        OnNotifyPropertyChanged();
      }
    }

    private uint _productCode;
    /// <summary>
    /// Excluded from XML; ProductCodeText carries the attribute and assigns this property, so its
    /// notifications name ProductCode. Unlike DeviceTypeType, this class uses the ESI-prefixed
    /// conversion pair.
    /// </summary>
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

    [XmlAttribute("ProductCode")]
    public string ProductCodeText
    {
      get { return this.ProductCode.ToESIHexText(); }
      set
      {
        if (string.Equals(this.ProductCodeText, value, StringComparison.Ordinal)) return;
        this.ProductCode = value.FromESIHexText();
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
      get { return this.RevisionNo.ToESIHexText(); }
      // An incoming string equal to the current formatted text is not parsed at all. Otherwise the
      // result of FromESIHexText goes through RevisionNo, whose own check drops unchanged numbers.
      set
      {
        if (string.Equals(this.RevisionNoText, value, StringComparison.Ordinal)) return;
        this.RevisionNo = value.FromESIHexText();
      }
    }

    /// <summary>
    /// Without an XML attribute this maps to a child element named SubDevice.
    /// </summary>
    public string SubDevice
    {
      get { return _subDevice; }
      set
      {
        if (string.Equals(_subDevice, value, StringComparison.Ordinal)) return;
        _subDevice = value;
        OnNotifyPropertyChanged();
      }
    }
  }
}
