/*
 * Maps profile data (ProfileNo, channel information, diagnostics, dictionary and vendor-specific
 * parts) and a list of name/value properties to XML for XmlSerializer, with PropertyChanged raised
 * from the setters. Each setter returns early when the new value equals the stored one. Strings
 * are compared ordinally, objects and collections through object.Equals. Otherwise the setter
 * stores the value and raises the event with the property's name. ProfileType refers to
 * ProfileTypeChannelInfo and to dictionary, diagnostics and vendor types defined elsewhere, and
 * DictionarySpecified decides whether its Dictionary is written. Properties wraps a collection of
 * PropertyType items.
 */
namespace ESI42 {
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using PropertyChanged;


    [Serializable()]
    public class ProfileType : INotifyPropertyChanged {
    
        private int _profileNo;
        
        private int _addInfo;
        
        private int _channelCount;
        
        private ProfileTypeChannelInfo _channelInfo;
        
        private string _diagFile;
        
        /// <summary>
        /// Has no initializer, so DiagMessages stays null until it is assigned or filled from XML.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DiagnosticsType> _diagMessages;

        private DictionaryType _dictionary;

        private string _dictionaryFile;

        private VendorSpecificType _vendorSpecific;

        /// <summary>
        /// With DefaultValue(0), a ProfileNo of 0 is left out when writing. A missing element
        /// leaves the field at the int default of 0, so both cases read back alike.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute()]
        [DefaultValueAttribute(0)]
        public int ProfileNo {
            get {
                return this._profileNo;
            }
            set {
                if ((this._profileNo == value))
                    return;

                this._profileNo = value;
                OnNotifyPropertyChanged("ProfileNo");
            }
        }
        
        public int AddInfo {
            get {
                return this._addInfo;
            }
            set {
                if ((this._addInfo == value))
                    return;

                this._addInfo = value;
                OnNotifyPropertyChanged ("AddInfo");
            }
        }
        
        public int ChannelCount {
            get {
                return this._channelCount;
            }
            set {
                if ((this._channelCount == value))
                    return;

                this._channelCount = value;
                OnNotifyPropertyChanged ("ChannelCount");
            }
        }
        
        public ProfileTypeChannelInfo ChannelInfo {
            get {
                return this._channelInfo;
            }
            set {
                if (object.Equals (this._channelInfo, value))
                    return;

                this._channelInfo = value;
                OnNotifyPropertyChanged ("ChannelInfo");
            }
        }
        
        public string DiagFile {
            get {
                return this._diagFile;
            }
            set {
                if (string.Equals (this._diagFile, value, StringComparison.Ordinal))
                    return;

                this._diagFile = value;
                OnNotifyPropertyChanged ("DiagFile");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<DiagnosticsType> DiagMessages {
            get {
                return this._diagMessages;
            }
            set {
                if (object.Equals (this._diagMessages, value))
                    return;

                this._diagMessages = value;
                OnNotifyPropertyChanged ("DiagMessages");
            }
        }
        
        /// <summary>
        /// Replacing the dictionary can change what DictionarySpecified returns, but no
        /// PropertyChanged is raised for DictionarySpecified itself.
        /// </summary>
        public DictionaryType Dictionary {
            get {
                return this._dictionary;
            }
            set {
                if (object.Equals (this._dictionary, value))
                    return;

                this._dictionary = value;
                OnNotifyPropertyChanged ("Dictionary");
            }
        }
        
        /// <summary>
        /// XmlSerializer treats a public bool named DictionarySpecified as the switch for writing
        /// Dictionary, so that element is written only when this returns true. The null-conditional
        /// chain hands null to ESIBase.Utils.Get whenever Dictionary or one of its intermediate
        /// members is missing. The short-circuit || checks data types, then objects, then unit
        /// types, and returns true at the first list that has an item. For a dictionary holding
        /// only unit types, the first two Any calls return false and the third returns true.
        /// </summary>
        public bool DictionarySpecified {
            get {
                return (ESIBase.Utils.Get<DataTypeType>(Dictionary?.DataTypes?.DataType).Any() ||
                        ESIBase.Utils.Get<ObjectType>(Dictionary?.Objects?.Object).Any() ||
                        ESIBase.Utils.Get<UnitTypeType>(Dictionary?.UnitTypes?.UnitType).Any());
            }
        }

        public string DictionaryFile {
            get {
                return this._dictionaryFile;
            }
            set {
                if (string.Equals (this._dictionaryFile, value, StringComparison.Ordinal))
                    return;

                this._dictionaryFile = value;
                OnNotifyPropertyChanged ("DictionaryFile");
            }
        }
        
        public VendorSpecificType VendorSpecific {
            get {
                return this._vendorSpecific;
            }
            set {
                if (object.Equals (this._vendorSpecific, value))
                    return;

                this._vendorSpecific = value;
                OnNotifyPropertyChanged ("VendorSpecific");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass their names explicitly, so the CallerMemberName default applies only when
        /// this is called with no argument.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// OverwrittenByModule is an attribute with no DefaultValue, so it is written even when false.
    /// AddInfo, DisplayName and ProfileNo become child elements.
    /// </summary>
    [Serializable]
    public class ProfileTypeChannelInfo : INotifyPropertyChanged {

        private bool _overwrittenByModule;

        private int _addInfo;

        private string _displayName;

        private int _profileNo;

        [XmlAttribute]
        public bool OverwrittenByModule {
            get {
                return this._overwrittenByModule;
            }
            set {
                if (this._overwrittenByModule == value)
                    return;

                this._overwrittenByModule = value;
                OnNotifyPropertyChanged("OverwrittenByModule");
            }
        }

        public int AddInfo {
            get {
                return this._addInfo;
            }
            set {
                if (this._addInfo == value)
                    return;

                this._addInfo = value;
                OnNotifyPropertyChanged("AddInfo");
            }
        }

        public string DisplayName {
            get {
                return this._displayName;
            }
            set {
                if (string.Equals(this._displayName, value, StringComparison.Ordinal))
                    return;

                this._displayName = value;
                OnNotifyPropertyChanged("DisplayName");
            }
        }

        public int ProfileNo {
            get {
                return this._profileNo;
            }
            set {
                if (this._profileNo == value)
                    return;

                this._profileNo = value;
                OnNotifyPropertyChanged("ProfileNo");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// Its only member is a list of PropertyType, which is null until assigned. XmlElement makes
    /// each item a Property element directly inside this container.
    /// </summary>
    [Serializable]
    public class Properties : INotifyPropertyChanged {
        
        private ObservableCollection<PropertyType> _property;

        [XmlElement(IsNullable = true)]
        public ObservableCollection<PropertyType> Property {
            get {
                return this._property;
            }
            set {
                if (object.Equals(this._property, value))
                    return;

                this._property = value;
                OnNotifyPropertyChanged("Property");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    
    /// <summary>
    /// A Name and Value pair with a description, all three written as child elements. Ordinal
    /// comparison means a change in letter case alone counts as a change and raises
    /// PropertyChanged.
    /// </summary>
    [Serializable]
    public class PropertyType : INotifyPropertyChanged {

        private string _desc;

        private string _name;

        private string _value;

        public string Desc {
            get {
                return this._desc;
            }
            set {
                if (string.Equals(this._desc, value, StringComparison.Ordinal))
                    return;

                this._desc = value;
                OnNotifyPropertyChanged("Desc");
            }
        }

        public string Name {
            get {
                return this._name;
            }
            set {
                if (string.Equals (this._name, value, StringComparison.Ordinal))
                    return;

                this._name = value;
                OnNotifyPropertyChanged ("Name");
            }
        }

        public string Value {
            get {
                return this._value;
            }
            set {
                if (string.Equals(this._value, value, StringComparison.Ordinal))
                    return;

                this._value = value;
                OnNotifyPropertyChanged("Value");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
