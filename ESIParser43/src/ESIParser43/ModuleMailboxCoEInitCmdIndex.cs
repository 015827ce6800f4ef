/*
 * Wraps a uint index together with two boolean dependency flags. XML sees the index only as text:
 * Index is ignored by XmlSerializer, and IndexText converts to and from it with
 * XmlExtensions.ToESIHexText and FromESIHexText. Reads and writes of the text therefore always go
 * through the numeric field, which stays the only stored copy.
 */
namespace ESIParser43 {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using System.Xml;

    [Serializable]
    public class ModuleMailboxCoEInitCmdIndex : INotifyPropertyChanged
    {
        private uint _index;
        private bool _dependOnSlot;
        private bool _dependOnSlotGroup;

        /// <summary>
        /// Both dependency flags are attributes of the Index element and stay false when absent.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlot
        {
            get
            {
                return this._dependOnSlot;
            }
            set
            {
                if ((this._dependOnSlot == value))
                {
                    return;
                }
                this._dependOnSlot = value;
                OnNotifyPropertyChanged(nameof(DependOnSlot));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlotGroup
        {
            get
            {
                return this._dependOnSlotGroup;
            }
            set
            {
                if ((this._dependOnSlotGroup == value))
                {
                    return;
                }
                this._dependOnSlotGroup = value;
                OnNotifyPropertyChanged(nameof(DependOnSlotGroup));
            }
        }

        /// <summary>
        /// XmlIgnore keeps this number out of the XML. IndexText carries it instead, so the Index
        /// element is not written twice.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint Index
        {
            get
            {
                return this._index;
            }
            set
            {
                if ((this._index == value))
                {
                    return;
                }
                this._index = value;
                OnNotifyPropertyChanged(nameof(Index));
            }
        }

        /// <summary>
        /// The element keeps the name "Index", so the XML shape matches the numeric property even
        /// though the text is what gets serialized.
        /// </summary>
        [DatIgnore]
        [System.Xml.Serialization.XmlElementAttribute("Index")]
        public string IndexText
        {
            get
            {
                // The text is rebuilt from the number on every read, so it always matches Index.
                return XmlExtensions.ToESIHexText(Index);
            }
            set
            {
                // The new text is compared with the current formatted text, so writing back
                // exactly what was read does nothing.
                if ((string.Equals(this.IndexText, value, System.StringComparison.Ordinal)))
                {
                    return;
                }
                // The assignment goes through the Index setter, so listeners get "Index" and never
                // "IndexText". If a text differs in spelling but converts to the current number,
                // that setter's equality check means no event is raised.
                Index = XmlExtensions.FromESIHexText(value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
