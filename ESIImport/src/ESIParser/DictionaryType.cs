/*
 * Bundles three dictionary sections, data types, objects and unit types, each a wrapper object
 * holding its own observable list. Setting a section stores it and raises PropertyChanged with
 * that section's name.
 */
namespace ESIParser
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Xml.Serialization;

    [Serializable()]
    public class DictionaryType : INotifyPropertyChanged
    {

        /// <summary>
        /// All three sections start null, so a reader walking DataTypes.DataType must check both
        /// the section and its list.
        /// </summary>
        private DictionaryTypeDataTypes _dataTypes;

        private DictionaryTypeObjects _objects;

        private DictionaryTypeUnitTypes _unitTypes;

        public DictionaryTypeDataTypes DataTypes
        {
            get
            {
                return this._dataTypes;
            }
            set
            {
                this._dataTypes = value;
                OnNotifyPropertyChanged("DataTypes");
            }
        }

        public DictionaryTypeObjects Objects
        {
            get
            {
                return this._objects;
            }
            set
            {
                this._objects = value;
                OnNotifyPropertyChanged("Objects");
            }
        }

        public DictionaryTypeUnitTypes UnitTypes
        {
            get
            {
                return this._unitTypes;
            }
            set
            {
                this._unitTypes = value;
                OnNotifyPropertyChanged("UnitTypes");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {

            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // The sender is this instance, so a handler shared by several objects can tell
                // them apart by sender as well as by property name.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
