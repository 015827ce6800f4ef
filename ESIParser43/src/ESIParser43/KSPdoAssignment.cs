/*
 * Holds two uint indexes and a PdoTypeEntry list, and finds an entry in that list by name without
 * regard to case. Each setter does nothing when the value is unchanged, and otherwise raises
 * PropertyChanged with the property's name, so bound views see only real changes.
 */
namespace ESIParser {
    using System.Collections.ObjectModel;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using System.Xml;

    [Serializable]
    public class KSPdoAssignment : INotifyPropertyChanged
    {
        private uint _RxPdoIndex;
        private uint _TxPdoIndex;
        private ObservableCollection<PdoTypeEntry> _PdoEntry;

        public uint RxPdoIndex
        {
            get
            {
                return this._RxPdoIndex;
            }
            set
            {
                // Skipping equal values keeps the event quiet on no-op writes, such as a binding
                // that writes back the value it just read.
                if ((this._RxPdoIndex == value))
                {
                    return;
                }
                this._RxPdoIndex = value;
                OnNotifyPropertyChanged(nameof(RxPdoIndex));
            }
        }

        public uint TxPdoIndex
        {
            get
            {
                return this._TxPdoIndex;
            }
            set
            {
                if ((this._TxPdoIndex == value))
                {
                    return;
                }
                this._TxPdoIndex = value;
                OnNotifyPropertyChanged(nameof(TxPdoIndex));
            }
        }

        /// <summary>
        /// XmlElement on a collection writes its items as repeated PdoEntry elements with no
        /// wrapper element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<PdoTypeEntry> PdoEntry
        {
            get
            {
                return this._PdoEntry;
            }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check:
                // adding or removing items raises CollectionChanged on the list itself and never
                // PropertyChanged here.
                if (object.Equals(this._PdoEntry, value))
                {
                    return;
                }
                this._PdoEntry = value;
                OnNotifyPropertyChanged(nameof(PdoEntry));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null test and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns the first match, so with duplicate names the earlier entry wins. Returns null
        /// when the list is null or nothing matches.
        /// </summary>
        public PdoTypeEntry this[string pdoEntryName]
        {
            get
            {
                if (PdoEntry == null)
                {
                    return null;
                }
                foreach (PdoTypeEntry entry in PdoEntry)
                {
                    // string.Compare treats two nulls as equal, so a null name finds an entry
                    // whose Name is null.
                    if (string.Compare(entry.Name, pdoEntryName, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        return entry;
                    }
                }
                return null;
            }
        }
    }
}
