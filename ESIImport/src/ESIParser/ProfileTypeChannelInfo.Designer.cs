namespace ESIParser {

    [System.Serializable()]
    public class ProfileTypeChannelInfo : System.ComponentModel.INotifyPropertyChanged {

        private bool _overwrittenByModule;

        private int _addInfo;

        private string _displayName;

        private int _profileNo;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OverwrittenByModule {
            get {
                return this._overwrittenByModule;
            }
            set {
                this._overwrittenByModule = value;
                this.OnNotifyPropertyChanged("OverwrittenByModule");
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

        public string DisplayName {
            get {
                return this._displayName;
            }
            set {
                this._displayName = value;
                this.OnNotifyPropertyChanged("DisplayName");
            }
        }

        public int ProfileNo {
            get {
                return this._profileNo;
            }
            set {
                this._profileNo = value;
                this.OnNotifyPropertyChanged("ProfileNo");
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
