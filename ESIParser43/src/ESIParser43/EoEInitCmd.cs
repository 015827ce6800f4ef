/*
 * Holds one command entry as a bindable object: comment text, a byte payload, a transition string
 * and an integer type. Every setter compares the incoming value with the stored one and calls
 * OnNotifyPropertyChanged only on a real change, so reassigning the same value refreshes nothing.
 * XML never carries the bytes directly. DataText carries them as text, converting both ways
 * through XmlExtensions, and hands parsed input to the Data setter.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class EoEInitCmd : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private string _Comment;
        private System.Collections.ObjectModel.ObservableCollection<byte> _Data;
        private string _Transition;
        private int _Type;

        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                if ((string.Equals(_Comment, value, System.StringComparison.Ordinal) != true))
                {
                    _Comment = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Comment");
                }
            }
        }
        /// <summary>
        /// Kept out of XML because DataText is serialized under the same element name, Data.
        /// </summary>
        [XmlIgnore()]
        public System.Collections.ObjectModel.ObservableCollection<byte> Data
        {
            get
            {
                return _Data;
            }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check: a
                // new collection holding the same bytes still counts as a change.
                if ((object.Equals(this._Data, value) != true))
                {
                    this._Data = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Data");
                }
            }
        }
        [DatIgnore]
        [XmlElement("Data")]
        public string DataText
        {
            get
            {
                return XmlExtensions.WriteHexBinary(Data);
            }
            set
            {
                // Compared with the text rendered from the current bytes, so input that already
                // matches is not parsed again. A real change is stored through Data and raises
                // only the Data notification, never one for DataText.
                if ((string.Equals(DataText, value, System.StringComparison.Ordinal) != true))
                {
                    Data = XmlExtensions.ReadHexBinary(value);
                }
            }
        }
        public string Transition
        {
            get
            {
                return _Transition;
            }
            set
            {
                if ((string.Equals(_Transition, value, System.StringComparison.Ordinal) != true))
                {
                    _Transition = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Transition");
                }
            }
        }
        public int Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if ((this._Type != value))
                {
                    _Type = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Type");
                }
            }
        }
        /// <summary>
        /// The delegate is copied to a local so that the null check and the call use the same
        /// value, even if a handler is removed in between.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
