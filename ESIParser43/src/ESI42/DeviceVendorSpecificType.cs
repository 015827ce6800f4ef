/*
 * Wraps one VendorSpecific string that XmlSerializer maps to a child element, raising
 * PropertyChanged when an ordinal comparison shows the value changed.
 */
using System;
using System.Xml.Serialization;
namespace ESI42
{
  [Serializable]
  public class DeviceVendorSpecificType : System.ComponentModel.INotifyPropertyChanged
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
    /// <summary>
    /// Starts null; assigning null again, or an ordinally equal string, raises no event.
    /// </summary>
    private string _vendorSpecific;
    public string VendorSpecific
    {
      get { return _vendorSpecific; }
      set
      {
        if (string.Equals(_vendorSpecific, value, StringComparison.Ordinal)) return;
        _vendorSpecific = value;
        OnNotifyPropertyChanged();
      }
    }
  }
}
