/*
 * Wraps one observable list of ObjectType entries, the Objects level of DictionaryType, and raises
 * PropertyChanged when the list is swapped for another.
 */
namespace ESIParser
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Xml.Serialization;

    [Serializable()]
    public class DictionaryTypeObjects : INotifyPropertyChanged
    {

        private ObservableCollection<ObjectType> _object;

        /// <summary>
        /// Changes to items inside the list do not reach this class's PropertyChanged, so listeners
        /// must also subscribe to the collection's CollectionChanged.
        /// </summary>
        public ObservableCollection<ObjectType> Object
        {
            get
            {
                return this._object;
            }
            set
            {
                this._object = value;
                OnNotifyPropertyChanged("Object");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {

            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
