using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DeviceTypeMailbox : INotifyPropertyChanged
    {
        #region Fields
        private bool _dataLinkLayer;

        private AoE _aoE;

        private CoE _coE;

        private EoE _eoE;

        private FoE _foE;

        private SoE _soE;

        private VendorSpecificType _vendorSpecific;

        private VoE _voE;
        #endregion
        #region Properties
        [XmlAttribute]
        [DefaultValue(false)]
        public bool DataLinkLayer
        {
            get => _dataLinkLayer;
            set
            {
                if (_dataLinkLayer == value)
                    return;
                _dataLinkLayer = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataLinkLayer)));
                OnNotifyPropertyChanged();
            }
        }

        public AoE AoE
        {
            get => _aoE;
            set
            {
                if (Equals(_aoE, value))
                    return;
                _aoE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AoE)));
                OnNotifyPropertyChanged();
            }
        }

        public CoE CoE
        {
            get => _coE;
            set
            {
                if (Equals(_coE, value))
                    return;
                _coE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CoE)));
                OnNotifyPropertyChanged();
            }
        }

        public EoE EoE
        {
            get => _eoE;
            set
            {
                if (Equals(_eoE, value))
                    return;
                _eoE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EoE)));
                OnNotifyPropertyChanged();
            }
        }

        public FoE FoE
        {
            get => _foE;
            set
            {
                if (Equals(_foE, value))
                    return;
                _foE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FoE)));
                OnNotifyPropertyChanged();
            }
        }

        public SoE SoE
        {
            get => _soE;
            set
            {
                if (Equals(_soE, value))
                    return;
                _soE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SoE)));
                OnNotifyPropertyChanged();
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get => _vendorSpecific;
            set
            {
                if (Equals(_vendorSpecific, value))
                    return;
                _vendorSpecific = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VendorSpecific)));
                OnNotifyPropertyChanged();
            }
        }

        public VoE VoE
        {
            get => _voE;
            set
            {
                if (Equals(_voE, value))
                    return;
                _voE = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VoE)));
                OnNotifyPropertyChanged();
            }
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public DeviceTypeMailbox()
        {
        }
        [GeneratedCode("PropertyChanged.Fody", "3.1.3.0"), DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
