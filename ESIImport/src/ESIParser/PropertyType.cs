/*
 * Holds one named entry with a description and a value, all as strings, any of which may be null.
 * Each assignment stores the text and raises PropertyChanged with the property's name, even when
 * the text is unchanged.
 */
namespace ESIParser {
    
    
    [System.Serializable()]
    public class PropertyType : System.ComponentModel.INotifyPropertyChanged {
        
        private string _desc;
        
        private string _name;
        
        /// <summary>
        /// The this prefix in the Value setter is what separates this field from the setter's value
        /// keyword.
        /// </summary>
        private string _value;
        
        public string Desc {
            get {
                return this._desc;
            }
            set {
                this._desc = value;
                this.OnNotifyPropertyChanged("Desc");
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
        
        public string Value {
            get {
                return this._value;
            }
            set {
                // The left side is the field and the right side is the incoming argument; without
                // the this prefix the assignment would not reach the field.
                this._value = value;
                this.OnNotifyPropertyChanged("Value");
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
                // Handlers are called synchronously on the thread that set the property.
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
