/*
 * Describes one module entry of the device description: its name, three image strings, DC
 * operating mode name, profile, type, vendor data, a mailbox and three PDO-style lists. The class
 * derives from XMLData and adds its own PropertyChanged event. That event is raised by each setter
 * through OnNotifyPropertyChanged after an equality check, or directly through
 * RaisePropertyChanged with ready-made arguments. Only SRA_ParameterSupported is an XML attribute;
 * the rest are child elements, and the three collections are flattened so their items appear as
 * repeated elements. ToString yields the Name, or an empty string when none is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ESI42 {
	[Serializable]
	public class ModuleType : XMLData, System.ComponentModel.INotifyPropertyChanged
	{
		private Boolean _sRA_ParameterSupported;
		private String _dcOpModeName;
		private String _image16x14;
		private String _imageData16x14;
		private String _imageFile16x14;
		private ModuleTypeMailbox _mailbox;
		private String _name;
		private ProfileType _profile;
		/// <summary>
		/// RxPdo, SafetyParaMapping and TxPdo share the KSPdoType item type and stay null until
		/// assigned.
		/// </summary>
		private ObservableCollection<KSPdoType> _rxPdo;
		private ObservableCollection<KSPdoType> _safetyParaMapping;
		private ObservableCollection<KSPdoType> _txPdo;
		private ModuleTypeType _type;
		private VendorSpecificType _vendorSpecific;


		/// <summary>
		/// Written as an attribute named exactly SRA_ParameterSupported, so renaming the property
		/// changes the XML name too.
		/// </summary>
		[XmlAttribute]
        public bool SRA_ParameterSupported {
            get {
				return this._sRA_ParameterSupported;
            }
            set {
				if (this._sRA_ParameterSupported == value) {
					return;
				}
				this._sRA_ParameterSupported = value;
                this.OnNotifyPropertyChanged("SRA_ParameterSupported");	
            }
        }

		
        public string DcOpModeName {
            get {
				return this._dcOpModeName;
            }
            set {
				if (string.Equals(this._dcOpModeName, value, StringComparison.Ordinal)) {
					return;
				}
				this._dcOpModeName = value;
                this.OnNotifyPropertyChanged("DcOpModeName");	
            }
        }

		
        /// <summary>
        /// Image16x14, ImageData16x14 and ImageFile16x14 are separate strings with no link in this
        /// class; setting one neither clears nor updates the others.
        /// </summary>
        public string Image16x14 {
            get {
				return this._image16x14;
            }
            set {
				if (string.Equals(this._image16x14, value, StringComparison.Ordinal)) {
					return;
				}
				this._image16x14 = value;
                this.OnNotifyPropertyChanged("Image16x14");	
            }
        }

		
        public string ImageData16x14 {
            get {
				return this._imageData16x14;
            }
            set {
				if (string.Equals(this._imageData16x14, value, StringComparison.Ordinal)) {
					return;
				}
				this._imageData16x14 = value;
                this.OnNotifyPropertyChanged("ImageData16x14");	
            }
        }

		
        public string ImageFile16x14 {
            get {
				return this._imageFile16x14;
            }
            set {
				if (string.Equals(this._imageFile16x14, value, StringComparison.Ordinal)) {
					return;
				}
				this._imageFile16x14 = value;
                this.OnNotifyPropertyChanged("ImageFile16x14");	
            }
        }

		
        public ModuleTypeMailbox Mailbox {
            get {
				return this._mailbox;
            }
            set {
				// ModuleTypeMailbox does not override Equals, so this is an identity check: a new
				// instance with identical contents still raises Mailbox, and edits inside the
				// existing one raise nothing here.
				if (object.Equals(this._mailbox, value)) {
					return;
				}
				this._mailbox = value;
                this.OnNotifyPropertyChanged("Mailbox");	
            }
        }

		
        public string Name {
            get {
				return this._name;
            }
            set {
				if (string.Equals(this._name, value, StringComparison.Ordinal)) {
					return;
				}
				this._name = value;
                this.OnNotifyPropertyChanged("Name");	
            }
        }

		
        public ProfileType Profile {
            get {
				return this._profile;
            }
            set {
				if (object.Equals(this._profile, value)) {
					return;
				}
				this._profile = value;
                this.OnNotifyPropertyChanged("Profile");	
            }
        }

		/// <summary>
		/// Items are written as repeated RxPdo elements directly under the module, with no wrapping
		/// element; IsNullable lets a null item be written as a nil element.
		/// </summary>
		[XmlElement(IsNullable = true)]
        public ObservableCollection<KSPdoType> RxPdo {
            get {
				return this._rxPdo;
            }
            set {
				// This is a reference check, as with the other collections, so adding or removing
				// PDO entries does not raise RxPdo.
				if (object.Equals(this._rxPdo, value)) {
					return;
				}
				this._rxPdo = value;
                this.OnNotifyPropertyChanged("RxPdo");	
            }
        }

		[XmlElement(IsNullable = true)]
        public ObservableCollection<KSPdoType> SafetyParaMapping {
            get {
				return this._safetyParaMapping;
            }
            set {
				if (object.Equals(this._safetyParaMapping, value)) {
					return;
				}
				this._safetyParaMapping = value;
                this.OnNotifyPropertyChanged("SafetyParaMapping");	
            }
        }

		[XmlElement(IsNullable = true)]
        public ObservableCollection<KSPdoType> TxPdo {
            get {
				return this._txPdo;
            }
            set {
				if (object.Equals(this._txPdo, value)) {
					return;
				}
				this._txPdo = value;
                this.OnNotifyPropertyChanged("TxPdo");	
            }
        }

		
        public ModuleTypeType Type {
            get {
				return this._type;
            }
            set {
				// ModuleTypeType has no Equals override, so replacing it with an equal-looking new
				// instance counts as a change.
				if (object.Equals(this._type, value)) {
					return;
				}
				this._type = value;
                this.OnNotifyPropertyChanged("Type");	
            }
        }

		
        public VendorSpecificType VendorSpecific {
            get {
				return this._vendorSpecific;
            }
            set {
				if (object.Equals(this._vendorSpecific, value)) {
					return;
				}
				this._vendorSpecific = value;
                this.OnNotifyPropertyChanged("VendorSpecific");	
            }
        }

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Raises PropertyChanged with shared event arguments (see KSPropertyChangedArgs).
		/// </summary>
		protected void RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The null-conditional call reads the delegate once, the same race guard
			// OnNotifyPropertyChanged gets from its local copy; the caller owns e, so one args
			// object may be passed many times.
			this.PropertyChanged?.Invoke(this, e);
		}

		public override string ToString()
		{
			// Falls back to an empty string so display code never receives null when Name is
			// unset.
			return this.Name ?? "";
		}
	}
}
