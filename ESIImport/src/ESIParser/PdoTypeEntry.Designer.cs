namespace ESIParser {
    [System.Serializable()]
    public class PdoTypeEntry : System.ComponentModel.INotifyPropertyChanged {
        
        private int _bitLen;

        private string _comment;

        private PdoTypeEntryDataType _dataType;

        private PdoTypeIndex _index;

        private string _name;

        private uint _subIndex;

        public int BitLen {
            get {
                return this._bitLen;
            }
            set {
                this._bitLen = value;
                this.OnNotifyPropertyChanged("BitLen");
            }
        }

        public string Comment {
            get {
                return this._comment;
            }
            set {
                this._comment = value;
                this.OnNotifyPropertyChanged("Comment");
            }
        }

        public PdoTypeEntryDataType DataType {
            get {
                return this._dataType;
            }
            set {
                this._dataType = value;
                this.OnNotifyPropertyChanged("DataType");
            }
        }

        public PdoTypeIndex Index {
            get {
                return this._index;
            }
            set {
                this._index = value;
                this.OnNotifyPropertyChanged("Index");
            }
        }

        public string Name {
            get {
                return this._name;
            }
            set {
                this._name = value;
                this.OnNotifyPropertyChanged("Name");
            }
        }

        public uint SubIndex {
            get {
                return this._subIndex;
            }
            set {
                this._subIndex = value;
                this.OnNotifyPropertyChanged("SubIndex");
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
