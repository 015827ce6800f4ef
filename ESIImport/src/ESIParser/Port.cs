/*
 * Holds one port record as plain settable values: connector, label, PHY address, receive and
 * transmit delays, and type. Each setter stores the new value and then raises PropertyChanged with
 * that property's name, so any listener bound to a Port hears about every change. No setter checks
 * or converts its value, and a setter fires the event even when the new value equals the old one.
 */
namespace ESIParser {

    [System.Serializable()]
    public class Port : System.ComponentModel.INotifyPropertyChanged {

        private string _connector;

        private string _label;

        /// <summary>
        /// Like the two delay fields below, this int is 0 until set, and any int is accepted.
        /// </summary>
        private int _physicalPhyAddr;

        private int _rxDelay;

        private int _txDelay;

        private string _type;

        public string Connector {
            get {
                return this._connector;
            }
            set {
                // The value is stored before the event is raised, so handlers that read Connector
                // inside PropertyChanged already see the new value.
                this._connector = value;
                this.OnNotifyPropertyChanged("Connector");
            }
        }

        public string Label {
            get {
                return this._label;
            }
            set {
                this._label = value;
                this.OnNotifyPropertyChanged("Label");
            }
        }

        public int PhysicalPhyAddr {
            get {
                return this._physicalPhyAddr;
            }
            set {
                this._physicalPhyAddr = value;
                this.OnNotifyPropertyChanged("PhysicalPhyAddr");
            }
        }

        public int RxDelay {
            get {
                return this._rxDelay;
            }
            set {
                this._rxDelay = value;
                this.OnNotifyPropertyChanged("RxDelay");
            }
        }

        public int TxDelay {
            get {
                return this._txDelay;
            }
            set {
                this._txDelay = value;
                this.OnNotifyPropertyChanged("TxDelay");
            }
        }

        public string Type {
            get {
                return this._type;
            }
            set {
                this._type = value;
                this.OnNotifyPropertyChanged("Type");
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
            // With no subscribers the event field is null, and invoking it would throw
            // NullReferenceException, so raising is skipped.
            if ((this.PropertyChanged != null)) {
                // The sender is this Port, and the name is the literal each setter passes.
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
