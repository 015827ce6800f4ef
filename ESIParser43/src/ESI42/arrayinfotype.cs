/*
 * Describes an array by its element count and lower bound. Both values are written as child
 * elements, and each setter raises PropertyChanged only when the number actually differs. For
 * example, a two-element array starting at index 1 has Elements 2 and LBound 1.
 */
namespace ESI42 {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable]
    public class ArrayInfoType : INotifyPropertyChanged {
        
        private int _elements;
        
        private int _lBound;
        
        public int Elements
        {
            get
            {
                return this._elements;
            }
            set
            {
                // int.Equals compares values, so setting Elements to its current count does
                // nothing and bound listeners see no event.
                if ((this._elements.Equals(value) != true))
                {
                    this._elements = value;
                    this.OnNotifyPropertyChanged("Elements");
                }
            }
        }
        
        public int LBound
        {
            get
            {
                return this._lBound;
            }
            set
            {
                if ((this._lBound.Equals(value) != true))
                {
                    this._lBound = value;
                    this.OnNotifyPropertyChanged("LBound");
                }
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The local copy guards against the handler list changing between the check and the
            // invocation.
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
