/*
 * Holds the flag values of a diagnostic message, a class string plus integer reaction, reset and
 * type codes, and raises PropertyChanged for each only when an assignment actually changes it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class DiagMessageFlags : INotifyPropertyChanged
    {
        private string _diagClass;
        private int _diagReaction;
        private int _diagReset;
        private int _diagType;

        public string DiagClass
        {
            get { return _diagClass; }
            set
            {
                if (string.Equals(_diagClass, value, StringComparison.Ordinal)) return;
                _diagClass = value;
                OnNotifyPropertyChanged();
            }
        }

        public int DiagReaction
        {
            get { return _diagReaction; }
            set
            {
                // Integers compare by value, so writing the same number twice raises no event.
                if (_diagReaction == value) return;
                _diagReaction = value;
                OnNotifyPropertyChanged();
            }
        }

        public int DiagReset
        {
            get { return _diagReset; }
            set
            {
                if (_diagReset == value) return;
                _diagReset = value;
                OnNotifyPropertyChanged();
            }
        }

        public int DiagType
        {
            get { return _diagType; }
            set
            {
                if (_diagType == value) return;
                _diagType = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling setter's name, for example
        /// DiagReset, so setters pass no argument.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName=null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
