/*
 * Wraps a list of PropertyType entries as a change-notifying object. Replacing the whole list
 * raises PropertyChanged, while item edits surface only through the collection's own events.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace ESIParser43
{
    [Serializable]
    public class Properties : INotifyPropertyChanged
    {
        /// <summary>
        /// XmlElement on the collection writes each entry as a repeated Property element with no
        /// wrapper. Assigning the same collection instance again raises nothing because
        /// object.Equals matches it.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<PropertyType> Property
        {
            get { return _property; }
            set
            {
                if (Equals(_property, value))
                    return;
                _property = value;
                OnNotifyPropertyChanged(nameof(Property));
            }
        }
        private ObservableCollection<PropertyType> _property;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] String propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
