using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DeviceTypeAlternativeType : INotifyPropertyChanged
    {
        #region Fields
        private string _alternativeType;

        private uint _productCode;

        private uint _revisionNo;
        #endregion
        #region Properties
        [XmlIgnore]
        public uint ProductCode
        {
            get => _productCode;
            set
            {
                if (_productCode == value)
                    return;
                _productCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductCodeText)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductCode)));
                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [XmlAttribute("ProductCode")]
        public string ProductCodeText
        {
            get => ProductCode.ToESIHexText();
            set
            {
                if (string.Equals(ProductCodeText, value, StringComparison.Ordinal))
                    return;
                ProductCode = XmlExtensions.FromESIHexText(value);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductCodeText)));
            }
        }

        [XmlIgnore]
        public uint RevisionNo
        {
            get => _revisionNo;
            set
            {
                if (_revisionNo == value)
                    return;
                _revisionNo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RevisionNoText)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RevisionNo)));
                OnNotifyPropertyChanged();
            }
        }

        [DatIgnore]
        [XmlAttribute("RevisionNo")]
        public string RevisionNoText
        {
            get => RevisionNo.ToESIHexText();
            set
            {
                if (string.Equals(RevisionNoText, value, StringComparison.Ordinal))
                    return;
                RevisionNo = XmlExtensions.FromESIHexText(value);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RevisionNoText)));
            }
        }

        public string AlternativeType
        {
            get => _alternativeType;
            set
            {
                if (string.Equals(_alternativeType, value, StringComparison.Ordinal))
                    return;
                _alternativeType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AlternativeType)));
                OnNotifyPropertyChanged();
            }
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public DeviceTypeAlternativeType()
        {
        }
        [GeneratedCode("PropertyChanged.Fody", "3.1.3.0"), DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
