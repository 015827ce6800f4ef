namespace ESIParser {

    [System.Serializable()]
    public class PdoTypeEntryDataType : System.ComponentModel.INotifyPropertyChanged {

        private string _dScale;

        private string _swapData;

        private string _dataType;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DScale {
            get {
                return this._dScale;
            }
            set {
                this._dScale = value;
                this.OnNotifyPropertyChanged("DScale");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SwapData {
            get {
                return this._swapData;
            }
            set {
                this._swapData = value;
                this.OnNotifyPropertyChanged("SwapData");
            }
        }

        public string DataType {
            get {
                return this._dataType;
            }
            set {
                this._dataType = value;
                this.OnNotifyPropertyChanged("DataType");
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
