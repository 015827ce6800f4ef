/*
 * Holds four boolean flags, each mapped to an XML attribute and exposed as a bindable property
 * that raises PropertyChanged only when the flag flips. All four default to false both in memory
 * and in the serialized form, so an element with none of these attributes reads back with every
 * flag false.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class InfoTypeStateMachineBehavior : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private bool _StartToInit;
        private bool _StartToPreop;
        private bool _StartToSafeop;
        private bool _StartToSafeopNoSync;

        /// <summary>
        /// With DefaultValue(false), XmlSerializer omits the attribute while the value is false and
        /// writes it only when true; on reading, an absent attribute leaves the field at its
        /// initial false.
        /// </summary>
        [XmlAttribute()]
        [DefaultValue(false)]
        public bool StartToInit
        {
            get
            {
                return _StartToInit;
            }
            set
            {
                // Boolean inequality means only a flip notifies: setting true twice raises one
                // event, for the first assignment.
                if ((this._StartToInit != value))
                {
                    _StartToInit = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("StartToInit");
                }
            }
        }
        [XmlAttribute()]
        [DefaultValue(false)]
        public bool StartToPreop
        {
            get
            {
                return _StartToPreop;
            }
            set
            {
                if ((this._StartToPreop != value))
                {
                    _StartToPreop = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("StartToPreop");
                }
            }
        }
        [XmlAttribute()]
        [DefaultValue(false)]
        public bool StartToSafeop
        {
            get
            {
                return _StartToSafeop;
            }
            set
            {
                if ((this._StartToSafeop != value))
                {
                    _StartToSafeop = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("StartToSafeop");
                }
            }
        }
        [XmlAttribute()]
        [DefaultValue(false)]
        public bool StartToSafeopNoSync
        {
            get
            {
                return _StartToSafeopNoSync;
            }
            set
            {
                if ((this._StartToSafeopNoSync != value))
                {
                    _StartToSafeopNoSync = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("StartToSafeopNoSync");
                }
            }
        }
        /// <summary>
        /// Each setter passes its own name as a literal string, so the event argument names exactly
        /// the flag that changed; the handler is copied to a local before the check.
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
