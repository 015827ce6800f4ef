/*
 * Represents a data type element whose text content is the type name (DataType) and whose DScale
 * and SwapData attributes are kept as raw strings. PdoTypeEntry.DataTypeValue reads that text
 * through this class.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using PropertyChanged;

namespace ESIParser
{
    [Serializable]
    public class PdoTypeEntryDataType : INotifyPropertyChanged
    {
        #region Attributes
        string _dScale;
        [XmlAttribute]
        public string DScale
        {
            get => _dScale;
            set
            {
                // Ordinal, case-sensitive comparison, so only a changed string is stored and
                // announced.
                if (string.Equals(_dScale, value, StringComparison.Ordinal)) { return; }
                _dScale = value;
                OnNotifyPropertyChanged();
            }
        }

        string _swapData;
        [XmlAttribute]
        public string SwapData
        {
            get => _swapData;
            set
            {
                if (string.Equals(_swapData, value, StringComparison.Ordinal)) { return; }
                _swapData = value;
                OnNotifyPropertyChanged();
            }
        }
        #endregion

        string _dataType;
        /// <summary>
        /// [XmlText] maps DataType to the element's inner text rather than to a child element or an
        /// attribute, so reading and writing go through the text between the tags.
        /// </summary>
        [XmlText]
        public string DataType
        {
            get => _dataType;
            set
            {
                if (string.Equals(_dataType, value, StringComparison.Ordinal)) { return; }
                _dataType = value;
            }
        }

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
