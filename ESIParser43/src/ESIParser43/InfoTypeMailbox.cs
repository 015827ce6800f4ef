/*
 * Wraps a single InfoTypeMailboxTimeout object as a bindable property, adding one nesting level
 * between InfoType and the two timeout values.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class InfoTypeMailbox : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private InfoTypeMailboxTimeout _Timeout;

        public InfoTypeMailboxTimeout Timeout
        {
            get
            {
                return _Timeout;
            }
            set
            {
                // Starts as null and is never created here, so callers reaching RequestTimeout or
                // ResponseTimeout through it must check for null first.
                if ((object.Equals(this._Timeout, value) != true))
                {
                    _Timeout = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Timeout");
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
