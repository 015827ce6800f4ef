using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DeviceTypeESC : INotifyPropertyChanged
    {
        #region Fields
        private uint _reg0108;

        private uint _reg0400;

        private uint _reg0410;

        private uint _reg0420;

        private VendorSpecificType _vendorSpecific;
        #endregion
        #region Properties
        public uint Reg0108
        {
            get => _reg0108;
            set
            {
                if (_reg0108 == value)
                    return;
                _reg0108 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Reg0108)));
                OnNotifyPropertyChanged();
            }
        }

        public uint Reg0400
        {
            get => _reg0400;
            set
            {
                if (_reg0400 == value)
                    return;
                _reg0400 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Reg0400)));
                OnNotifyPropertyChanged();
            }
        }

        public uint Reg0410
        {
            get => _reg0410;
            set
            {
                if (_reg0410 == value)
                    return;
                _reg0410 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Reg0410)));
                OnNotifyPropertyChanged();
            }
        }

        public uint Reg0420
        {
            get => _reg0420;
            set
            {
                if (_reg0420 == value)
                    return;
                _reg0420 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Reg0420)));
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
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public DeviceTypeESC()
        {
        }
        [GeneratedCode("PropertyChanged.Fody", "3.1.3.0"), DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
