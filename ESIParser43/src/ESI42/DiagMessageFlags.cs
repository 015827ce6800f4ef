/*
 * Groups the class, reaction, reset and type settings of a diagnostic message as child elements,
 * notifying through PropertyChanged whenever a setter changes a stored value.
 */
using System;
using System.Xml.Serialization;
namespace ESI42
{
  [Serializable]
  public class DiagMessageFlags : System.ComponentModel.INotifyPropertyChanged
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

    public DiagMessageFlags() { }

    private string _diagClass;
    public string DiagClass
    {
      get { return _diagClass; }
      set
      {
        if (string.Equals(_diagClass, value, StringComparison.Ordinal)) return;
        _diagClass = value;
        OnNotifyPropertyChanged();
      }
    }

    private int _diagReaction;
    /// <summary>
    /// The three int settings start at 0 and have no DefaultValue, so XmlSerializer writes them
    /// even when 0; no range is enforced here.
    /// </summary>
    public int DiagReaction
    {
      get { return _diagReaction; }
      set
      {
        if (_diagReaction == value) return;
        _diagReaction = value;
        OnNotifyPropertyChanged();
      }
    }

    private int _diagReset;
    public int DiagReset
    {
      get { return _diagReset; }
      set
      {
        if (_diagReset == value) return;
        _diagReset = value;
        OnNotifyPropertyChanged();
      }
    }

    private int _diagType;
    public int DiagType
    {
      get { return _diagType; }
      set
      {
        if (_diagType == value) return;
        _diagType = value;
        OnNotifyPropertyChanged();
      }
    }
  }
}
