/*
 * Holds timing data for one execution unit: two integer delays and a text type, each exposed as a
 * bindable property that raises PropertyChanged only when its value changes.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class ExecutionUnit : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private int _RxDelay;
        private int _TxDelay;
        private string _Type;

        public int RxDelay
        {
            get
            {
                return _RxDelay;
            }
            set
            {
                if ((this._RxDelay != value))
                {
                    _RxDelay = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("RxDelay");
                }
            }
        }
        public int TxDelay
        {
            get
            {
                return _TxDelay;
            }
            set
            {
                if ((this._TxDelay != value))
                {
                    _TxDelay = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("TxDelay");
                }
            }
        }
        /// <summary>
        /// Unlike the integer Type in EoEInitCmd, Type here is a string compared ordinally, so "A"
        /// and "a" are different values and count as a change; null after null raises nothing.
        /// </summary>
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if ((string.Equals(_Type, value, System.StringComparison.Ordinal) != true))
                {
                    _Type = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Type");
                }
            }
        }
        /// <summary>
        /// Reads PropertyChanged into a local once, so the check and the invocation see the same
        /// delegate; with no subscribers a change is stored silently.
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
