using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DeviceTypeFmmu : INotifyPropertyChanged
    {
        #region Fields
        private string _fmmu;
        private bool _opOnly;
        private int _sm;
        private int _su;
        #endregion
        #region Properties
        [XmlAttribute]
        [DefaultValue(false)]
        public bool OpOnly
        {
            get => _opOnly;
            set
            {
                if (_opOnly == value)
                    return;
                _opOnly = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OpOnly)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Sm
        {
            get => _sm;
            set
            {
                if (_sm == value)
                    return;
                _sm = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Sm)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Su
        {
            get => _su;
            set
            {
                if (_su == value)
                    return;
                _su = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Su)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlText]
        public string Fmmu
        {
            get => _fmmu;
            set
            {
                if (string.Equals(_fmmu, value, StringComparison.Ordinal))
                    return;
                _fmmu = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FmmuType)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Fmmu)));
                OnNotifyPropertyChanged();
            }
        }


        public FmmuType? FmmuType => Enum.TryParse<FmmuType>(Fmmu, out var v) ? (FmmuType?)v : null;
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public DeviceTypeFmmu()
        {
        }
        [GeneratedCode("PropertyChanged.Fody", "3.1.3.0"), DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
