/*
 * Holds a single integer, EBusCurrent, as a bindable, serializable value that raises
 * PropertyChanged on every assignment.
 */
namespace ESIParser
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Xml.Serialization;


    [Serializable()]
    public class Electrical : INotifyPropertyChanged
    {

        /// <summary>
        /// Defaults to 0 and accepts any int, including negatives; this class enforces no unit or
        /// range.
        /// </summary>
        private int _eBusCurrent;

        public int EBusCurrent
        {
            get
            {
                return this._eBusCurrent;
            }
            set
            {
                this._eBusCurrent = value;
                OnNotifyPropertyChanged("EBusCurrent");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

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
