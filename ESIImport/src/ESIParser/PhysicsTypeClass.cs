namespace ESIParser {

    /// <summary>
    /// Each setter raises the event even when the value is unchanged. The literal name must match
    /// the property, because bound views refresh by that name.
    /// </summary>
    [System.Serializable()]
    public class PhysicsTypeClass : System.ComponentModel.INotifyPropertyChanged {

        private string _physics;

        public string Physics {
            get {
                return this._physics;
            }
            set {
                this._physics = value;
                this.OnNotifyPropertyChanged("Physics");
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
            // The event is null until a handler subscribes, so this check avoids calling a null
            // delegate.
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
