using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class KSVendorSpecificType : INotifyPropertyChanged
    {
        private string _vendorSpecific;

        public string VendorSpecific
        {
            get
            {
                return this._vendorSpecific;
            }
            set
            {
                if (string.Equals(this._vendorSpecific, value, StringComparison.Ordinal))
                    return;
                this._vendorSpecific = value;
                this.OnPropertyChanged(PropertyChangedEventArgsCache.VendorSpecific);
                this.OnNotifyPropertyChanged(nameof (VendorSpecific));
            }
        }

        private KSDeviceInfo _deviceInfo;
        public KSDeviceInfo KSDeviceInfo
        {
            get
            {
                return this._deviceInfo;
            }
            set
            {
                if (object.Equals(this._deviceInfo, value))
                    return;
                this._deviceInfo = value;
                this.OnPropertyChanged(PropertyChangedEventArgsCache.KSDeviceInfo);
            }
        }

        private KSModuleInfo _moduleInfo;
        public KSModuleInfo KSModuleInfo
        {
            get
            {
                return this._moduleInfo;
            }
            set
            {
                if (object.Equals(this._moduleInfo, value))
                    return;
                this._moduleInfo = value;
                this.OnPropertyChanged(PropertyChangedEventArgsCache.KSModuleInfo);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public KSVendorSpecificType()
        {
        }

        [GeneratedCode("PropertyChanged.Fody", "3.1.3.0")]
        [DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => this.PropertyChanged?.Invoke(this, eventArgs);
    }
}
