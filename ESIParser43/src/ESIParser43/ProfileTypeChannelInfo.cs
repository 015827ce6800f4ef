/*
 * Holds the channel information attached to a profile as a change-notifying object. Each setter
 * stores the value and raises PropertyChanged only when it differs from the current one.
 * OverwrittenByModule is the only member marked as an XML attribute; the others keep the default
 * element mapping.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser43
{
    [Serializable]
    public class ProfileTypeChannelInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Written as an attribute of the enclosing element. The field starts false, so assigning
        /// false to a new instance raises no event.
        /// </summary>
        [XmlAttribute]
        public Boolean OverwrittenByModule
        {
            get { return _overwrittenByModule; }
            set
            {
                if (_overwrittenByModule == value)
                    return;
                _overwrittenByModule = value;
                OnNotifyPropertyChanged(nameof(OverwrittenByModule));
            }
        }
        private Boolean _overwrittenByModule;
        public Int32 AddInfo
        {
            get { return _addInfo; }
            set
            {
                if (_addInfo == value)
                    return;
                _addInfo = value;
                OnNotifyPropertyChanged(nameof(AddInfo));
            }
        }
        private Int32 _addInfo;
        public String DisplayName
        {
            get { return _displayName; }
            set
            {
                // Ordinal comparison treats null and "" as different, so switching between them
                // counts as a change and notifies.
                if (String.Equals(_displayName, value, StringComparison.Ordinal))
                    return;
                _displayName = value;
                OnNotifyPropertyChanged(nameof(DisplayName));
            }
        }
        private String _displayName;
        public Int32 ProfileNo
        {
            get { return _profileNo; }
            set
            {
                if (_profileNo == value)
                    return;
                _profileNo = value;
                OnNotifyPropertyChanged(nameof(ProfileNo));
            }
        }
        private Int32 _profileNo;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] String propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
