using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ESIBase;

namespace ESIParser
{
    [Serializable]
    public class DeviceTypeProfileType : INotifyPropertyChanged, IDictionaryOwner
    {
        #region Fields
        private string _profile;

        private int _channel;

        private int _addInfo;

        private int _channelCount;

        private ObservableCollection<ChannelInfo> _channelInfo;

        private string _diagFile;

        private DiagnosticsType _diagMessages;

        private DictionaryType _dictionary;

        private ObservableCollection<string> _dictionaryFile;

        private int _profileNo;

        private VendorSpecificType _vendorSpecific;
        #endregion
        #region Properties
        [XmlElement]
        [DefaultValue(0)]
        public int ProfileNo
        {
            get => _profileNo;
            set
            {
                if (_profileNo == value)
                    return;
                _profileNo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProfileNo)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Channel
        {
            get => _channel;
            set
            {
                if (_channel == value)
                    return;
                _channel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Channel)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlIgnore]
        public string Profile
        {
            get => _profile;
            set
            {
                if (string.Equals(_profile, value, StringComparison.Ordinal))
                    return;
                _profile = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Profile)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement]
        [DefaultValue(0)]
        public int AddInfo
        {
            get => _addInfo;
            set
            {
                if (_addInfo == value)
                    return;
                _addInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddInfo)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement]
        [DefaultValue(0)]
        public int ChannelCount
        {
            get => _channelCount;
            set
            {
                if (_channelCount == value)
                    return;
                _channelCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChannelCount)));
                OnNotifyPropertyChanged();
            }
        }

        [XmlElement(IsNullable = true)]
        public ObservableCollection<ChannelInfo> ChannelInfo
        {
            get => _channelInfo;
            set
            {
                if (Equals(_channelInfo, value))
                    return;
                _channelInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChannelInfo)));
                OnNotifyPropertyChanged();
            }
        }

        public string DiagFile
        {
            get => _diagFile;
            set
            {
                if (string.Equals(_diagFile, value, StringComparison.Ordinal))
                    return;
                _diagFile = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DiagFile)));
                OnNotifyPropertyChanged();
            }
        }

        public DiagnosticsType DiagMessages
        {
            get => _diagMessages;
            set
            {
                if (Equals(_diagMessages, value))
                    return;
                _diagMessages = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DiagMessages)));
                OnNotifyPropertyChanged();
            }
        }

        public DictionaryType Dictionary
        {
            get => _dictionary;
            set
            {
                if (Equals(_dictionary, value))
                    return;
                _dictionary = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DictionarySpecified)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Dictionary)));
                OnNotifyPropertyChanged();
            }
        }

        public bool DictionarySpecified => Dictionary?.DataTypes?.DataType.Get().Any() == true ||
                                           Dictionary?.Objects?.Object.Get().Any() == true ||
                                           Dictionary?.UnitTypes?.UnitType.Get().Any() == true;
        
        [XmlElement(IsNullable = true)]
        public ObservableCollection<string> DictionaryFile
        {
            get => _dictionaryFile;
            set
            {
                if (Equals(_dictionaryFile, value))
                    return;
                _dictionaryFile = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ESIParser.IDictionaryOwner.DictionaryFile"));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DictionaryFile)));
                OnNotifyPropertyChanged();
            }
        }

        string IDictionaryOwner.DictionaryFile => DictionaryFile.Get().Any() ? DictionaryFile[0] : null;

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
        public DeviceTypeProfileType()
        {
        }
        [GeneratedCode("PropertyChanged.Fody", "3.1.3.0"), DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
