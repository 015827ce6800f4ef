/*
 * Models CoE settings for XML. Seven flags and the DS402Channels number are attributes that
 * default to false or 0, an EdsFile name is a further attribute, and two lists become repeated
 * child elements: KSCoEInitCommand entries under InitCmd and CoEObject entries under Object. Each
 * setter compares before storing and raises PropertyChanged with the property's name only on a
 * real change. Collections are compared by reference, so edits inside a list never raise a change
 * for the list property itself.
 */
namespace ESI42
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable]
    public class CoE : INotifyPropertyChanged
    {
        
        private bool _completeAccess;
        
        private bool _diagHistory;
        
        private int _dS402Channels;
        
        private string _edsFile;
        
        private bool _pdoAssign;
        
        private bool _pdoConfig;
        
        private bool _pdoUpload;
        
        private bool _sdoInfo;
        
        private bool _segmentedSdo;
        
        private System.Collections.ObjectModel.ObservableCollection<KSCoEInitCommand> _initCmd;
        
        private System.Collections.ObjectModel.ObservableCollection<CoEObject> _object;
        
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
        public bool DiagHistory
        {
            get
            {
                return this._diagHistory;
            }
            set
            {
                if ((this._diagHistory.Equals(value) != true))
                {
                    this._diagHistory = value;
                    this.OnNotifyPropertyChanged("DiagHistory");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int DS402Channels
        {
            get
            {
                return this._dS402Channels;
            }
            set
            {
                if ((this._dS402Channels.Equals(value) != true))
                {
                    this._dS402Channels = value;
                    this.OnNotifyPropertyChanged("DS402Channels");
                }
            }
        }
        
        /// <summary>
        /// EdsFile has no default: a null name writes no attribute, while an empty string still
        /// writes an empty one.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EdsFile
        {
            get
            {
                return this._edsFile;
            }
            set
            {
                if ((string.Equals(this._edsFile, value, System.StringComparison.Ordinal) != true))
                {
                    this._edsFile = value;
                    this.OnNotifyPropertyChanged("EdsFile");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PdoAssign
        {
            get
            {
                return this._pdoAssign;
            }
            set
            {
                if ((this._pdoAssign.Equals(value) != true))
                {
                    this._pdoAssign = value;
                    this.OnNotifyPropertyChanged("PdoAssign");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PdoConfig
        {
            get
            {
                return this._pdoConfig;
            }
            set
            {
                if ((this._pdoConfig.Equals(value) != true))
                {
                    this._pdoConfig = value;
                    this.OnNotifyPropertyChanged("PdoConfig");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PdoUpload
        {
            get
            {
                return this._pdoUpload;
            }
            set
            {
                if ((this._pdoUpload.Equals(value) != true))
                {
                    this._pdoUpload = value;
                    this.OnNotifyPropertyChanged("PdoUpload");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SdoInfo
        {
            get
            {
                return this._sdoInfo;
            }
            set
            {
                if ((this._sdoInfo.Equals(value) != true))
                {
                    this._sdoInfo = value;
                    this.OnNotifyPropertyChanged("SdoInfo");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SegmentedSdo
        {
            get
            {
                return this._segmentedSdo;
            }
            set
            {
                if ((this._segmentedSdo.Equals(value) != true))
                {
                    this._segmentedSdo = value;
                    this.OnNotifyPropertyChanged("SegmentedSdo");
                }
            }
        }
        
        /// <summary>
        /// Entries are KSCoEInitCommand objects, each written as its own InitCmd element directly
        /// under CoE with no wrapper; IsNullable lets a null entry appear as a nil element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<KSCoEInitCommand> InitCmd
        {
            get
            {
                return this._initCmd;
            }
            set
            {
                // Replacing the list with another instance raises InitCmd, but adding, removing or
                // editing items in the current list does not.
                if ((object.Equals(this._initCmd, value) != true))
                {
                    this._initCmd = value;
                    this.OnNotifyPropertyChanged("InitCmd");
                }
            }
        }
        
        /// <summary>
        /// Object entries are likewise flattened into repeated Object elements; nothing in this
        /// class keeps Index or SubIndex unique across them.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<CoEObject> Object
        {
            get
            {
                return this._object;
            }
            set
            {
                // Reference comparison again: assigning the same list instance is a no-op, and a
                // different instance always notifies, even with identical contents.
                if ((object.Equals(this._object, value) != true))
                {
                    this._object = value;
                    this.OnNotifyPropertyChanged("Object");
                }
            }
        }

        /// <summary>
        /// The handler delegate is kept out of runtime serialization, so a deserialized copy starts
        /// with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Holding a local copy prevents a null call if the last handler unsubscribes after the
            // check.
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
