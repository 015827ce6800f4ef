/*
 * Holds a module's identity pair as two unsigned numbers and tells subscribers through
 * PropertyChanged when either value really changes. Each setter compares the new value with the
 * stored one and returns early when they are equal, so writing the same value again raises
 * nothing.
 */
namespace ESIParser {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using System.Xml;

    /// <summary>
    /// Module identity pair. Default is written to XML as an attribute. Ident has no attribute
    /// marker, so XmlSerializer writes it as a child element holding a decimal number.
    /// </summary>
    [Serializable]
    public class ModuleIdent : INotifyPropertyChanged
    {
        private uint _ident;
        private uint _default;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Default
        {
            get
            {
                return this._default;
            }
            set
            {
                // Both fields start at 0, so assigning 0 to a fresh instance stores nothing new
                // and raises no notice.
                if ((this._default == value))
                {
                    return;
                }
                this._default = value;
                // The notice carries "Default", which is also the XML attribute name, since the
                // attribute marker gives no other name.
                OnNotifyPropertyChanged(nameof(Default));
            }
        }

        public uint Ident
        {
            get
            {
                return this._ident;
            }
            set
            {
                if ((this._ident == value))
                {
                    return;
                }
                this._ident = value;
                OnNotifyPropertyChanged(nameof(Ident));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // A new PropertyChangedEventArgs is built for each notice, and it is raised only
                // when at least one handler is subscribed.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
