/*
 * Holds the byte payload of a CoE init command as the element's text content, with an
 * AdaptAutomatically flag as an attribute. Data is the in-memory byte list and is hidden from the
 * serializer; DataText converts it to and from hex text through WriteHexBinary and ReadHexBinary.
 */
namespace ESI42 {
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class CoEInitCmdData : INotifyPropertyChanged
    {
        
        private ObservableCollection<byte> _data;
        
        private bool _adaptAutomatically;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool AdaptAutomatically
        {
            get
            {
                return this._adaptAutomatically;
            }
            set
            {
                if ((this._adaptAutomatically.Equals(value) != true))
                {
                    this._adaptAutomatically = value;
                    this.OnNotifyPropertyChanged("AdaptAutomatically");
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ObservableCollection<byte> Data
        {
            get
            {
                return this._data;
            }
            set
            {
                if ((object.Equals(this._data, value) != true))
                {
                    this._data = value;
                    this.OnNotifyPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// XmlText puts the converted string straight into the element body, next to the
        /// AdaptAutomatically attribute.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string DataText
        {
            get
            {
                return Data.WriteHexBinary();
            }
            set
            {
                // The current DataText is rebuilt for the comparison, so identical text is
                // skipped. Other text is parsed and assigned through Data, which raises an event
                // named Data rather than DataText.
                if ((string.Equals(this.DataText, value, System.StringComparison.Ordinal) != true))
                {
                    this.Data = value.ReadHexBinary();
                }
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The local copy stops a concurrent unsubscribe from nulling the delegate between the
            // test and the call.
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
