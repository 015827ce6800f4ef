/*
 * Describes one slot group: its number, a name and a 16x14 image given as inline data or as a file
 * name, each raising PropertyChanged only when it changes. SlotGroup is an unsigned XML attribute,
 * while the three strings are written as child elements.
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
    public class SlotGroupData : INotifyPropertyChanged
    {
        private uint _slotGroup;

        private string _imageData16x14;

        private string _imageFile16x14;

        private string _name;

        /// <summary>
        /// uint cannot hold a negative number, so an attribute value such as -1 makes XmlSerializer
        /// fail on read; SlotType keeps its own SlotGroup as an int with -1 as the unset value.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint SlotGroup
        {
            get
            {
                return _slotGroup;
            }
            set
            {
                if (_slotGroup == value)
                    return;

                _slotGroup = value;
                OnNotifyPropertyChanged(nameof(SlotGroup));
            }
        }

        /// <summary>
        /// ImageData16x14 and ImageFile16x14 are kept independently; nothing here clears one when
        /// the other is set, so both can be non-null at once.
        /// </summary>
        public string ImageData16x14
        {
            get
            {
                return _imageData16x14;
            }
            set
            {
                if (string.Equals(_imageData16x14, value, StringComparison.Ordinal))
                    return;

                _imageData16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageData16x14));
            }
        }

        public string ImageFile16x14
        {
            get
            {
                return _imageFile16x14;
            }
            set
            {
                if (string.Equals(_imageFile16x14, value, StringComparison.Ordinal))
                    return;

                _imageFile16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageFile16x14));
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
