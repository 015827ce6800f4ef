/*
 * Wraps the list of ObjectType entries held under the dictionary's Objects element.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DictionaryTypeObjects : INotifyPropertyChanged
    {
        private ObservableCollection<ObjectType> _object;

        /// <summary>
        /// Each item is written as its own Object element with no wrapper. The setter notifies only
        /// when a different list instance is assigned, not when items are added or removed.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<ObjectType> Object
        {
            get { return _object; }
            set
            {
                if (Equals(_object, value)) return;
                _object = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName=null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
