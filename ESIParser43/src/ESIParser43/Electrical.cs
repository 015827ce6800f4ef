/*
 * Holds one electrical value, the EBus current, as a bindable property that raises PropertyChanged
 * only when the number actually changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class Electrical : INotifyPropertyChanged
    {
        private int _eBusCurrent;

        public int EBusCurrent
        {
            get { return _eBusCurrent; }
            set
            {
                if (_eBusCurrent == value) return;
                _eBusCurrent = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies EBusCurrent as the name when this is called from that setter.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName=null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
