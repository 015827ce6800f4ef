/*
 * Pairs a cause text with its remedy text under an Idx key, which is written as an XML attribute,
 * while Cause and Remedy are written as child elements. All three are strings compared ordinally
 * in their setters. PropertyChanged therefore fires only for a case-sensitive change, and a null
 * value replaced by null is treated as unchanged.
 */
namespace ESI42 {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class CauseRemedy : INotifyPropertyChanged
    {
        
        private string _idx;

        private string _cause;
        
        private string _remedy;
        
        /// <summary>
        /// Idx stays a string, so the value is carried as written, with no numeric parsing or range
        /// checks.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Idx
        {
            get
            {
                return this._idx;
            }
            set
            {
                if ((string.Equals(this._idx, value, System.StringComparison.Ordinal) != true))
                {
                    this._idx = value;
                    this.OnNotifyPropertyChanged("Idx");
                }
            }
        }
        
        public string Cause
        {
            get
            {
                return this._cause;
            }
            set
            {
                if ((string.Equals(this._cause, value, System.StringComparison.Ordinal) != true))
                {
                    this._cause = value;
                    this.OnNotifyPropertyChanged("Cause");
                }
            }
        }
        
        public string Remedy
        {
            get
            {
                return this._remedy;
            }
            set
            {
                if ((string.Equals(this._remedy, value, System.StringComparison.Ordinal) != true))
                {
                    this._remedy = value;
                    this.OnNotifyPropertyChanged("Remedy");
                }
            }
        }

        /// <summary>
        /// NonSerialized on the field keeps subscribers out of any runtime serialization stream.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Snapshotting the delegate means an unsubscribe racing with this call cannot null it
            // between the test and the invoke.
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
