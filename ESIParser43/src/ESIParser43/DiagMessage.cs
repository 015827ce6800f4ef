/*
 * Holds one diagnostic message as a bindable record that can be serialized to XML: its text id,
 * message text, description, hint, info, a flags object and a list of cause/remedy entries. Every
 * setter compares the new value with the stored one and returns early on a match. PropertyChanged
 * therefore fires only on a real change, and the compiler supplies the property name through
 * OnNotifyPropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DiagMessage : INotifyPropertyChanged
    {
        private ObservableCollection<CauseRemedy> _causeRemedy;
        private string _description;
        private DiagMessageFlags _flags;
        private string _hint;
        private string _info;
        private string _messageText;
        private uint _textId;

        /// <summary>
        /// XmlElement makes the serializer write each entry as a sibling CauseRemedy element with
        /// no wrapping element. The check is by reference, so assigning a new collection with equal
        /// contents still notifies, while editing the existing collection in place raises no
        /// PropertyChanged here.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<CauseRemedy> CauseRemedy
        {
            get { return _causeRemedy; }
            set
            {
                if (Equals(_causeRemedy, value)) return;
                _causeRemedy = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                // Ordinal comparison is case-sensitive and treats two nulls as equal, so "Text" to
                // "text" notifies but null to null does not.
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnNotifyPropertyChanged();
            }
        }

        public DiagMessageFlags Flags
        {
            get { return _flags; }
            set
            {
                // DiagMessageFlags does not override Equals, so this is a reference check: a
                // different flags object holding the same values still counts as a change.
                if (Equals(_flags, value)) return;
                _flags = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Hint
        {
            get { return _hint; }
            set
            {
                if (string.Equals(_hint, value, StringComparison.Ordinal)) return;
                _hint = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Info
        {
            get { return _info; }
            set
            {
                if (string.Equals(_info, value, StringComparison.Ordinal)) return;
                _info = value;
                OnNotifyPropertyChanged();
            }
        }

        public string MessageText
        {
            get { return _messageText; }
            set
            {
                if (string.Equals(_messageText, value, StringComparison.Ordinal)) return;
                _messageText = value;
                OnNotifyPropertyChanged();
            }
        }

        public uint TextId
        {
            get { return _textId; }
            set
            {
                if (_textId == value) return;
                _textId = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe on another thread between the
        /// null check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName=null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
