/*
 * Holds a diagnostic message as child elements: several texts, a numeric text id, a Flags object
 * and a list of CauseRemedy entries. Each setter notifies listeners only when it receives a
 * different value.
 */
using System;
using System.Xml.Serialization;
namespace ESI42
{
  [Serializable]
  public class DiagMessage : System.ComponentModel.INotifyPropertyChanged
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
    /// Public parameterless constructor, which XmlSerializer needs to create the object when
    /// reading.
    /// </summary>
    public DiagMessage() { }

    private System.Collections.ObjectModel.ObservableCollection<CauseRemedy> _causeRemedy;

    /// <summary>
    /// With XmlElement on the list, its items are written as repeated CauseRemedy elements directly
    /// under the message, with no wrapper. object.Equals compares collection references here, so
    /// only assigning a different collection instance raises PropertyChanged. Adding or removing
    /// items does not, so listeners need the collection's own CollectionChanged for that.
    /// </summary>
    [XmlElement(IsNullable = true)]
    public System.Collections.ObjectModel.ObservableCollection<CauseRemedy> CauseRemedy
    {
      get { return _causeRemedy; }
      set
      {
        if (object.Equals(_causeRemedy, value)) return;
        _causeRemedy = value;
        OnNotifyPropertyChanged();
      }
    }

    private string _description;
    public string Description
    {
      get { return _description; }
      set
      {
        if (string.Equals(_description, value, StringComparison.Ordinal)) return;
        _description = value;
        OnNotifyPropertyChanged();
      }
    }

    private DiagMessageFlags _flags;
    public DiagMessageFlags Flags
    {
      get { return _flags; }
      set
      {
        // DiagMessageFlags does not override Equals, so this is a reference check. A new instance
        // with identical values still notifies, and edits inside the current Flags raise nothing
        // on this object.
        if (object.Equals(_flags, value)) return;
        _flags = value;
        OnNotifyPropertyChanged();
      }
    }

    private string _hint;
    public string Hint
    {
      get { return _hint; }
      set
      {
        if (string.Equals(_hint, value, StringComparison.Ordinal)) return;
        _hint = value;
        OnNotifyPropertyChanged();
      }
    }

    private string _info;
    public string Info
    {
      get { return _info; }
      set
      {
        if (string.Equals(_info, value, StringComparison.Ordinal)) return;
        _info = value;
        OnNotifyPropertyChanged();
      }
    }

    private string _messageText;
    public string MessageText
    {
      get { return _messageText; }
      set
      {
        if (string.Equals(_messageText, value, StringComparison.Ordinal)) return;
        _messageText = value;
        OnNotifyPropertyChanged();
      }
    }

    private uint _textId;
    public uint TextId
    {
      get { return _textId; }
      set
      {
        if (_textId == value) return;
        _textId = value;
        OnNotifyPropertyChanged();
      }
    }
  }
}
