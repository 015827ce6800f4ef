using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class DeviceTypeDc : INotifyPropertyChanged
    {
        #region Fields
        private bool _externalRefClock;
        private bool _potentialReferenceClock;
        private bool _timeLoopControlOnly;
        private bool _unknown64Bit;
        private bool _unknownFRMW;

        private ObservableCollection<OpMode> _opMode;
        #endregion
        #region Properties
        [XmlAttribute, DefaultValue(false)]
        public bool ExternalRefClock
        {
            get => _externalRefClock;
            set
            {
                if (_externalRefClock == value)
                    return;
                _externalRefClock = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ExternalRefClock)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute, DefaultValue(false)]
        public bool PotentialReferenceClock
        {
            get => _potentialReferenceClock;
            set
            {
                if (_potentialReferenceClock == value)
                    return;
                _potentialReferenceClock = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PotentialReferenceClock)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute, DefaultValue(false)]
        public bool TimeLoopControlOnly
        {
            get => _timeLoopControlOnly;
            set
            {
                if (_timeLoopControlOnly == value)
                    return;
                _timeLoopControlOnly = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TimeLoopControlOnly)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute, DefaultValue(false)]
        public bool Unknown64Bit
        {
            get => _unknown64Bit;
            set
            {
                if (_unknown64Bit == value)
                    return;
                _unknown64Bit = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Unknown64Bit)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute, DefaultValue(false)]
        public bool UnknownFRMW
        {
            get => _unknownFRMW;
            set
            {
                if (_unknownFRMW == value)
                    return;
                _unknownFRMW = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UnknownFRMW)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(IsNullable = true)]
        public ObservableCollection<OpMode> OpMode
        {
            get => _opMode;
            set
            {
                if (Equals(_opMode, value))
                    return;
                _opMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OpMode)));
                OnNotifyPropertyChanged();
            }
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public DeviceTypeDc()
        {
        }
        [GeneratedCode("PropertyChanged.Fody", "3.1.3.0"), DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
