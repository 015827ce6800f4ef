/*
 * Holds a sync cycle time value and its Factor for XML binding, raising PropertyChanged when
 * either changes. Factor is written as an XML attribute and CycleTimeSync1 as a child element;
 * both setters compare first, so assigning the current value raises nothing.
 */
namespace ESI42 {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
            
    [Serializable()]
    public class CycleTimeSync1Class : INotifyPropertyChanged {
        
        private int _cycleTimeSync1;

        private int _factor;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Factor {
            get {
                return this._factor;
            }
            set {
                if ((this._factor.Equals(value) != true)) {
                    this._factor = value;
                    this.OnNotifyPropertyChanged("Factor");
                }
            }
        }
        
        public int CycleTimeSync1 {
            get {
                return this._cycleTimeSync1;
            }
            set {
                if ((this._cycleTimeSync1.Equals(value) != true)) {
                    this._cycleTimeSync1 = value;
                    this.OnNotifyPropertyChanged("CycleTimeSync1");
                }
            }
        }

        /// <summary>
        /// The attribute targets the backing delegate field, so runtime serialization of this
        /// [Serializable] type leaves out whatever handlers are subscribed.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means a handler removed between the null test and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
