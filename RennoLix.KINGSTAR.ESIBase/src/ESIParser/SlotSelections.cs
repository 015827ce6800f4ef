/*
 * Pairs a module ident number with a name for a slot selection and raises PropertyChanged when
 * either changes. Both properties lack XML markers, so each is written as a child element.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
#pragma warning disable 1591
// ReSharper disable InconsistentNaming

namespace ESIParser
{
    [System.SerializableAttribute()]
    public class SlotSelections : INotifyPropertyChanged
    {
        private uint _moduleIdent;

        private string _name;

        public uint ModuleIdent
        {
            get
            {
                return _moduleIdent;
            }
            set
            {
                // The unsigned ident starts at 0, so assigning 0 to a fresh instance raises
                // nothing.
                if (_moduleIdent == value)
                    return;

                _moduleIdent = value;
                OnNotifyPropertyChanged(nameof(ModuleIdent));
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Case-sensitive ordinal check; null to "" counts as a change.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                OnNotifyPropertyChanged(nameof(Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
#pragma warning restore 1591
