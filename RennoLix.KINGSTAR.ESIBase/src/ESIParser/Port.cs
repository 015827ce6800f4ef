/*
 * Holds one port description as a data object that raises PropertyChanged whenever one of its six
 * properties gets a value different from the one it holds. Each setter compares first and returns
 * early on an equal value, so listeners see one event per real change and none for repeated
 * assignments. No property carries an XML marker, so XmlSerializer reads and writes every public
 * property as a child element.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
#pragma warning disable 1591
// ReSharper disable InconsistentNaming

namespace ESIParser
{
    [System.SerializableAttribute()]
    public class Port : INotifyPropertyChanged
    {
        private string _connector;

        private string _label;

        private int _physicalPhyAddr;

        private int _rxDelay;

        private int _txDelay;

        private string _type;

        public string Connector
        {
            get
            {
                return _connector;
            }
            set
            {
                // Ordinal comparison is case-sensitive and treats two nulls as equal, but null and
                // an empty string differ, so changing null to "" still raises the event.
                if (string.Equals(_connector, value, StringComparison.Ordinal))
                    return;

                _connector = value;
                OnNotifyPropertyChanged(nameof(Connector));
            }
        }

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                if (string.Equals(_label, value, StringComparison.Ordinal))
                    return;

                _label = value;
                OnNotifyPropertyChanged(nameof(Label));
            }
        }

        public int PhysicalPhyAddr
        {
            get
            {
                return _physicalPhyAddr;
            }
            set
            {
                // Ints compare with ==, so assigning 0 to a new instance raises nothing because
                // the field already defaults to 0.
                if (_physicalPhyAddr == value)
                    return;

                _physicalPhyAddr = value;
                OnNotifyPropertyChanged(nameof(PhysicalPhyAddr));
            }
        }

        public int RxDelay
        {
            get
            {
                return _rxDelay;
            }
            set
            {
                if (_rxDelay == value)
                    return;

                _rxDelay = value;
                OnNotifyPropertyChanged(nameof(RxDelay));
            }
        }

        public int TxDelay
        {
            get
            {
                return _txDelay;
            }
            set
            {
                if (_txDelay == value)
                    return;

                _txDelay = value;
                OnNotifyPropertyChanged(nameof(TxDelay));
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (string.Equals(_type, value, StringComparison.Ordinal))
                    return;

                _type = value;
                OnNotifyPropertyChanged(nameof(Type));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each setter passes nameof explicitly, so CallerMemberName only supplies the name when
        /// this is called with no argument from inside a member.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional reads the delegate once, and no event is raised when nothing is
            // subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
#pragma warning restore 1591
