/*
 * Describes EEPROM contents as byte lists for boot strap, configuration and general data, a
 * declared byte size, a list of categories and a vendor-specific part. Every property setter
 * replaces the stored value and raises PropertyChanged with the property's name. Edits inside the
 * byte lists are reported only through each ObservableCollection's own events.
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
    public class EepromType : INotifyPropertyChanged
    {

        /// <summary>
        /// Each byte list is separate; nothing here keeps their lengths in step with ByteSize or
        /// with each other.
        /// </summary>
        private ObservableCollection<byte> _bootStrap;

        /// <summary>
        /// Stored as a signed int with no range check, so negative or oversized values are accepted
        /// as given.
        /// </summary>
        private int _byteSize;

        /// <summary>
        /// Each EepromTypeCategory carries its own number and payload, and duplicate CatNo values
        /// are not rejected here.
        /// </summary>
        private ObservableCollection<EepromTypeCategory> _category;

        private ObservableCollection<byte> _configData;

        private ObservableCollection<byte> _data;

        /// <summary>
        /// Null until set, like the list fields.
        /// </summary>
        private VendorSpecificType _vendorSpecific;

        public ObservableCollection<byte> BootStrap
        {
            get
            {
                return this._bootStrap;
            }
            set
            {
                this._bootStrap = value;
                OnNotifyPropertyChanged("BootStrap");
            }
        }

        public int ByteSize
        {
            get
            {
                return this._byteSize;
            }
            set
            {
                this._byteSize = value;
                OnNotifyPropertyChanged("ByteSize");
            }
        }

        public ObservableCollection<EepromTypeCategory> Category
        {
            get
            {
                return this._category;
            }
            set
            {
                this._category = value;
                OnNotifyPropertyChanged("Category");
            }
        }

        public ObservableCollection<byte> ConfigData
        {
            get
            {
                return this._configData;
            }
            set
            {
                this._configData = value;
                OnNotifyPropertyChanged("ConfigData");
            }
        }

        public ObservableCollection<byte> Data
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
                OnNotifyPropertyChanged("Data");
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get
            {
                return this._vendorSpecific;
            }
            set
            {
                this._vendorSpecific = value;
                OnNotifyPropertyChanged("VendorSpecific");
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
