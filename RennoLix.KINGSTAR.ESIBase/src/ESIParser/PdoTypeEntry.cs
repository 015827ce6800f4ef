/*
 * Describes one entry of a PDO: bit length, comment, subindex, data type, index and name. It is
 * serialized by XmlSerializer and exposed through IPdoEntryInfo. Setters skip equal values and
 * raise PropertyChanged. Read-only helpers unwrap the nested Index and DataType objects with null
 * fallbacks, and ToString formats the index, name and bit length.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ESIBase;
using PropertyChanged;

namespace ESIParser
{
    [Serializable]
    public class PdoTypeEntry : INotifyPropertyChanged, IPdoEntryInfo
    {
        #region Attributes
        int _bitLen;

        /// <summary>
        /// BitLen has no XmlAttribute, so it is written as a child element. PdoType.GetBitLength
        /// sums it over all entries.
        /// </summary>
        public int BitLen
        {
            get => _bitLen;
            set
            {
                if (_bitLen == value) { return; }
                _bitLen = value;
                OnNotifyPropertyChanged();
            }
        }

        string _comment;
        public string Comment
        {
            get => _comment;
            set
            {
                if (string.Equals(_comment, value, StringComparison.Ordinal)) { return; }
                _comment = value;
                OnNotifyPropertyChanged();
            }
        }

        uint _subIndex;
        public uint SubIndex
        {
            get => _subIndex;
            set
            {
                if (_subIndex == value) { return; }
                _subIndex = value;
                OnNotifyPropertyChanged();
            }
        }
        #endregion

        #region Elements
        PdoTypeEntryDataType _dataType;
        public PdoTypeEntryDataType DataType
        {
            get => _dataType;
            set
            {
                if (Equals(_dataType, value)) { return; }
                _dataType = value;
                OnNotifyPropertyChanged();
            }
        }

        PdoTypeIndex _index;
        public PdoTypeIndex Index
        {
            get => _index;
            set
            {
                if (Equals(_index, value)) { return; }
                _index = value;
                OnNotifyPropertyChanged();
            }
        }

        // ReSharper disable once InconsistentNaming
        // ReSharper disable once IdentifierTypo
        string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) { return; }
                _name = value;
                OnNotifyPropertyChanged();
            }
        }
        #endregion

        #region Sub-elements
        public uint IndexValue => Index?.Index ?? 0;
        /// <summary>
        /// Null when DataType is not set; otherwise the element text held by PdoTypeEntryDataType.
        /// </summary>
        public string DataTypeValue => DataType?.DataType;
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // An entry named Status with BitLen 16 and no Index gives ":Status 16 bits".
            return $"{IndexHex}:{Name} {BitLen} bits";
        }
        #endregion

        [DatIgnore]
        [XmlAttribute]
        public string IndexHex
        {
            get => Index != null ? Index.IndexText : "";
            set
            {
                if (string.Equals(IndexHex, value, StringComparison.Ordinal)) { return; }
            }
        }

        /// <summary>
        /// Unlike IndexValue, this reads Index with no null fallback, so Index must be set before
        /// the entry is used through IPdoEntryInfo.
        /// </summary>
        uint IPdoEntryInfo.Index => Index.Index;

        /// <summary>
        /// Comparing the nullable result with true maps a missing Index to false.
        /// </summary>
        public bool IndexDependOnSlot => Index?.DependOnSlot == true;

        public bool IndexDependOnSlotGroup => Index?.DependOnSlotGroup == true;
    }
}
