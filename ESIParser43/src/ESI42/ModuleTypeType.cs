/*
 * Carries the type information of a module. Class name, numeric identity and PDO group number are
 * XML attributes, and Type is written as a child element. Each setter skips unchanged values
 * before notifying.
 */
using System;
using System.Xml.Serialization;

namespace ESI42 {
	[Serializable]
	public class ModuleTypeType : System.ComponentModel.INotifyPropertyChanged
	{
		private String _moduleClass;
		private UInt32 _moduleIdent;
		private Int32 _modulePdoGroup;
		private String _type;

		[XmlAttribute]
        public string ModuleClass {
            get {
				return this._moduleClass;
            }
            set {
				// Ordinal, case-sensitive comparison: changing only the letter case of the class
				// name raises ModuleClass.
				if (string.Equals(this._moduleClass, value, StringComparison.Ordinal)) {
					return;
				}
				this._moduleClass = value;
                this.OnNotifyPropertyChanged("ModuleClass");	
            }
        }

		/// <summary>
		/// XmlSerializer reads and writes this attribute as a plain decimal unsigned number; it has
		/// no text wrapper like IndexText in ModuleMailboxCoEInitCmdIndex, so no other notation is
		/// converted here.
		/// </summary>
		[XmlAttribute]
        public UInt32 ModuleIdent {
            get {
				return this._moduleIdent;
            }
            set {
				if (this._moduleIdent == value) {
					return;
				}
				this._moduleIdent = value;
                this.OnNotifyPropertyChanged("ModuleIdent");	
            }
        }

		/// <summary>
		/// Starts at 0 in a new instance, unlike the -1 start of ModulePdoGroup's fields, so an
		/// absent attribute reads back as 0.
		/// </summary>
		[XmlAttribute]
        public Int32 ModulePdoGroup {
            get {
				return this._modulePdoGroup;
            }
            set {
				if (this._modulePdoGroup == value) {
					return;
				}
				this._modulePdoGroup = value;
                this.OnNotifyPropertyChanged("ModulePdoGroup");	
            }
        }

        public string Type {
            get {
				return this._type;
            }
            set {
				if (string.Equals(this._type, value, StringComparison.Ordinal)) {
					return;
				}
				this._type = value;
                this.OnNotifyPropertyChanged("Type");	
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
	}
}
