/*
 * Holds two integer timeouts, one for requests and one for responses, as bindable properties that
 * raise PropertyChanged only when a value changes.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class InfoTypeMailboxTimeout : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Both start at 0. No range is enforced, so negative values are stored as given, and this
        /// class fixes no unit.
        /// </summary>
        private int _RequestTimeout;
        private int _ResponseTimeout;

        public int RequestTimeout
        {
            get
            {
                return _RequestTimeout;
            }
            set
            {
                // Integer comparison: 100 after 100 does nothing, while 100 after 0 stores 100 and
                // raises "RequestTimeout".
                if ((this._RequestTimeout != value))
                {
                    _RequestTimeout = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("RequestTimeout");
                }
            }
        }
        public int ResponseTimeout
        {
            get
            {
                return _ResponseTimeout;
            }
            set
            {
                if ((this._ResponseTimeout != value))
                {
                    _ResponseTimeout = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("ResponseTimeout");
                }
            }
        }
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
