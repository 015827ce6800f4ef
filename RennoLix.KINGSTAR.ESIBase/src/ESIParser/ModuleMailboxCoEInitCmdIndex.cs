/*
 * Holds the index of an init command together with two slot-dependency flags, and keeps the
 * numeric Index and its hex text form in step for XML. XmlSerializer skips the uint Index and
 * reads and writes the XML element named Index through IndexText, which converts with
 * XmlExtensions. Changing either property raises change events for both names.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class ModuleMailboxCoEInitCmdIndex : INotifyPropertyChanged
    {
        private uint _Index;
        private bool _DependOnSlot;
        private bool _DependOnSlotGroup;

        [XmlAttribute()]
        public bool DependOnSlot
        {
            get { return this._DependOnSlot; }
            set
            {
                if (_DependOnSlot == value)
                    return;

                this._DependOnSlot = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public bool DependOnSlotGroup
        {
            get { return this._DependOnSlotGroup; }
            set
            {
                if (_DependOnSlotGroup == value)
                    return;

                this._DependOnSlotGroup = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement("Index")]
        [DatIgnore()]
        public string IndexText
        {
            get { return XmlExtensions.ToESIHexText(Index); }
            set
            {
                // Suppose the new text differs but parses to the value already held. The Index
                // setter then returns early, and only the IndexText event below fires. Otherwise
                // IndexText is announced twice, once from Index and once here.
                if (String.Equals(IndexText, value, StringComparison.Ordinal))
                    return;

                Index = XmlExtensions.FromESIHexText(value);
                OnNotifyPropertyChanged();
            }
        }

        [XmlIgnore()]
        public uint Index
        {
            get { return this._Index; }
            set
            {
                if (_Index == value)
                    return;

                this._Index = value;
                OnNotifyPropertyChanged();
                // A new Index also changes the text that IndexText returns, so bindings to the
                // text are told as well.
                OnNotifyPropertyChanged(nameof(IndexText));
            }
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
