/*
 * Pairs a name with an unsigned module identifier as a change-notifying object. Each setter
 * returns early on an equal value and otherwise stores it and raises PropertyChanged with the
 * property's name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser43
{
    [Serializable]
    public class SlotSelections : INotifyPropertyChanged
    {
        public UInt32 ModuleIdent
        {
            get { return _moduleIdent; }
            set
            {
                // The field starts at 0, so assigning 0 to a new instance raises no event.
                if (_moduleIdent == value)
                    return;
                _moduleIdent = value;
                OnNotifyPropertyChanged(nameof(ModuleIdent));
            }
        }
        private UInt32 _moduleIdent;
        public String Name
        {
            get { return _name; }
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal))
                    return;
                _name = value;
                OnNotifyPropertyChanged(nameof(Name));
            }
        }
        private String _name;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
