/*
 * Ties together the three parts of a dictionary, namely data types, objects and unit types, each
 * held in its own wrapper object, and adds a shortcut to the data-type list. Setters notify only
 * when a different instance is assigned.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class DictionaryType : INotifyPropertyChanged
    {
        private DictionaryTypeDataTypes _dataTypes;
        private DictionaryTypeObjects _objects;
        private DictionaryTypeUnitTypes _unitTypes;

        /// <summary>
        /// Replacing DataTypes also changes what DataTypeList returns, but only a DataTypes
        /// notification is raised; DataTypeList is computed on each read and never notifies by
        /// itself.
        /// </summary>
        public DictionaryTypeDataTypes DataTypes
        {
            get { return _dataTypes; }
            set
            {
                // Reference check, because the wrapper types do not override Equals.
                if (Equals(_dataTypes, value)) return;
                _dataTypes = value;
                OnNotifyPropertyChanged();
            }
        }

        public DictionaryTypeObjects Objects
        {
            get { return _objects; }
            set
            {
                if (Equals(_objects, value)) return;
                _objects = value;
                OnNotifyPropertyChanged();
            }
        }

        public DictionaryTypeUnitTypes UnitTypes
        {
            get { return _unitTypes; }
            set
            {
                if (Equals(_unitTypes, value)) return;
                _unitTypes = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The data types of the dictionary; null when it has none.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.ObjectModel.ObservableCollection<DataTypeType> DataTypeList => DataTypes?.DataType;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName=null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
