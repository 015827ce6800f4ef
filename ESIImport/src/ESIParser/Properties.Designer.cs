namespace ESIParser {

    [System.Serializable()]
    public class Properties : System.ComponentModel.INotifyPropertyChanged {

        private  System.Collections.ObjectModel.ObservableCollection<PropertyType> _property;

        public  System.Collections.ObjectModel.ObservableCollection<PropertyType> Property {
            get {
                return this._property;
            }
            set {
                this._property = value;
                this.OnNotifyPropertyChanged("Property");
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
