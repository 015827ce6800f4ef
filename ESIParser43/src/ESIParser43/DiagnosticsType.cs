/*
 * Groups the diagnostic data of a description: one DiagMessage plus lists of enumerated values for
 * reaction, reset, type and class, each value an EnumInfoType. All setters notify only on change.
 * The message and the collections are compared by reference, so only swapping in a different
 * instance counts. In-place edits of a list are reported by that list's own CollectionChanged, not
 * here.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DiagnosticsType : INotifyPropertyChanged
    {
        private DiagMessage _diagMessage;
        private ObservableCollection<EnumInfoType> _diagReaction;
        private ObservableCollection<EnumInfoType> _diagReset;
        private ObservableCollection<EnumInfoType> _diagType;
        private ObservableCollection<EnumInfoType> _diagClass;

        public DiagMessage DiagMessage
        {
            get { return _diagMessage; }
            set
            {
                // DiagMessage does not override Equals, so a separate message with identical
                // fields still replaces the stored one and notifies.
                if (Equals(_diagMessage, value)) return;
                _diagMessage = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Written as repeated DiagReaction elements directly under this type's element, with no
        /// wrapper element.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<EnumInfoType> DiagReaction
        {
            get { return _diagReaction; }
            set
            {
                if (Equals(_diagReaction, value)) return;
                _diagReaction = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(IsNullable = true)]
        public ObservableCollection<EnumInfoType> DiagReset
        {
            get { return _diagReset; }
            set
            {
                if (Equals(_diagReset, value)) return;
                _diagReset = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(IsNullable = true)]
        public ObservableCollection<EnumInfoType> DiagType
        {
            get { return _diagType; }
            set
            {
                if (Equals(_diagType, value)) return;
                _diagType = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Read from the description and kept in the XML form; the data file has no record for it.
        /// </summary>
        [DatIgnore]
        [XmlElement(IsNullable = true)]
        public ObservableCollection<EnumInfoType> DiagClass
        {
            get { return _diagClass; }
            set
            {
                if (Equals(_diagClass, value)) return;
                _diagClass = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a derived type can override it and see every change notification in one
        /// place.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName=null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
