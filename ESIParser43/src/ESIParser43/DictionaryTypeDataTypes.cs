/*
 * Wraps the list of DataTypeType entries so that the dictionary's DataTypes element holds them as
 * repeated DataType children.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DictionaryTypeDataTypes : INotifyPropertyChanged
    {
        private ObservableCollection<DataTypeType> _dataType;

        /// <summary>
        /// Assigning the same list instance is ignored. A new list, even one with equal items,
        /// raises PropertyChanged for DataType, and DictionaryType.DataTypeList reads through this
        /// property.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<DataTypeType> DataType
        {
            get { return _dataType; }
            set
            {
                if (Equals(_dataType, value)) return;
                _dataType = value;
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
