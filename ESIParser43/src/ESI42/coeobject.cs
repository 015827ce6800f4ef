/*
 * Describes one CoE object entry: Index and SubIndex as ints, a comment and a byte payload, each
 * serialized as a child element. DataSpecified tells the XML serializer to write Data only when it
 * holds bytes. Setters raise PropertyChanged only on actual changes, comparing strings ordinally
 * and the byte list by reference.
 */
namespace ESI42
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    
    
    [Serializable]
    public class CoEObject : INotifyPropertyChanged
    {
        
        private string _comment;
        
        private ObservableCollection<byte> _data;

        private int _index;
        
        private int _subIndex;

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
        
        public ObservableCollection<byte> Data
        {
            get
            {
                return this._data;
            }
            set
            {
                // A different collection instance always notifies, even with the same bytes;
                // changing items in the current collection does not raise Data.
                if ((object.Equals(this._data, value) != true))
                {
                    this._data = value;
                    this.OnNotifyPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// Under XmlSerializer's Specified convention, Data is written only when this is true,
        /// which requires ESIBase.Utils.Get(tmp) to yield at least one byte; an empty list writes
        /// no Data element.
        /// </summary>
        public bool DataSpecified
        {
            get
            {
                ObservableCollection<byte> tmp = this._data;
                return (ESIBase.Utils.Get(tmp).Any());
            }
        }
        
        /// <summary>
        /// Index is a plain int that the serializer writes as a decimal number, with no hex text
        /// conversion.
        /// </summary>
        public int Index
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
        
        public int SubIndex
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

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter here passes its property name explicitly, so the CallerMemberName default
        /// is not relied on.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first avoids a null call if handlers are removed after the
            // check.
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
