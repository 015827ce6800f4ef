/*
 * Describes one module as a tree of XML elements: its type, mailbox, profile, three PdoType lists,
 * display strings and a vendor-specific block. It also exposes the module ident to
 * IBasicEsiModuleInfo users by reading it from Type, and exposes the vendor block's KSModuleInfo
 * through KS. Each setter stores a new value only when it differs and then raises PropertyChanged.
 * Neither forwarding member raises an event of its own, so listeners must watch Type and
 * VendorSpecific instead.
 */
namespace ESIParser43 {
    using System.Collections.ObjectModel;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using System.Xml;

    [Serializable]
    public class ModuleType : INotifyPropertyChanged, IBasicEsiModuleInfo
    {
        /// <summary>
        /// This is the only field created up front, so KS works on a freshly built object. Every
        /// other reference field starts null.
        /// </summary>
        private KSVendorSpecificType _vendorSpecific = new KSVendorSpecificType();
        private bool _sRA_ParameterSupported;
        private string _dcOpModeName;
        private string _image16x14;
        private string _imageData16x14;
        private string _imageFile16x14;
        private ModuleTypeMailbox _mailbox;
        private string _name;
        private ProfileType _profile;
        private ObservableCollection<PdoType> _rxPdo;
        private ObservableCollection<PdoType> _safetyParaMapping;
        private ObservableCollection<PdoType> _txPdo;
        private ModuleTypeType _type;

        /// <summary>
        /// An explicit implementation, visible only through the interface. It reads Type each time,
        /// so if Type is null this throws NullReferenceException.
        /// </summary>
        uint IBasicEsiModuleInfo.ModuleIdent => this.Type.ModuleIdent;

        /// <summary>
        /// The only member written as an attribute on the module element. The rest become child
        /// elements.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SRA_ParameterSupported
        {
            get
            {
                return this._sRA_ParameterSupported;
            }
            set
            {
                if ((this._sRA_ParameterSupported == value))
                {
                    return;
                }
                this._sRA_ParameterSupported = value;
                OnNotifyPropertyChanged(nameof(SRA_ParameterSupported));
            }
        }

        public string DcOpModeName
        {
            get
            {
                return this._dcOpModeName;
            }
            set
            {
                // All string setters here compare ordinally and case-sensitively, so a
                // null-to-null write is silent while a change in case is reported.
                if ((string.Equals(this._dcOpModeName, value, StringComparison.Ordinal)))
                {
                    return;
                }
                this._dcOpModeName = value;
                OnNotifyPropertyChanged(nameof(DcOpModeName));
            }
        }

        public string Image16x14
        {
            get
            {
                return this._image16x14;
            }
            set
            {
                if ((string.Equals(this._image16x14, value, StringComparison.Ordinal)))
                {
                    return;
                }
                this._image16x14 = value;
                OnNotifyPropertyChanged(nameof(Image16x14));
            }
        }

        public string ImageData16x14
        {
            get
            {
                return this._imageData16x14;
            }
            set
            {
                if ((string.Equals(this._imageData16x14, value, StringComparison.Ordinal)))
                {
                    return;
                }
                this._imageData16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageData16x14));
            }
        }

        public string ImageFile16x14
        {
            get
            {
                return this._imageFile16x14;
            }
            set
            {
                if ((string.Equals(this._imageFile16x14, value, StringComparison.Ordinal)))
                {
                    return;
                }
                this._imageFile16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageFile16x14));
            }
        }

        public ModuleTypeMailbox Mailbox
        {
            get
            {
                return this._mailbox;
            }
            set
            {
                // A reference-typed setter uses object.Equals, which checks for reference identity
                // and null and then calls the type's own Equals. Changes made inside the existing
                // mailbox object are not reported here.
                if (object.Equals(this._mailbox, value))
                {
                    return;
                }
                this._mailbox = value;
                OnNotifyPropertyChanged(nameof(Mailbox));
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if ((string.Equals(this._name, value, StringComparison.Ordinal)))
                {
                    return;
                }
                this._name = value;
                OnNotifyPropertyChanged(nameof(Name));
            }
        }

        public ProfileType Profile
        {
            get
            {
                return this._profile;
            }
            set
            {
                if (object.Equals(this._profile, value))
                {
                    return;
                }
                this._profile = value;
                OnNotifyPropertyChanged(nameof(Profile));
            }
        }

        /// <summary>
        /// With XmlElement, each PDO is written as its own RxPdo element directly under the module,
        /// with no wrapper.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<PdoType> RxPdo
        {
            get
            {
                return this._rxPdo;
            }
            set
            {
                if (object.Equals(this._rxPdo, value))
                {
                    return;
                }
                this._rxPdo = value;
                OnNotifyPropertyChanged(nameof(RxPdo));
            }
        }

        /// <summary>
        /// This list is serialized the same way as RxPdo and TxPdo, and may also be null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<PdoType> SafetyParaMapping
        {
            get
            {
                return this._safetyParaMapping;
            }
            set
            {
                if (object.Equals(this._safetyParaMapping, value))
                {
                    return;
                }
                this._safetyParaMapping = value;
                OnNotifyPropertyChanged(nameof(SafetyParaMapping));
            }
        }

        /// <summary>
        /// Adding or removing PDOs raises CollectionChanged on the list, not PropertyChanged here,
        /// because the setter sees the same reference.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<PdoType> TxPdo
        {
            get
            {
                return this._txPdo;
            }
            set
            {
                if (object.Equals(this._txPdo, value))
                {
                    return;
                }
                this._txPdo = value;
                OnNotifyPropertyChanged(nameof(TxPdo));
            }
        }

        /// <summary>
        /// The interface's ModuleIdent reads through this property, so setting null breaks that
        /// member until a new Type is set.
        /// </summary>
        public ModuleTypeType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                if (object.Equals(this._type, value))
                {
                    return;
                }
                this._type = value;
                OnNotifyPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// Null is accepted here, and any later read of KS then throws.
        /// </summary>
        public KSVendorSpecificType VendorSpecific
        {
            get
            {
                return this._vendorSpecific;
            }
            set
            {
                if (object.Equals(this._vendorSpecific, value))
                {
                    return;
                }
                this._vendorSpecific = value;
                OnNotifyPropertyChanged(nameof(VendorSpecific));
            }
        }

        /// <summary>
        /// This is computed on each access and has no setter. Replacing VendorSpecific changes its
        /// result but raises the event only under the name VendorSpecific.
        /// </summary>
        public KSModuleInfo KS => VendorSpecific.KSModuleInfo;

        public event PropertyChangedEventHandler PropertyChanged;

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
