/*
 * Holds three integer settings of a PDO group (Alignment, TxPdo and RxPdo) as a bindable object.
 * They carry no XML attributes, so XmlSerializer maps each one to a child element of the same
 * name.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class ModulePdoGroup : INotifyPropertyChanged
    {
        /// <summary>
        /// All three fields start at -1 rather than the int default of 0, so a new instance reports
        /// -1 for any setting not yet assigned.
        /// </summary>
        private int _alignment = -1;
        public int Alignment
        {
            get { return this._alignment; }
            set
            {
                // An assignment of the value already held returns here, so no event fires.
                if (_alignment == value)
                    return;

                this._alignment = value;
                OnNotifyPropertyChanged();
            }
        }

        private int _txPdo = -1;
        public int TxPdo
        {
            get { return this._txPdo; }
            set
            {
                if (_txPdo == value)
                    return;

                this._txPdo = value;
                OnNotifyPropertyChanged();
            }
        }

        private int _rxPdo = -1;
        public int RxPdo
        {
            get { return this._rxPdo; }
            set
            {
                if (_rxPdo == value)
                    return;

                this._rxPdo = value;
                OnNotifyPropertyChanged();
            }
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            // Handlers receive the name that CallerMemberName supplied, which is the calling
            // property.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
