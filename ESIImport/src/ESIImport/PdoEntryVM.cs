/*
 * Holds one PDO entry's display values as a model that reports its changes: name, data type,
 * mapped variable, index, sub-index and bit length. Each setter ignores a value equal to the
 * current one. Each also raises change notices for the text properties built from that value, so
 * bound views refresh the formatted index text and mapping name.
 */
using System;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
    public class PdoEntryVM : PropertyChangedBase
    {
        private string _name;

        public string Name
        {
            get => this._name;
            set
            {
                // The comparison is ordinal, so a change of letter case alone still counts as a
                // change.
                if (string.Equals(this._name, value, System.StringComparison.Ordinal)) return;

                this._name = value;
                this.RaisePropertyChanged(nameof(this.Name));
            }
        }

        private string _dataType;

        public string DataType
        {
            get => this._dataType;
            set
            {
                if (string.Equals(this._dataType, value, System.StringComparison.Ordinal)) return;

                this._dataType = value;
                this.RaisePropertyChanged(nameof(this.DataType));
            }
        }

        private KSSupportedEntry _entry;

        public KSSupportedEntry Entry
        {
            get => this._entry;
            set
            {
                if (this._entry == value) return;

                this._entry = value;
                // VariableMapping is built from Entry, so it is announced together with it.
                this.RaisePropertyChanged(nameof(this.VariableMapping));
                this.RaisePropertyChanged(nameof(this.Entry));
            }
        }

        public string VariableMapping => this.Entry.ToTranslation();

        private uint _index;

        public uint Index
        {
            get => this._index;
            set
            {
                if (this._index == value) return;

                this._index = value;
                // Index feeds three derived texts, and all of them are raised before Index itself.
                this.RaisePropertyChanged(nameof(this.IndexText));
                this.RaisePropertyChanged(nameof(this.IndexSubIndex));
                this.RaisePropertyChanged(nameof(this.IndexSubIndexTooltip));
                this.RaisePropertyChanged(nameof(this.Index));
            }
        }

        private uint _subIndex;

        public uint SubIndex
        {
            get => this._subIndex;
            set
            {
                if (this._subIndex == value) return;

                this._subIndex = value;
                // SubIndex does not affect IndexText, so only the two combined texts are raised.
                this.RaisePropertyChanged(nameof(this.IndexSubIndex));
                this.RaisePropertyChanged(nameof(this.IndexSubIndexTooltip));
                this.RaisePropertyChanged(nameof(this.SubIndex));
            }
        }

        public string IndexText => this.Index.ToUiHexText();

        /// <summary>
        /// X2 pads the sub-index to two hex digits, so sub-index 10 shows as "0A" after the colon.
        /// </summary>
        public string IndexSubIndex => $"{this.Index.ToUiHexText()}:{this.SubIndex:X2}";

        public string IndexSubIndexTooltip => LAN.INDEX_WITH_COLON + " " + this.Index.ToUiHexText() + Environment.NewLine +
                                                 LAN.SUB_INDEX_WITH_COLON + " " + this.SubIndex.ToUiHexText();

        private int _bitLen;

        public int BitLen
        {
            get => this._bitLen;
            set
            {
                if (this._bitLen == value) return;

                this._bitLen = value;
                this.RaisePropertyChanged(nameof(this.BitLen));
            }
        }
    }
}
