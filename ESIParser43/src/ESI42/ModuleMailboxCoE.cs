/*
 * Holds one CoE mailbox settings block of a module as XML-serializable data. Seven flags and an
 * EDS file name are XML attributes, and InitCmd holds a list of ModuleMailboxCoEInitCmd entries
 * written as child elements. Every setter compares the new value with the stored one and returns
 * early on a match. PropertyChanged is therefore raised only on a real change, after the field is
 * updated. All notifications go through OnNotifyPropertyChanged with the property name spelled
 * out.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ESI42 {
	[Serializable]
	public class ModuleMailboxCoE : System.ComponentModel.INotifyPropertyChanged
	{
		private Boolean _completeAccess;
		private String _edsFile;
		private Boolean _moduleOD;
		private Boolean _pdoAssign;
		private Boolean _pdoConfig;
		private Boolean _pdoUpload;
		private Boolean _sdoInfo;
		private Boolean _segmentedSdo;
		/// <summary>
		/// Null until a setter or the deserializer assigns it; the getter never creates a list, so
		/// readers must handle a missing one.
		/// </summary>
		private ObservableCollection<ModuleMailboxCoEInitCmd> _initCmd;

		/// <summary>
		/// Serialized as an XML attribute named after the property, so renaming the property
		/// renames the attribute; if the attribute is absent, the value stays false.
		/// </summary>
		[XmlAttribute]
        public bool CompleteAccess {
            get {
				return this._completeAccess;
            }
            set {
				if (this._completeAccess == value) {
					return;
				}
				this._completeAccess = value;
                this.OnNotifyPropertyChanged("CompleteAccess");	
            }
        }

		[XmlAttribute]
        public string EdsFile {
            get {
				return this._edsFile;
            }
            set {
				// Ordinal comparison is case-sensitive, so changing only letter case counts as a
				// change and raises the event; null compared with null counts as equal.
				if (string.Equals(this._edsFile, value, StringComparison.Ordinal)) {
					return;
				}
				this._edsFile = value;
                this.OnNotifyPropertyChanged("EdsFile");	
            }
        }

		[XmlAttribute]
        public Boolean ModuleOD {
            get {
				return this._moduleOD;
            }
            set {
				if (this._moduleOD == value) {
					return;
				}
				this._moduleOD = value;
                this.OnNotifyPropertyChanged("ModuleOD");	
            }
        }

		[XmlAttribute]
        public Boolean PdoAssign {
            get {
				return this._pdoAssign;
            }
            set {
				if (this._pdoAssign == value) {
					return;
				}
				this._pdoAssign = value;
                this.OnNotifyPropertyChanged("PdoAssign");	
            }
        }

		[XmlAttribute]
        public Boolean PdoConfig {
            get {
				return this._pdoConfig;
            }
            set {
				if (this._pdoConfig == value) {
					return;
				}
				this._pdoConfig = value;
                this.OnNotifyPropertyChanged("PdoConfig");	
            }
        }

		[XmlAttribute]
        public Boolean PdoUpload {
            get {
				return this._pdoUpload;
            }
            set {
				if (this._pdoUpload == value) {
					return;
				}
				this._pdoUpload = value;
                this.OnNotifyPropertyChanged("PdoUpload");	
            }
        }

		[XmlAttribute]
        public bool SdoInfo {
            get {
				return this._sdoInfo;
            }
            set {
				if (this._sdoInfo == value) {
					return;
				}
				this._sdoInfo = value;
                this.OnNotifyPropertyChanged("SdoInfo");	
            }
        }

		[XmlAttribute]
        public bool SegmentedSdo {
            get {
				return this._segmentedSdo;
            }
            set {
				if (this._segmentedSdo == value) {
					return;
				}
				this._segmentedSdo = value;
                this.OnNotifyPropertyChanged("SegmentedSdo");	
            }
        }

		/// <summary>
		/// With XmlElement on a collection, XmlSerializer writes each item as its own InitCmd
		/// element directly under this one, with no wrapping list element.
		/// </summary>
		[XmlElement(IsNullable = true)]
        public ObservableCollection<ModuleMailboxCoEInitCmd> InitCmd {
            get {
				return this._initCmd;
            }
            set {
				// ObservableCollection does not override Equals, so this is a reference test:
				// assigning the same instance is ignored, and edits inside the collection never
				// raise this object's PropertyChanged.
				if (object.Equals(this._initCmd, value)) {
					return;
				}
				this._initCmd = value;
                this.OnNotifyPropertyChanged("InitCmd");	
            }
        }

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The caller's member name fills propertyName only when no argument is given; every setter
		/// here passes the name explicitly.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			// Copying the delegate first means a handler removed on another thread between the
			// null test and the call cannot cause a NullReferenceException.
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
