/*
 * Keeps three int settings, Alignment, TxPdo and RxPdo, each starting at -1. Each setter ignores
 * an unchanged value and reports a change through PropertyChanged. With no XML attributes,
 * XmlSerializer writes them as child elements, including the -1 start value.
 */
namespace ESIParser43 {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    [Serializable]
    public class ModulePdoGroup : INotifyPropertyChanged
    {
        public int Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                if (_alignment == value)
                {
                    return;
                }
                _alignment = value;
                OnNotifyPropertyChanged(nameof(Alignment));
            }
        }

        public int TxPdo
        {
            get
            {
                return _txPdo;
            }
            set
            {
                if (_txPdo == value)
                {
                    return;
                }
                _txPdo = value;
                OnNotifyPropertyChanged(nameof(TxPdo));
            }
        }

        public int RxPdo
        {
            get
            {
                return _rxPdo;
            }
            set
            {
                if (_rxPdo == value)
                {
                    return;
                }
                _rxPdo = value;
                OnNotifyPropertyChanged(nameof(RxPdo));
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

        /// <summary>
        /// Starting at -1 rather than 0 lets callers tell a value that was never assigned from an
        /// explicit zero. The int type also admits other negative values, which nothing here
        /// rejects.
        /// </summary>
        private int _alignment = -1;
        private int _txPdo = -1;
        private int _rxPdo = -1;
    }
}
