/*
 * Holds the values of one XML element as properties a UI can bind to: most map to XML attributes,
 * and every setter stores the value and then raises PropertyChanged under that property's own
 * name. XmlSerializer fills an instance by calling the default constructor and then one setter per
 * attribute present. Each of those calls fires a notification, but a freshly built object has no
 * handlers attached yet.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
	[System.Serializable]
	public class DeviceTypeSm : INotifyPropertyChanged
	{
		/// <summary>
		/// Backing fields start at their type defaults (null, 0, false). Those defaults are what
		/// the properties report when the XML leaves out the matching attribute or element.
		/// </summary>
		private string _sm;
		private uint _controlByte;
		private uint _defaultSize;
		private bool _dependOnInputState;
		private uint _enable;
		private bool _fixedAssignment;
		private bool _frameRepeatSupport;
		private uint _maxSize;
		private uint _minSize;
		private uint _oneByteMode;
		private bool _opOnly;
		private bool _separateFrame;
		private bool _separateSu;
		private uint _startAddress;
		private bool _virtual;
		private bool _watchdog;

		/// <summary>
		/// Read and written as an XML attribute. XmlSerializer expects plain decimal text within
		/// the uint range, so a negative or non-numeric value makes deserialization throw.
		/// </summary>
		[XmlAttribute]
		public uint ControlByte
		{
			get
			{
				return _controlByte;
			}
			set
			{
				_controlByte = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint DefaultSize
		{
			get
			{
				return _defaultSize;
			}
			set
			{
				_defaultSize = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool DependOnInputState
		{
			get
			{
				return _dependOnInputState;
			}
			set
			{
				_dependOnInputState = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint Enable
		{
			get
			{
				return _enable;
			}
			set
			{
				_enable = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool FixedAssignment
		{
			get
			{
				return _fixedAssignment;
			}
			set
			{
				_fixedAssignment = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool FrameRepeatSupport
		{
			get
			{
				return _frameRepeatSupport;
			}
			set
			{
				_frameRepeatSupport = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint MaxSize
		{
			get
			{
				return _maxSize;
			}
			set
			{
				_maxSize = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint MinSize
		{
			get
			{
				return _minSize;
			}
			set
			{
				_minSize = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint OneByteMode
		{
			get
			{
				return _oneByteMode;
			}
			set
			{
				_oneByteMode = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool OpOnly
		{
			get
			{
				return _opOnly;
			}
			set
			{
				_opOnly = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool SeparateFrame
		{
			get
			{
				return _separateFrame;
			}
			set
			{
				_separateFrame = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool SeparateSu
		{
			get
			{
				return _separateSu;
			}
			set
			{
				_separateSu = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint StartAddress
		{
			get
			{
				return _startAddress;
			}
			set
			{
				_startAddress = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool Virtual
		{
			get
			{
				return _virtual;
			}
			set
			{
				_virtual = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool Watchdog
		{
			get
			{
				return _watchdog;
			}
			set
			{
				_watchdog = value;
				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Has no XmlAttribute, so XmlSerializer maps this public read/write string by default as a
		/// child element named after the property, not as an attribute.
		/// </summary>
		public string Sm
		{
			get
			{
				return _sm;
			}
			set
			{
				_sm = value;
				OnNotifyPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// [CallerMemberName] lets each setter call this with no argument and still pass its own
		/// property name. The null-conditional call does nothing when nobody has subscribed. It
		/// fires on every assignment, even when the new value equals the old one, and being virtual
		/// lets a subclass intercept every notification.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
