/*
 * Holds one enumerated value with its display text and a comment; DiagnosticsType uses lists of
 * these for its reaction, reset, type and class codes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class EnumInfoType : INotifyPropertyChanged
    {
        private string _comment;
        private int _enum;
        private string _text;

        public string Comment
        {
            get { return _comment; }
            set
            {
                // Ordinal, case-sensitive match: changing only the letter case still counts as a
                // change and notifies.
                if (string.Equals(_comment, value, StringComparison.Ordinal)) return;
                _comment = value;
                OnNotifyPropertyChanged();
            }
        }

        public int Enum
        {
            get { return _enum; }
            set
            {
                // Enum compares by integer value; for example, setting 3 over 3 is ignored, while
                // 3 to 4 notifies with the name Enum.
                if (_enum == value) return;
                _enum = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal)) return;
                _text = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName=null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
