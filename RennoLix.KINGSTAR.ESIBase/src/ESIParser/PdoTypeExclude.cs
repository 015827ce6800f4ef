/*
 * Holds one excluded PDO index with its DependOnSlot and DependOnSlotGroup flags. The number lives
 * in Exclude, and ExcludeText converts it to and from the text that XmlSerializer reads and
 * writes. PdoType.AddExcludePdo creates these objects.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using PropertyChanged;

namespace ESIParser
{
    [Serializable]
    public class PdoTypeExclude : INotifyPropertyChanged
    {
        #region Attributes
        bool _dependOnSlot;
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

        uint _exclude;
        /// <summary>
        /// XmlIgnore keeps the raw number out of the XML, and the text form below is written in its
        /// place.
        /// </summary>
        [XmlIgnore]
        public uint Exclude
        {
            get => _exclude;
            set
            {
                if (_exclude == value) { return; }
                _exclude = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// nameof(Exclude) names the element Exclude, so the XML holds one Exclude element carrying
        /// the text form.
        /// </summary>
        [DatIgnore]
        [XmlElement(nameof(Exclude))]
        public string ExcludeText
        {
            get => Exclude.ToESIHexText();
            set
            {
                // Comparing with the current text first skips parsing when nothing changed.
                // Otherwise the parsed value goes through the Exclude setter, which raises
                // PropertyChanged for Exclude rather than ExcludeText.
                if (string.Equals(ExcludeText, value, StringComparison.Ordinal)) { return; }
                Exclude = value.FromESIHexText();
            }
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
