/*
 * Holds the default, minimum and maximum of an object entry, each in two forms: a byte collection
 * and a 32-bit number. It also stores a default string, a display name, a unit and a list of sub
 * items. The byte collections are hidden from XmlSerializer and exchanged through the matching
 * Text properties. Those properties convert with XmlExtensions.WriteHexBinary and ReadHexBinary
 * under the element names DefaultData, MaxData and MinData. Every setter skips unchanged values,
 * and the Text setters route the parsed bytes through the collection properties, so only the
 * collection's name is announced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESI42 {
	[Serializable]
	public class ObjectInfoType : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// The Data and Value forms of each limit are stored independently; nothing in this class
		/// keeps them in step.
		/// </summary>
		private ObservableCollection<byte> _defaultData;
		private string _defaultString;
		private UInt32 _defaultValue;
		private string _displayName;
		private ObservableCollection<byte> _maxData;
		private UInt32 _maxValue;
		private ObservableCollection<byte> _minData;
		private UInt32 _minValue;
		private ObservableCollection<ObjectInfoTypeSubItem> _subItem;
		private UInt32 _unit;

		/// <summary>
		/// Kept out of XML because DefaultDataText takes over the DefaultData element name.
		/// </summary>
		[XmlIgnore]
        public ObservableCollection<byte> DefaultData {
            get {
				return this._defaultData;
            }
            set {
				// ObservableCollection compares by reference here, so two collections holding the
				// same bytes still count as a change, and editing bytes in place raises nothing.
				if (object.Equals(this._defaultData, value)) {
					return;
				}
				this._defaultData = value;
                this.OnNotifyPropertyChanged("DefaultData");	
            }
        }

		[XmlElement("DefaultData")]
		public string DefaultDataText
		{
			get
			{
				// Converts on every read, so XmlSerializer and the setter's equality test both see
				// the current bytes rather than a cached string.
				return XmlExtensions.WriteHexBinary(this.DefaultData);
			}
			set
			{
				// Reading DefaultDataText re-encodes the current bytes; if they already match the
				// incoming text, parsing is skipped and no event fires.
				if (string.Equals(this.DefaultDataText, value, StringComparison.Ordinal)) 
				{
					return;
				}
				// Raises DefaultData, not DefaultDataText, through the collection setter.
				this.DefaultData = XmlExtensions.ReadHexBinary(value);
			}
		}

		
        public string DefaultString {
            get {
				return this._defaultString;
            }
            set {
				if (string.Equals(this._defaultString, value, StringComparison.Ordinal)) {
					return;
				}
				this._defaultString = value;
                this.OnNotifyPropertyChanged("DefaultString");	
            }
        }

		/// <summary>
		/// Declares 0 as the default, the same value a new instance holds.
		/// </summary>
		[DefaultValue(0)]
		
        public UInt32 DefaultValue {
            get {
				return this._defaultValue;
            }
            set {
				if (this._defaultValue == value) {
					return;
				}
				this._defaultValue = value;
                this.OnNotifyPropertyChanged("DefaultValue");	
            }
        }

		
        public string DisplayName {
            get {
				return this._displayName;
            }
            set {
				if (string.Equals(this._displayName, value, StringComparison.Ordinal)) {
					return;
				}
				this._displayName = value;
                this.OnNotifyPropertyChanged("DisplayName");	
            }
        }

		[XmlIgnore]
        public ObservableCollection<byte> MaxData {
            get {
				return this._maxData;
            }
            set {
				if (object.Equals(this._maxData, value)) {
					return;
				}
				this._maxData = value;
                this.OnNotifyPropertyChanged("MaxData");	
            }
        }

		[XmlElement("MaxData")]
		public string MaxDataText
		{
			get
			{
				// Same conversion pattern as DefaultDataText, under the MaxData element name.
				return XmlExtensions.WriteHexBinary(this.MaxData);
			}
			set
			{
				// Setting text that matches the current encoding of MaxData is a no-op; otherwise
				// MaxData is replaced and raised.
				if (string.Equals(this.MaxDataText, value, StringComparison.Ordinal)) 
				{
					return;
				}
				this.MaxData = XmlExtensions.ReadHexBinary(value);
			}
		}

		[DefaultValue(0)]
		
        public UInt32 MaxValue {
            get {
				return this._maxValue;
            }
            set {
				if (this._maxValue == value) {
					return;
				}
				this._maxValue = value;
                this.OnNotifyPropertyChanged("MaxValue");	
            }
        }

		[XmlIgnore]
        public ObservableCollection<byte> MinData {
            get {
				return this._minData;
            }
            set {
				if (object.Equals(this._minData, value)) {
					return;
				}
				this._minData = value;
                this.OnNotifyPropertyChanged("MinData");	
            }
        }

		[XmlElement("MinData")]
		public string MinDataText
		{
			get
			{
				// Same conversion pattern as DefaultDataText, under the MinData element name.
				return XmlExtensions.WriteHexBinary(this.MinData);
			}
			set
			{
				if (string.Equals(this.MinDataText, value, StringComparison.Ordinal)) 
				{
					return;
				}
				this.MinData = XmlExtensions.ReadHexBinary(value);
			}
		}

		[DefaultValue(0)]
		
        public UInt32 MinValue {
            get {
				return this._minValue;
            }
            set {
				if (this._minValue == value) {
					return;
				}
				this._minValue = value;
                this.OnNotifyPropertyChanged("MinValue");	
            }
        }

		/// <summary>
		/// Each ObjectInfoTypeSubItem is written as its own SubItem element inside this one,
		/// without a wrapper element.
		/// </summary>
		[XmlElement(IsNullable = true)]
        public ObservableCollection<ObjectInfoTypeSubItem> SubItem {
            get {
				return this._subItem;
            }
            set {
				if (object.Equals(this._subItem, value)) {
					return;
				}
				this._subItem = value;
                this.OnNotifyPropertyChanged("SubItem");	
            }
        }

		[DefaultValue(0)]
		
        public UInt32 Unit {
            get {
				return this._unit;
            }
            set {
				if (this._unit == value) {
					return;
				}
				this._unit = value;
                this.OnNotifyPropertyChanged("Unit");	
            }
        }

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			// Same local-copy guard as the other classes; every notification of this type passes
			// through here.
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
