/*
 * Models AoE settings as a bindable XML object graph: AoE carries three flags as XML attributes
 * plus a list of AoEInitCmd entries, and each AoEInitCmd holds a comment, a byte payload and a
 * transition. Every setter compares the new value with the stored one, using value equality for
 * bools, ordinal comparison for strings and reference equality for collections, and raises
 * PropertyChanged only on a real change. DataSpecified lets the XML serializer leave out the Data
 * element when there are no bytes.
 */
namespace ESI42
{
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Serialization;
    
    
    [Serializable]
    public class AoE : INotifyPropertyChanged
    {
        
        private bool _adsRouter;
        
        private bool _generateOwnNetId;
        
        private bool _initializeOwnNetId;

        private ObservableCollection<AoEInitCmd> _initCmd;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AdsRouter
        {
            get
            {
                return this._adsRouter;
            }
            set
            {
                if ((this._adsRouter.Equals(value) != true))
                {
                    this._adsRouter = value;
                    this.OnNotifyPropertyChanged("AdsRouter");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool GenerateOwnNetId
        {
            get
            {
                return this._generateOwnNetId;
            }
            set
            {
                if ((this._generateOwnNetId.Equals(value) != true))
                {
                    this._generateOwnNetId = value;
                    this.OnNotifyPropertyChanged("GenerateOwnNetId");
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool InitializeOwnNetId
        {
            get
            {
                return this._initializeOwnNetId;
            }
            set
            {
                if ((this._initializeOwnNetId.Equals(value) != true))
                {
                    this._initializeOwnNetId = value;
                    this.OnNotifyPropertyChanged("InitializeOwnNetId");
                }
            }
        }
        
        /// <summary>
        /// With no wrapper element, each command appears as a repeated InitCmd element directly
        /// inside AoE; IsNullable lets a null entry be written as a nil element instead of being
        /// dropped.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObservableCollection<AoEInitCmd> InitCmd
        {
            get
            {
                return this._initCmd;
            }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference test:
                // assigning a new collection with the same items still notifies, while adding or
                // removing items in the existing one raises only the collection's own
                // CollectionChanged.
                if ((object.Equals(this._initCmd, value) != true))
                {
                    this._initCmd = value;
                    this.OnNotifyPropertyChanged("InitCmd");
                }
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    
    [Serializable]
    public class AoEInitCmd : INotifyPropertyChanged
    {
        
        private string _comment;

        private ObservableCollection<byte> _data;
        
        private string _transition;
        
        public string Comment
        {
            get
            {
                return this._comment;
            }
            set
            {
                // Ordinal comparison makes the test case-sensitive; null against null counts as
                // equal, so clearing an already null comment raises nothing.
                if ((string.Equals(this._comment, value, System.StringComparison.Ordinal) != true))
                {
                    this._comment = value;
                    this.OnNotifyPropertyChanged("Comment");
                }
            }
        }
        
        public ObservableCollection<byte> Data
        {
            get
            {
                return this._data;
            }
            set
            {
                if ((object.Equals(this._data, value) != true))
                {
                    this._data = value;
                    this.OnNotifyPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// XmlSerializer checks a bool member named after a property plus Specified to decide
        /// whether to write that property. Here it is true only when ESIBase.Utils.Get(tmp) yields
        /// at least one byte, so an empty payload produces no Data element.
        /// </summary>
        public bool DataSpecified
        {
            get
            {
                // Reading the field into a local makes the getter work on a single snapshot of the
                // reference.
                ObservableCollection<byte> tmp = this._data;
                return (ESIBase.Utils.Get(tmp).Any());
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

        /// <summary>
        /// The setters in this class always pass the name explicitly, so CallerMemberName only
        /// supplies a value if a caller omits it.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
