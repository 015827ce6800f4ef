/*
 * Holds one port's string and integer settings as a change-notifying object. Each setter compares
 * the incoming value with its backing field, returns early when they match, and otherwise stores
 * the value and calls OnNotifyPropertyChanged with the property's name. PropertyChanged therefore
 * fires once per real change and never for a repeated assignment. No serialization attributes are
 * applied, so every public property keeps the serializer's default mapping.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser43
{
    [Serializable]
    public class Port : INotifyPropertyChanged
    {
        public String Connector
        {
            get { return _connector; }
            set
            {
                // Ordinal comparison treats two nulls as equal, so assigning null to an unset
                // Connector raises nothing. It treats case-only differences such as "a" and "A" as
                // a change, which stores the value and notifies.
                if (String.Equals(_connector, value, StringComparison.Ordinal))
                    return;
                _connector = value;
                OnNotifyPropertyChanged(nameof(Connector));
            }
        }
        private String _connector;
        public String Label
        {
            get { return _label; }
            set
            {
                if (String.Equals(_label, value, StringComparison.Ordinal))
                    return;
                _label = value;
                OnNotifyPropertyChanged(nameof(Label));
            }
        }
        private String _label;
        public Int32 PhysicalPhyAddr
        {
            get { return _physicalPhyAddr; }
            set
            {
                // The field starts at 0, so assigning 0 to a new Port raises no event, while
                // assigning 1 stores it and notifies once.
                if (_physicalPhyAddr == value)
                    return;
                _physicalPhyAddr = value;
                OnNotifyPropertyChanged(nameof(PhysicalPhyAddr));
            }
        }
        private Int32 _physicalPhyAddr;
        public Int32 RxDelay
        {
            get { return _rxDelay; }
            set
            {
                if (_rxDelay == value)
                    return;
                _rxDelay = value;
                OnNotifyPropertyChanged(nameof(RxDelay));
            }
        }
        private Int32 _rxDelay;
        public Int32 TxDelay
        {
            get { return _txDelay; }
            set
            {
                if (_txDelay == value)
                    return;
                _txDelay = value;
                OnNotifyPropertyChanged(nameof(TxDelay));
            }
        }
        private Int32 _txDelay;
        public String Type
        {
            get { return _type; }
            set
            {
                if (String.Equals(_type, value, StringComparison.Ordinal))
                    return;
                _type = value;
                OnNotifyPropertyChanged(nameof(Type));
            }
        }
        private String _type;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke does nothing when no handler is attached. Every setter
        /// passes nameof explicitly, so the CallerMemberName default only applies when a caller
        /// omits the argument.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] String propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
