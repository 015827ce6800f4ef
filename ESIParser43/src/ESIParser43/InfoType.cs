/*
 * Groups several nested descriptors under one bindable object: feature, electrical, controller,
 * mailbox and state machine objects, lists of execution units and ports, two identification
 * values, StationAliasSupported held as text and a vendor-specific block. Every setter checks for
 * a real change first, then raises PropertyChanged. It compares nested objects and lists with
 * object.Equals, identification values numerically and the string ordinally. Nothing is created
 * eagerly, so readers must allow for null nested objects and null lists when the XML lacks those
 * elements.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class InfoType : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Every field starts at its CLR default: null for the objects, lists and string, 0 for
        /// IdentificationAdo and false for IdentificationReg134.
        /// </summary>
        private DeviceFeature _DeviceFeature;
        private Electrical _Electrical;
        private EtherCATController _EtherCATController;
        private System.Collections.ObjectModel.ObservableCollection<ExecutionUnit> _ExecutionUnit;
        private uint _IdentificationAdo;
        private bool _IdentificationReg134;
        private InfoTypeMailbox _Mailbox;
        private System.Collections.ObjectModel.ObservableCollection<Port> _Port;
        private InfoTypeStateMachine _StateMachine;
        private string _StationAliasSupported;
        private VendorSpecificType _VendorSpecific;

        public DeviceFeature DeviceFeature
        {
            get
            {
                return _DeviceFeature;
            }
            set
            {
                // object.Equals compares instances unless the nested type overrides Equals, so
                // assigning a copy with equal content can still raise a notification.
                if ((object.Equals(this._DeviceFeature, value) != true))
                {
                    _DeviceFeature = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("DeviceFeature");
                }
            }
        }
        public Electrical Electrical
        {
            get
            {
                return _Electrical;
            }
            set
            {
                if ((object.Equals(this._Electrical, value) != true))
                {
                    _Electrical = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Electrical");
                }
            }
        }
        public EtherCATController EtherCATController
        {
            get
            {
                return _EtherCATController;
            }
            set
            {
                if ((object.Equals(this._EtherCATController, value) != true))
                {
                    _EtherCATController = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("EtherCATController");
                }
            }
        }
        /// <summary>
        /// The units are written as repeated ExecutionUnit elements directly inside this element,
        /// without a wrapper; because IsNullable is true, a null item is written with xsi:nil.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<ExecutionUnit> ExecutionUnit
        {
            get
            {
                return _ExecutionUnit;
            }
            set
            {
                // ObservableCollection uses reference equality, so a new list always notifies even
                // if its items match, while edits to the existing list only raise its
                // CollectionChanged.
                if ((object.Equals(this._ExecutionUnit, value) != true))
                {
                    _ExecutionUnit = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("ExecutionUnit");
                }
            }
        }
        /// <summary>
        /// DefaultValue initializes nothing; the field is 0 because uint fields start at 0. The
        /// attribute only declares 0 as the default that serializers and designers may compare
        /// against.
        /// </summary>
        [DefaultValue(0)]
        public uint IdentificationAdo
        {
            get
            {
                return _IdentificationAdo;
            }
            set
            {
                if ((this._IdentificationAdo != value))
                {
                    _IdentificationAdo = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("IdentificationAdo");
                }
            }
        }
        /// <summary>
        /// With no DefaultValue, this flag is always serialized, false included.
        /// </summary>
        public bool IdentificationReg134
        {
            get
            {
                return _IdentificationReg134;
            }
            set
            {
                if ((this._IdentificationReg134 != value))
                {
                    _IdentificationReg134 = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("IdentificationReg134");
                }
            }
        }
        public InfoTypeMailbox Mailbox
        {
            get
            {
                return _Mailbox;
            }
            set
            {
                if ((object.Equals(this._Mailbox, value) != true))
                {
                    _Mailbox = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Mailbox");
                }
            }
        }
        /// <summary>
        /// Same mapping as ExecutionUnit: each port becomes a sibling Port element, and null
        /// entries are written as nil elements.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<Port> Port
        {
            get
            {
                return _Port;
            }
            set
            {
                if ((object.Equals(this._Port, value) != true))
                {
                    _Port = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Port");
                }
            }
        }
        public InfoTypeStateMachine StateMachine
        {
            get
            {
                return _StateMachine;
            }
            set
            {
                if ((object.Equals(this._StateMachine, value) != true))
                {
                    _StateMachine = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("StateMachine");
                }
            }
        }
        /// <summary>
        /// Held as a string, not a bool, so text read from XML is kept as written and compared
        /// ordinally, with case differences counting as a change.
        /// </summary>
        public string StationAliasSupported
        {
            get
            {
                return _StationAliasSupported;
            }
            set
            {
                if ((string.Equals(_StationAliasSupported, value, System.StringComparison.Ordinal) != true))
                {
                    _StationAliasSupported = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("StationAliasSupported");
                }
            }
        }
        public VendorSpecificType VendorSpecific
        {
            get
            {
                return _VendorSpecific;
            }
            set
            {
                if ((object.Equals(this._VendorSpecific, value) != true))
                {
                    _VendorSpecific = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("VendorSpecific");
                }
            }
        }
        /// <summary>
        /// Takes a snapshot of the handler before the null check; with no subscribers, a change is
        /// stored silently.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
