/*
 * Holds one EEPROM category: its number, its raw bytes with a hex text twin for XML, and other
 * payload forms as a string and two integers. The bytes follow the same split as in EepromType.
 * Data is ignored by XML, while DataText is written under the Data element and parsed back through
 * ReadHexBinary on load.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class EepromTypeCategory : INotifyPropertyChanged
    {
        private int _catNo;
        private ObservableCollection<byte> _data;
        private string _dataString;
        private int _dataUDINT;
        private int _dataUINT;

        public int CatNo
        {
            get { return _catNo; }
            set
            {
                // CatNo compares by value, so setting the same number twice raises nothing.
                if (_catNo == value) return;
                _catNo = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlIgnore]
        public ObservableCollection<byte> Data
        {
            get { return _data; }
            set
            {
                if (Equals(_data, value)) return;
                _data = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(nameof(Data))]
        [DatIgnore]
        public string DataText
        {
            get { return Data.WriteHexBinary(); }
            set
            {
                // Equal text skips parsing. Different text builds a new collection and assigns it
                // through Data, so listeners see a Data change, never a DataText one.
                if (string.Equals(DataText, value, StringComparison.Ordinal)) return;
                Data = value.ReadHexBinary();
            }
        }

        public string DataString
        {
            get { return _dataString; }
            set
            {
                if (string.Equals(_dataString, value, StringComparison.Ordinal)) return;
                _dataString = value;
                OnNotifyPropertyChanged();
            }
        }

        public int DataUDINT
        {
            get { return _dataUDINT; }
            set
            {
                // DataUDINT and DataUINT are stored independently; nothing here keeps them,
                // DataString or Data consistent with each other.
                if (_dataUDINT == value) return;
                _dataUDINT = value;
                OnNotifyPropertyChanged();
            }
        }

        public int DataUINT
        {
            get { return _dataUINT; }
            set
            {
                if (_dataUINT == value) return;
                _dataUINT = value;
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
