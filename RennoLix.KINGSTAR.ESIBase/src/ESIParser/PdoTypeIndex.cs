/*
 * Stores a numeric index plus DependOnSlot and DependOnSlotGroup flags. XmlSerializer sees the
 * index only as the element's text, through IndexText, which converts to and from Index with
 * ToESIHexText and FromESIHexText. PdoType and PdoTypeEntry read Index, IndexText and both flags
 * from here.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class PdoTypeIndex : INotifyPropertyChanged
    {
        #region Attributes
        bool _dependOnSlot;
        /// <summary>
        /// Both flags are attributes that are omitted while false because of DefaultValue(false).
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool DependOnSlot
        {
            get => _dependOnSlot;
            set
            {
                if (_dependOnSlot == value) { return; }
                _dependOnSlot = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _dependOnSlotGroup;
        [XmlAttribute]
        [DefaultValue(false)]
        public bool DependOnSlotGroup
        {
            get => _dependOnSlotGroup;
            set
            {
                if (_dependOnSlotGroup == value) { return; }
                _dependOnSlotGroup = value;
                OnNotifyPropertyChanged();
            }
        }
        #endregion

        uint _index;
        [XmlIgnore]
        public uint Index
        {
            get => _index;
            set
            {
                if (_index == value) { return; }
                _index = value;
                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [XmlText]
        public string IndexText
        {
            get => Index.ToESIHexText();
            set
            {
                // Unchanged text returns early. New text is parsed and assigned to Index, whose
                // setter raises PropertyChanged for Index.
                if (string.Equals(IndexText, value, StringComparison.Ordinal)) { return; }
                Index = value.FromESIHexText();
            }
        }

        public override string ToString()
        {
            // Returns the same hex text used in the XML, so a list of indexes displays as that
            // text.
            return IndexText;
        }


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
           var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
