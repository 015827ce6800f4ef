/*
 * Wraps a list of name and value entries in one object so the whole list can be replaced and
 * listeners are told when that happens. Adding or removing entries raises the collection's own
 * events, not this class's PropertyChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
#pragma warning disable 1591
// ReSharper disable InconsistentNaming

namespace ESIParser
{
    [System.SerializableAttribute()]
    public class Properties : INotifyPropertyChanged
    {
        private ObservableCollection<PropertyType> _property;

        /// <summary>
        /// The collection starts as null; each entry is written as a repeated Property element with
        /// no wrapping list element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<PropertyType> Property
        {
            get
            {
                return _property;
            }
            set
            {
                if (Equals(_property, value))
                    return;

                _property = value;
                OnNotifyPropertyChanged(nameof(Property));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
#pragma warning restore 1591
