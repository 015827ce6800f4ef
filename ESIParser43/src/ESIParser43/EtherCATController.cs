/*
 * Holds three integer size and count values of a controller as a bindable object; each setter
 * stores and announces a value only when it differs from the stored one.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class EtherCATController : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private int _DpramSize;
        private int _FmmuCount;
        private int _SmCount;

        public int DpramSize
        {
            get
            {
                return _DpramSize;
            }
            set
            {
                // Plain integer comparison: setting 8 when the field already holds 8 leaves
                // everything untouched, while going from 8 to 9 stores 9 and raises
                // PropertyChanged with "DpramSize".
                if ((this._DpramSize != value))
                {
                    _DpramSize = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("DpramSize");
                }
            }
        }
        public int FmmuCount
        {
            get
            {
                return _FmmuCount;
            }
            set
            {
                if ((this._FmmuCount != value))
                {
                    _FmmuCount = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("FmmuCount");
                }
            }
        }
        public int SmCount
        {
            get
            {
                return _SmCount;
            }
            set
            {
                if ((this._SmCount != value))
                {
                    _SmCount = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("SmCount");
                }
            }
        }
        /// <summary>
        /// Callers pass the property name as a literal, so a renamed property needs its string
        /// changed too, or bindings watching the new name will not refresh. The handler is read
        /// once into a local before the null check.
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
