/*
 * Holds one CoE init command: two boolean flags serialized as XML attributes, plus a data element,
 * an index element and a sub-index element. The index is a nested ModuleMailboxCoEInitCmdIndex
 * object that handles its own hex text form, while the sub-index is a plain uint. Every setter
 * ignores unchanged values and raises PropertyChanged for real changes.
 */
namespace ESIParser43 {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using System.Xml;

    [Serializable]
    public class ModuleMailboxCoEInitCmd : INotifyPropertyChanged
    {
        private bool _completeAccess;
        private bool _fixed;
        private CoEInitCmdData _data;
        private ModuleMailboxCoEInitCmdIndex _index;
        private uint _subIndex;

        /// <summary>
        /// Written as an attribute on the InitCmd element. If the attribute is missing, the flag
        /// stays false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompleteAccess
        {
            get
            {
                return this._completeAccess;
            }
            set
            {
                if ((this._completeAccess == value))
                {
                    return;
                }
                this._completeAccess = value;
                OnNotifyPropertyChanged(nameof(CompleteAccess));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed
        {
            get
            {
                return this._fixed;
            }
            set
            {
                if ((this._fixed == value))
                {
                    return;
                }
                this._fixed = value;
                OnNotifyPropertyChanged(nameof(Fixed));
            }
        }

        /// <summary>
        /// Replacing Data raises the event. Changes made inside the existing CoEInitCmdData object
        /// do not.
        /// </summary>
        public CoEInitCmdData Data
        {
            get
            {
                return this._data;
            }
            set
            {
                // object.Equals first checks for the same reference and for null, then calls
                // CoEInitCmdData's own Equals. So whether an equal but distinct object counts as a
                // change depends on that type.
                if (object.Equals(this._data, value))
                {
                    return;
                }
                this._data = value;
                OnNotifyPropertyChanged(nameof(Data));
            }
        }

        /// <summary>
        /// The index's number is written through the nested object's IndexText, so this class never
        /// formats it.
        /// </summary>
        public ModuleMailboxCoEInitCmdIndex Index
        {
            get
            {
                return this._index;
            }
            set
            {
                if (object.Equals(this._index, value))
                {
                    return;
                }
                this._index = value;
                OnNotifyPropertyChanged(nameof(Index));
            }
        }

        /// <summary>
        /// This has no XML attribute, so it is written as a SubIndex element in plain decimal,
        /// unlike Index, which goes through the hex text conversion.
        /// </summary>
        public uint SubIndex
        {
            get
            {
                return this._subIndex;
            }
            set
            {
                if ((this._subIndex == value))
                {
                    return;
                }
                this._subIndex = value;
                OnNotifyPropertyChanged(nameof(SubIndex));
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
