/*
 * Describes one channel by a display name, a profile number, additional info and a flag saying
 * whether a module overrides the channel. OverwrittenByModule is written as an XML attribute and
 * the rest as elements; each setter raises PropertyChanged only on a real change.
 */
namespace ESI42 {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable]
    public class ChannelInfo : INotifyPropertyChanged {
        
        private bool _overwrittenByModule;

        private int _addInfo;
        
        private string _displayName;
        
        private int _profileNo;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool OverwrittenByModule {
            get {
                return this._overwrittenByModule;
            }
            set {
                if ((this._overwrittenByModule.Equals(value) != true)) {
                    this._overwrittenByModule = value;
                    this.OnNotifyPropertyChanged("OverwrittenByModule");
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int ProfileNo {
            get {
                return this._profileNo;
            }
            set {
                if ((this._profileNo.Equals(value) != true)) {
                    this._profileNo = value;
                    this.OnNotifyPropertyChanged("ProfileNo");
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int AddInfo {
            get {
                return this._addInfo;
            }
            set {
                if ((this._addInfo.Equals(value) != true)) {
                    this._addInfo = value;
                    this.OnNotifyPropertyChanged("AddInfo");
                }
            }
        }
        
        public string DisplayName {
            get {
                return this._displayName;
            }
            set {
                // With no default declared, a non-null DisplayName is always written; a null one
                // produces no element.
                if ((string.Equals(this._displayName, value, System.StringComparison.Ordinal) != true)) {
                    this._displayName = value;
                    this.OnNotifyPropertyChanged("DisplayName");
                }
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler eh = PropertyChanged;
            if (!(eh is null))
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
