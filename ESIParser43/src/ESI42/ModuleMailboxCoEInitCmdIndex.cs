/*
 * Holds the object index of an init command together with two slot-dependency flags. The numeric
 * Index is hidden from XmlSerializer and exchanged through IndexText instead. IndexText is written
 * as the Index element and converted by XmlExtensions.ToESIHexText and FromESIHexText. Callers
 * work with a number while the file keeps its text form.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESI42 {
	[Serializable]
	public class ModuleMailboxCoEInitCmdIndex : System.ComponentModel.INotifyPropertyChanged
	{
		private UInt32 _index;
		private Boolean _dependOnSlot;
		private Boolean _dependOnSlotGroup;

		[XmlAttribute]
        public bool DependOnSlot {
            get {
				return this._dependOnSlot;
            }
            set {
				if (this._dependOnSlot == value) {
					return;
				}
				this._dependOnSlot = value;
                this.OnNotifyPropertyChanged("DependOnSlot");	
            }
        }

		[XmlAttribute]
        public Boolean DependOnSlotGroup {
            get {
				return this._dependOnSlotGroup;
            }
            set {
				if (this._dependOnSlotGroup == value) {
					return;
				}
				this._dependOnSlotGroup = value;
                this.OnNotifyPropertyChanged("DependOnSlotGroup");	
            }
        }

		/// <summary>
		/// IndexText already uses the element name Index, so serializing this property as well
		/// would give two members the same XML name.
		/// </summary>
		[XmlIgnore]
        public UInt32 Index {
            get {
				return this._index;
            }
            set {
				if (this._index == value) {
					return;
				}
				this._index = value;
                this.OnNotifyPropertyChanged("Index");	
            }
        }

		[XmlElement("Index")]
		public string IndexText
		{
			get
			{
				// Converts on every read, so the text always reflects the current number and is
				// never cached.
				return XmlExtensions.ToESIHexText(this.Index);
			}
			set
			{
				// Comparing against the current text skips the conversion when the incoming text
				// matches; otherwise the parsed number goes through Index, so subscribers see an
				// Index change and never an IndexText change.
				if (string.Equals(this.IndexText, value, StringComparison.Ordinal)) 
				{
					return;
				}
				this.Index = XmlExtensions.FromESIHexText(value);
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
