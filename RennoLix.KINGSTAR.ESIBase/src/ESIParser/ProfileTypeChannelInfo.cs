/*
 * Carries the channel details of a profile, a display name, profile number, extra info value and
 * an override flag, and raises PropertyChanged on each real change using the same
 * compare-then-notify setters as the other parser types. Only OverwrittenByModule is an XML
 * attribute; the other three are written as child elements.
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
    public class ProfileTypeChannelInfo : INotifyPropertyChanged
    {
        private bool _overwrittenByModule;

        private int _addInfo;

        private string _displayName;

        private int _profileNo;

        /// <summary>
        /// As an XML attribute the bool is written as true or false on the element itself; when the
        /// attribute is missing the field stays false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OverwrittenByModule
        {
            get
            {
                return _overwrittenByModule;
            }
            set
            {
                if (_overwrittenByModule == value)
                    return;

                _overwrittenByModule = value;
                OnNotifyPropertyChanged(nameof(OverwrittenByModule));
            }
        }

        /// <summary>
        /// AddInfo and ProfileNo mirror the like-named ProfileType members but are separate fields
        /// with no link between them, so setting one here does not change the other.
        /// </summary>
        public int AddInfo
        {
            get
            {
                return _addInfo;
            }
            set
            {
                if (_addInfo == value)
                    return;

                _addInfo = value;
                OnNotifyPropertyChanged(nameof(AddInfo));
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                if (string.Equals(_displayName, value, StringComparison.Ordinal))
                    return;

                _displayName = value;
                OnNotifyPropertyChanged(nameof(DisplayName));
            }
        }

        public int ProfileNo
        {
            get
            {
                return _profileNo;
            }
            set
            {
                if (_profileNo == value)
                    return;

                _profileNo = value;
                OnNotifyPropertyChanged(nameof(ProfileNo));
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
