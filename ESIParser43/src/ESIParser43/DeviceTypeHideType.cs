using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DeviceTypeHideType : INotifyPropertyChanged
    {
        #region Fields
        private string _type;
        private uint _productCode;
        private string _productRevision;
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

        [XmlAttribute]
        public string ProductRevision
        {
            get => _productRevision;
            set
            {
                if (string.Equals(_productRevision, value, StringComparison.Ordinal))
                    return;
                _productRevision = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductRevision)));
                OnNotifyPropertyChanged();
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

        [XmlElement]
        [DefaultValue("")]
        public string Type
        {
            get => _type;
            set
            {
                if (string.Equals(_type, value, StringComparison.Ordinal))
                    return;
                _type = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Type)));
                OnNotifyPropertyChanged();
            }
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public DeviceTypeHideType()
        {
        }
        [GeneratedCode("PropertyChanged.Fody", "3.1.3.0"), DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
