/*
 * Describes an EEPROM image: its byte size, raw byte blocks for boot strap, config and data, a
 * list of categories and vendor-specific content. Each byte block is kept twice. One copy is an
 * ObservableCollection<byte> that XML ignores; the other is a string twin that XmlSerializer
 * writes under the collection's element name, converting through the WriteHexBinary and
 * ReadHexBinary extensions. Writing a text twin goes through the byte property's setter, so the
 * notification carries the byte property's name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class EepromType : INotifyPropertyChanged
    {
        private ObservableCollection<byte> _bootStrap;
        private int _byteSize;
        private ObservableCollection<EepromTypeCategory> _category;
        private ObservableCollection<byte> _configData;
        private ObservableCollection<byte> _data;
        private VendorSpecificType _vendorSpecific;
        
        [XmlIgnore]
        public ObservableCollection<byte> BootStrap
        {
            get { return _bootStrap; }
            set
            {
                if (Equals(_bootStrap, value)) return;
                _bootStrap = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(nameof(BootStrap))]
        [DatIgnore]
        public string BootStrapText
        {
            // Called as an extension method, so it runs even when BootStrap is null; what it
            // returns then depends on WriteHexBinary.
            get { return BootStrap.WriteHexBinary(); }
            set
            {
                // Compares against the current hex text before parsing, so reassigning the same
                // string keeps the existing collection instead of building a new one that would
                // notify.
                if (string.Equals(BootStrapText, value, StringComparison.Ordinal)) return;
                // The BootStrap setter raises PropertyChanged with the name BootStrap; no separate
                // event is raised for BootStrapText.
                BootStrap = value.ReadHexBinary();
            }
        }

        public int ByteSize
        {
            get { return _byteSize; }
            set
            {
                if (_byteSize == value) return;
                _byteSize = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(IsNullable = true)]
        public ObservableCollection<EepromTypeCategory> Category
        {
            get { return _category; }
            set
            {
                if (Equals(_category, value)) return;
                _category = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlIgnore]
        public ObservableCollection<byte> ConfigData
        {
            get { return _configData; }
            set
            {
                if (Equals(_configData, value)) return;
                _configData = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(nameof(ConfigData))]
        [DatIgnore]
        public string ConfigDataText
        {
            get { return ConfigData.WriteHexBinary(); }
            set
            {
                // Same pattern as BootStrapText: equal text is a no-op, otherwise ConfigData is
                // replaced and notifies under the name ConfigData.
                if (string.Equals(ConfigDataText, value, StringComparison.Ordinal)) return;
                ConfigData = value.ReadHexBinary();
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
                // The comparison reads the DataText getter, which converts the whole Data
                // collection, so every assignment costs one full hex conversion.
                if (string.Equals(DataText, value, StringComparison.Ordinal)) return;
                Data = value.ReadHexBinary();
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get { return _vendorSpecific; }
            set
            {
                if (Equals(_vendorSpecific, value)) return;
                _vendorSpecific = value;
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
