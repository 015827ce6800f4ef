/*
 * Represents a single named property with a value and a description, all strings, each raising
 * PropertyChanged only when an ordinal comparison finds a difference. None of the three has an XML
 * marker, so each is written as a child element.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
#pragma warning disable 1591
// ReSharper disable InconsistentNaming

namespace ESIParser
{
    [System.SerializableAttribute()]
    public class PropertyType : INotifyPropertyChanged
    {
        private string _desc;

        private string _name;

        private string _value;

        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                if (string.Equals(_desc, value, StringComparison.Ordinal))
                    return;

                _desc = value;
                OnNotifyPropertyChanged(nameof(Desc));
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                OnNotifyPropertyChanged(nameof(Name));
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // The comparison is case-sensitive: changing "On" to "on" raises the event, while
                // assigning the same string again does not.
                if (string.Equals(_value, value, StringComparison.Ordinal))
                    return;

                _value = value;
                OnNotifyPropertyChanged(nameof(Value));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
#pragma warning restore 1591
