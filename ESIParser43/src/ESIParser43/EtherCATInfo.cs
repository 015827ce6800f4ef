using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using ESIParser;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;


namespace ESIParser
{
    /// <summary>
    /// Root of a description file: version, vendor, descriptions and reference. IsKESI and FilePath
    /// are extra attributes used by this program.
    /// </summary>
    [Serializable]
    public class EtherCATInfo : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private string _Version;
        private VendorType _Vendor;
        private Description _Descriptions;
        private string _InfoReference;
        private string _FilePath;
        /// <summary>
        /// Starts true. XmlSerializer calls the constructor and then sets only the attributes
        /// present, so a file without IsKESI reads as true.
        /// </summary>
        private bool _IsKESI = true;

        public EtherCATInfo()
        {
        }

        /// <summary>
        /// The ?. chain hands null to ESIBase.Utils.Get when Descriptions, Devices or Device is
        /// missing, instead of throwing.
        /// </summary>
        public IEnumerable<DeviceType> Devices
        {
            get
            {
                return ESIBase.Utils.Get(Descriptions?.Devices?.Device);
            }
        }

        /// <summary>
        /// The database format version the description was read from; a freshly parsed one has the
        /// current version. Set by the data file reader, read by the migration.
        /// </summary>
        [DatIgnore]
        [XmlIgnore]
        public uint DBVersion { get; set; } = ESIBase.ESIDBIndex.DB_VERSION;

        [XmlIgnore]
        public string VendorName => Vendor?.Name ?? string.Empty;

        /// <summary>
        /// Throws when the description has no vendor.
        /// </summary>
        [XmlIgnore]
        public uint VendorId => Vendor.Id;

        /// <summary>
        /// Same null handling as Devices, over the module list.
        /// </summary>
        public IEnumerable<ModuleType> Modules
        {
            get
            {
                return ESIBase.Utils.Get(Descriptions?.Modules?.Module);
            }
        }

        [DatIgnore]
        [XmlAttribute()]
        public bool IsKESI
        {
            get
            {
                return _IsKESI;
            }
            set
            {
                // IsKESI and FilePath raise no PropertyChanged, so bound views do not refresh when
                // they change.
                if (_IsKESI == value) return;
                _IsKESI = value;
            }
        }

        /// <summary>
        /// ESI 파일이 시스템의 어디에서 유지되는 지를 확인하기 위해서 기록하는 정보. 실제 ESI 파일 내부에는 아님
        /// </summary>
        [DatIgnore]
        [XmlAttribute()]
        public string FilePath
        {
            get
            {
                return _FilePath;
            }
            set
            {
                if ((string.Equals(_FilePath, value, System.StringComparison.Ordinal) != true))
                {
                    _FilePath = value;
                }
            }
        }

        [XmlAttribute()]
        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                if ((string.Equals(_Version, value, System.StringComparison.Ordinal) != true))
                {
                    _Version = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Version");
                }
            }
        }
        public VendorType Vendor
        {
            get
            {
                return _Vendor;
            }
            set
            {
                if ((object.Equals(this._Vendor, value) != true))
                {
                    _Vendor = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Vendor");
                }
            }
        }
        public Description Descriptions
        {
            get
            {
                return _Descriptions;
            }
            set
            {
                if ((object.Equals(this._Descriptions, value) != true))
                {
                    _Descriptions = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Descriptions");
                }
            }
        }

        public string InfoReference
        {
            get
            {
                return _InfoReference;
            }
            set
            {
                if ((string.Equals(_InfoReference, value, System.StringComparison.Ordinal) != true))
                {
                    _InfoReference = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("InfoReference");
                }
            }
        }
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Create Descriptions, Devices, Device
        /// Descriptions 또는 Devices가 null을 경우에만 생성한다.
        /// </summary>
        public void CreateDeviceListIfNull()
        {
            // Each level is created before the next one is dereferenced. Existing objects are
            // kept, so a second call changes nothing. A new Descriptions goes through the setter
            // and notifies.
            if (this.Descriptions == null)
                this.Descriptions = new Description();
            if (this.Descriptions.Devices == null)
                this.Descriptions.Devices = new Devices();
            if (this.Descriptions.Devices.Device == null)
                this.Descriptions.Devices.Device = new ObservableCollection<DeviceType>();
        }
        /// <summary>
        /// Shares Descriptions with CreateDeviceListIfNull, so calling both in either order keeps a
        /// single Descriptions holding both lists.
        /// </summary>
        public void CreateModuleListIfNull()
        {
            if (this.Descriptions == null)
                this.Descriptions = new Description();
            if (this.Descriptions.Modules == null)
                this.Descriptions.Modules = new Modules();
            if (this.Descriptions.Modules.Module == null)
                this.Descriptions.Modules.Module = new ObservableCollection<ModuleType>();
        }
    }
}
