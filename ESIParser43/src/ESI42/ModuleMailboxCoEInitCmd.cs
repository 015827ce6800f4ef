/*
 * Describes one initialization command in a CoE mailbox block. Two flags are stored as XML
 * attributes. Data, Index and SubIndex carry no XML attribute, so they are written as child
 * elements. Index is a ModuleMailboxCoEInitCmdIndex object rather than a number, so its text form
 * and slot flags travel with it. Setters return early when the value is unchanged and raise
 * PropertyChanged only after storing a new one.
 */
using System;
using System.Xml.Serialization;

namespace ESI42 {
	[Serializable]
	public class ModuleMailboxCoEInitCmd : System.ComponentModel.INotifyPropertyChanged
	{
		private Boolean _completeAccess;
		private Boolean _fixed;
		private CoEInitCmdData _data;
		private ModuleMailboxCoEInitCmdIndex _index;
		private UInt32 _subIndex;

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
        public Boolean Fixed {
            get {
				return this._fixed;
            }
            set {
				if (this._fixed == value) {
					return;
				}
				this._fixed = value;
                this.OnNotifyPropertyChanged("Fixed");	
            }
        }

        public CoEInitCmdData Data {
            get {
				return this._data;
            }
            set {
				// Uses object.Equals, so whether two values count as equal depends on whether
				// CoEInitCmdData overrides Equals; with no override, only the same instance is
				// treated as unchanged.
				if (object.Equals(this._data, value)) {
					return;
				}
				this._data = value;
                this.OnNotifyPropertyChanged("Data");	
            }
        }

        public ModuleMailboxCoEInitCmdIndex Index {
            get {
				return this._index;
            }
            set {
				// ModuleMailboxCoEInitCmdIndex has no Equals override, so a new instance with the
				// same number still raises Index.
				if (object.Equals(this._index, value)) {
					return;
				}
				this._index = value;
                this.OnNotifyPropertyChanged("Index");	
            }
        }

        /// <summary>
        /// Has no XML attribute, so XmlSerializer writes it as a child element holding a plain
        /// decimal number, unlike the object index, whose text goes through
        /// XmlExtensions.ToESIHexText.
        /// </summary>
        public UInt32 SubIndex {
            get {
				return this._subIndex;
            }
            set {
				if (this._subIndex == value) {
					return;
				}
				this._subIndex = value;
                this.OnNotifyPropertyChanged("SubIndex");	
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
