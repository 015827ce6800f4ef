/*
 * Describes one CoE initialization command: the target Index and SubIndex, a Data payload given as
 * a CoEInitCmdData element, a transition string, a comment and three flags written as attributes.
 * Index is held as a uint but travels through XML as text. IndexText is the member mapped to the
 * Index element: it converts with ToHexText when writing and FromHexText when reading, while the
 * serializer ignores Index itself. All setters raise PropertyChanged only on a real change.
 */
namespace ESI42
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable]
    public class CoEInitCmd : INotifyPropertyChanged
    {
        
        private bool _completeAccess;
        
        private bool _fixed;
        
        private bool _overwrittenByModule;

        private string _comment;

        private CoEInitCmdData _data;
        
        private uint _index;
        
        private uint _subIndex;
        
        private string _transition;
    
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool CompleteAccess
        {
            get
            {
                return this._completeAccess;
            }
            set
            {
                if ((this._completeAccess.Equals(value) != true))
                {
                    this._completeAccess = value;
                    this.OnNotifyPropertyChanged("CompleteAccess");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Fixed
        {
            get
            {
                return this._fixed;
            }
            set
            {
                if ((this._fixed.Equals(value) != true))
                {
                    this._fixed = value;
                    this.OnNotifyPropertyChanged("Fixed");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool OverwrittenByModule
        {
            get
            {
                return this._overwrittenByModule;
            }
            set
            {
                if ((this._overwrittenByModule.Equals(value) != true))
                {
                    this._overwrittenByModule = value;
                    this.OnNotifyPropertyChanged("OverwrittenByModule");
                }
            }
        }

        public string Comment
        {
            get
            {
                return this._comment;
            }
            set
            {
                if ((string.Equals(this._comment, value, System.StringComparison.Ordinal) != true))
                {
                    this._comment = value;
                    this.OnNotifyPropertyChanged("Comment");
                }
            }
        }
        
        public CoEInitCmdData Data
        {
            get
            {
                return this._data;
            }
            set
            {
                // CoEInitCmdData does not override Equals, so a distinct object holding identical
                // bytes still counts as a change.
                if ((object.Equals(this._data, value) != true))
                {
                    this._data = value;
                    this.OnNotifyPropertyChanged("Data");
                }
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps the numeric form out of the XML, which leaves the element name Index
        /// free for IndexText.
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
                if ((this._index.Equals(value) != true))
                {
                    this._index = value;
                    this.OnNotifyPropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// The getter recomputes the text from Index on every read; no string is stored.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Index")]
        public string IndexText
        {
            get
            {
                return Index.ToHexText();
            }
            set
            {
                // Text equal to what ToHexText currently yields is skipped without parsing; any
                // other text is parsed and stored through Index.
                if ((string.Equals(this.IndexText, value, System.StringComparison.Ordinal) != true))
                {
                    // Assigning through Index rather than the field means listeners get a change
                    // event named Index, and none named IndexText. Index's own comparison also
                    // drops text that parses to the current number.
                    this.Index = value.FromHexText();
                }
            }
        }
        
        /// <summary>
        /// Unlike Index, SubIndex is written by the serializer as a plain decimal number, with no
        /// hex conversion.
        /// </summary>
        public uint SubIndex
        {
            get
            {
                return this._subIndex;
            }
            set
            {
                if ((this._subIndex.Equals(value) != true))
                {
                    this._subIndex = value;
                    this.OnNotifyPropertyChanged("SubIndex");
                }
            }
        }
        
        public string Transition
        {
            get
            {
                return this._transition;
            }
            set
            {
                if ((string.Equals(this._transition, value, System.StringComparison.Ordinal) != true))
                {
                    this._transition = value;
                    this.OnNotifyPropertyChanged("Transition");
                }
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The snapshot keeps the null check and the call working on the same delegate.
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
