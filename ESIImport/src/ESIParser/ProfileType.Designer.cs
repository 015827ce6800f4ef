namespace ESIParser {

    [System.Serializable()]
    public class ProfileType : System.ComponentModel.INotifyPropertyChanged {

        private int _profileNo;

        private int _addInfo;

        private int _channelCount;

        private ProfileTypeChannelInfo _channelInfo;

        private string _diagFile;

        private  System.Collections.ObjectModel.ObservableCollection<DiagnosticsType> _diagMessages;

        private DictionaryType _dictionary;

        private string _dictionaryFile;

        private VendorSpecificType _vendorSpecific;

        public int ProfileNo {
            get {
                return this._profileNo;
            }
            set {
                this._profileNo = value;
                this.OnNotifyPropertyChanged("ProfileNo");
            }
        }

        public int AddInfo {
            get {
                return this._addInfo;
            }
            set {
                this._addInfo = value;
                this.OnNotifyPropertyChanged("AddInfo");
            }
        }

        public int ChannelCount {
            get {
                return this._channelCount;
            }
            set {
                this._channelCount = value;
                this.OnNotifyPropertyChanged("ChannelCount");
            }
        }

        public ProfileTypeChannelInfo ChannelInfo {
            get {
                return this._channelInfo;
            }
            set {
                this._channelInfo = value;
                this.OnNotifyPropertyChanged("ChannelInfo");
            }
        }

        public string DiagFile {
            get {
                return this._diagFile;
            }
            set {
                this._diagFile = value;
                this.OnNotifyPropertyChanged("DiagFile");
            }
        }

        public  System.Collections.ObjectModel.ObservableCollection<DiagnosticsType> DiagMessages {
            get {
                return this._diagMessages;
            }
            set {
                this._diagMessages = value;
                this.OnNotifyPropertyChanged("DiagMessages");
            }
        }

        public DictionaryType Dictionary {
            get {
                return this._dictionary;
            }
            set {
                this._dictionary = value;
                this.OnNotifyPropertyChanged("Dictionary");
            }
        }

        public string DictionaryFile {
            get {
                return this._dictionaryFile;
            }
            set {
                this._dictionaryFile = value;
                this.OnNotifyPropertyChanged("DictionaryFile");
            }
        }

        public VendorSpecificType VendorSpecific {
            get {
                return this._vendorSpecific;
            }
            set {
                this._vendorSpecific = value;
                this.OnNotifyPropertyChanged("VendorSpecific");
            }
        }
        
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName()] string propertyName = null) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
