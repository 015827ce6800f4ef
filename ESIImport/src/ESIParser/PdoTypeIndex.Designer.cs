namespace ESIParser {

    [System.Serializable()]
    public class PdoTypeIndex : System.ComponentModel.INotifyPropertyChanged {

        private uint _index;

        private bool _dependOnSlot;

        private bool _dependOnSlotGroup;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlot {
            get {
                return this._dependOnSlot;
            }
            set {
                this._dependOnSlot = value;
                this.OnNotifyPropertyChanged("DependOnSlot");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlotGroup {
            get {
                return this._dependOnSlotGroup;
            }
            set {
                this._dependOnSlotGroup = value;
                this.OnNotifyPropertyChanged("DependOnSlotGroup");
            }
        }

        public uint Index {
            get {
                return this._index;
            }
            set {
                this._index = value;
                this.OnNotifyPropertyChanged("Index");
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
