/*
 * Wraps a single observable list of DataTypeType entries so that it forms its own nested level, as
 * under DictionaryType.DataTypes. It notifies listeners when the list reference is replaced.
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
    public class DictionaryTypeDataTypes : INotifyPropertyChanged
    {

        /// <summary>
        /// Null until set; the setter raises PropertyChanged even when it is given the same list or
        /// null.
        /// </summary>
        private ObservableCollection<DataTypeType> _dataType;

        public ObservableCollection<DataTypeType> DataType
        {
            get
            {
                return this._dataType;
            }
            set
            {
                this._dataType = value;
                OnNotifyPropertyChanged("DataType");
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
