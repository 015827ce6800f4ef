/*
 * Models an XML element whose text is an access value, with optional read and write restriction
 * attributes, for use with XmlSerializer. Each setter skips a value ordinally equal to the current
 * one; otherwise it stores it and raises PropertyChanged, named via CallerMemberName.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;

namespace ESI42
{
    [SerializableAttribute()]
    public class AccessType : INotifyPropertyChanged
    {
        private string _access;
        private string _readRestrictions;
        private string _writeRestrictions;

        [XmlAttributeAttribute()]
        public string ReadRestrictions
        {
            get
            {
                return _readRestrictions;
            }
            set
            {
                // Ordinal, so a case-only difference counts as a change; two nulls are equal and
                // raise nothing.
                if (string.Equals(_readRestrictions, value, StringComparison.Ordinal))
                {
                    return;
                }
                _readRestrictions = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttributeAttribute()]
        public string WriteRestrictions
        {
            get
            {
                return _writeRestrictions;
            }
            set
            {
                if (string.Equals(_writeRestrictions, value, StringComparison.Ordinal))
                {
                    return;
                }
                _writeRestrictions = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Maps to the element's inner text, not an attribute.
        /// </summary>
        [XmlTextAttribute()]
        public string Access
        {
            get
            {
                return _access;
            }
            set
            {
                if (string.Equals(_access, value, StringComparison.Ordinal))
                {
                    return;
                }
                _access = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters omit the argument, so the compiler supplies their property name.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The local copy keeps a handler removed by another thread after the null check from
            // causing a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
