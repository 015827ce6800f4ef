/*
 * Models an element carrying four boolean attributes and an Su value, raising PropertyChanged only
 * when a setter receives a value different from the stored one.
 */
using System;
using System.Xml.Serialization;
namespace ESI42
{
  [Serializable]
  public class DeviceTypeSu : System.ComponentModel.INotifyPropertyChanged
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

    private bool _dependOnInputState;
    /// <summary>
    /// Unlike the matching flags on DeviceTypeSm, none of these booleans has DefaultValue, so
    /// XmlSerializer writes each attribute even when it is false.
    /// </summary>
    [XmlAttribute]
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

    private bool _frameRepeatSupport;
    [XmlAttribute]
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

    private bool _separateFrame;
    [XmlAttribute]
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

    private string _su;
    /// <summary>
    /// With no XML attribute, XmlSerializer maps Su to a child element named Su, not to the
    /// element's text content.
    /// </summary>
    public string Su
    {
      get { return _su; }
      set
      {
        if (string.Equals(_su, value, StringComparison.Ordinal)) return;
        _su = value;
        OnNotifyPropertyChanged();
      }
    }
  }
}
