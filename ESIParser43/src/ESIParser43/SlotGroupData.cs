/*
 * Holds one slot group's number, name and two image strings as a change-notifying object. Each
 * setter stores a value only when it differs from the current one and then raises PropertyChanged
 * with the property's name. SlotGroup is written as an XML attribute; the strings keep the default
 * element mapping.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser43
{
    [Serializable]
    public class SlotGroupData : INotifyPropertyChanged
    {
        /// <summary>
        /// UInt32 cannot hold a negative number, so a signed source value must be converted by the
        /// caller before it is assigned here.
        /// </summary>
        [XmlAttribute]
        public UInt32 SlotGroup
        {
            get { return _slotGroup; }
            set
            {
                if (_slotGroup == value)
                    return;
                _slotGroup = value;
                OnNotifyPropertyChanged(nameof(SlotGroup));
            }
        }
        private UInt32 _slotGroup;
        public String ImageData16x14
        {
            get { return _imageData16x14; }
            set
            {
                // The comparison is ordinal over the whole string, so even a one-character change
                // in a long image string stores the new value and notifies.
                if (String.Equals(_imageData16x14, value, StringComparison.Ordinal))
                    return;
                _imageData16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageData16x14));
            }
        }
        private String _imageData16x14;
        public String ImageFile16x14
        {
            get { return _imageFile16x14; }
            set
            {
                if (String.Equals(_imageFile16x14, value, StringComparison.Ordinal))
                    return;
                _imageFile16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageFile16x14));
            }
        }
        private String _imageFile16x14;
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
