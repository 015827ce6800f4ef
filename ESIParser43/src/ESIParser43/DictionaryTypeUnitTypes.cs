/*
 * Wraps the list of UnitTypeType entries held under the dictionary's UnitTypes element and
 * notifies when the list instance changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DictionaryTypeUnitTypes : INotifyPropertyChanged
    {
        private ObservableCollection<UnitTypeType> _unitType;

        /// <summary>
        /// Items serialize as sibling UnitType elements. Adding or removing items shows only
        /// through the collection's own CollectionChanged, since this setter is not involved.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<UnitTypeType> UnitType
        {
            get { return _unitType; }
            set
            {
                if (Equals(_unitType, value)) return;
                _unitType = value;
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
