/*
 * Defines the data classes of the ESI42 model, which XmlSerializer can read and write and which
 * raise change notifications for data binding. Each class keeps its values in private fields
 * behind properties. A setter ignores a value equal to the current one; otherwise it stores the
 * value and raises PropertyChanged with that property's name, so listeners hear only real changes.
 * Properties marked XmlAttribute map to XML attributes, and the rest map to child elements. Byte
 * collections are hidden from the serializer. Each is mirrored by a string property that converts
 * through XmlExtensions, and the serializer reads and writes that string instead.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using PropertyChanged;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;

namespace ESI42
{
	/// <summary>
	/// Four of the five values carry XmlAttribute and are written as attributes of this element.
	/// ShiftTimeSync1 has no XmlAttribute, so XmlSerializer writes it as a child element holding
	/// the number.
	/// </summary>
	[Serializable]
	public class ShiftTimeSync1Class:  INotifyPropertyChanged
	{
		private int _shiftTimeSync1;
		private int _factor;
		private bool _input;
		private int _inputDelayTime;
		private int _outputDelayTime;

		[XmlAttribute]
		public int Factor
		{ 
			get
			{
				return _factor;
			}
			set
			{
				// Value types are compared with ==, so setting Factor from 3 to 3 returns here and
				// raises nothing, while 3 to 4 stores 4 and raises one event named "Factor".
				if (_factor==value)
					return;
				
				_factor = value;
				OnNotifyPropertyChanged("Factor");
			}
		}

		[XmlAttribute]
		public  bool Input
		{ 
			get
			{
				return _input;
			}
			set
			{
				if (_input==value)
					return;
				
				_input = value;
				OnNotifyPropertyChanged("Input");
			}
		}

		[XmlAttribute]
		public int InputDelayTime
		{ 
			get
			{
				return _inputDelayTime;
			}
			set
			{
				if (_inputDelayTime==value)
					return;
				
				_inputDelayTime = value;
				OnNotifyPropertyChanged("InputDelayTime");
			}
		}

		[XmlAttribute]
		public int OutputDelayTime
		{ 
			get
			{
				return _outputDelayTime;
			}
			set
			{
				if (_outputDelayTime==value)
					return;
				
				_outputDelayTime = value;
				OnNotifyPropertyChanged("OutputDelayTime");
			}
		}

		
		/// <summary>
		/// With no XmlAttribute, this member round-trips as a nested element rather than an
		/// attribute, unlike its siblings.
		/// </summary>
		public int ShiftTimeSync1 
		{ 
			get
			{
				return _shiftTimeSync1;
			}
			set
			{
				if (_shiftTimeSync1==value)
					return;
				
				_shiftTimeSync1 = value;
				OnNotifyPropertyChanged("ShiftTimeSync1");
			}
		}

		/// <summary>
		/// Every property of this class raises this one event, and subscribers use the property
		/// name in the event args to tell the properties apart.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Every setter passes its name as a literal. The CallerMemberName default therefore
		/// applies only when the method is called with no argument, and then the compiler supplies
		/// the caller's member name. Because the method is virtual, a subclass can observe or
		/// change every notification in one place.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			// The handler is copied to a local before the null test, so an unsubscribe on another
			// thread between the test and the call cannot leave a null delegate to invoke.
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			// The sender is this instance, so a listener attached to many objects can tell which
			// one changed.
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace ESI42
{


	/// <summary>
	/// SlotGroup is the only attribute here. The three strings have no XmlAttribute and are written
	/// as child elements in declaration order.
	/// </summary>
	[Serializable]
	public class SlotGroupData:  INotifyPropertyChanged
	{
		private uint _slotGroup;
		private string _imageData16x14;
		private string _imageFile16x14;
		private string _name;

		[XmlAttribute]
		public  uint SlotGroup
		{ 
			get
			{
				return _slotGroup;
			}
			set
			{
				if (_slotGroup==value)
					return;
				
				_slotGroup = value;
				OnNotifyPropertyChanged("SlotGroup");
			}
		}

		
		public  string ImageData16x14
		{ 
			get
			{
				return _imageData16x14;
			}
			set
			{
				// Ordinal comparison matches exact characters, with no culture or case folding.
				// Changing "a" to "A" raises an event, null to null raises none, and null to an
				// empty string raises one, because string.Equals treats null and empty as
				// different.
				if (string.Equals(_imageData16x14,value,StringComparison.Ordinal))
					return;
				
				_imageData16x14 = value;
				OnNotifyPropertyChanged("ImageData16x14");
			}
		}

		
		public  string ImageFile16x14
		{ 
			get
			{
				return _imageFile16x14;
			}
			set
			{
				if (string.Equals(_imageFile16x14,value,StringComparison.Ordinal))
					return;
				
				_imageFile16x14 = value;
				OnNotifyPropertyChanged("ImageFile16x14");
			}
		}

		
		public  string Name
		{ 
			get
			{
				return _name;
			}
			set
			{
				if (string.Equals(_name,value,StringComparison.Ordinal))
					return;
				
				_name = value;
				OnNotifyPropertyChanged("Name");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace ESI42
{


	/// <summary>
	/// Neither property carries XmlAttribute, so both ModuleIdent and Name round-trip as child
	/// elements.
	/// </summary>
	[Serializable]
	public class SlotSelections:  INotifyPropertyChanged
	{
		private uint _moduleIdent;
		private string _name;


		/// <summary>
		/// A plain uint is stored here, unlike SlotType, where ModuleIdent is an object of its own
		/// type.
		/// </summary>
		public uint ModuleIdent 
		{ 
			get
			{
				return _moduleIdent;
			}
			set
			{
				if (_moduleIdent==value)
					return;
				
				_moduleIdent = value;
				OnNotifyPropertyChanged("ModuleIdent");
			}
		}

		public string Name 
		{ 
			get
			{
				return _name;
			}
			set
			{
				if (string.Equals(_name,value,StringComparison.Ordinal))
					return;
				
				_name = value;
				OnNotifyPropertyChanged("Name");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace ESI42
{


	/// <summary>
	/// The seven uint members and TreeView are attributes. The three image strings and the two
	/// nested objects, ModuleClass and ModuleIdent, are child elements.
	/// </summary>
	[Serializable]
	public class SlotType:  INotifyPropertyChanged
	{
		private uint _maxInstances;
		private uint _minInstances;
		private uint _slotGroup;
		private uint _slotGroupIndexIncrement;
		private uint _slotGroupPdoIncrement;
		private uint _slotIndexIncrement;
		private uint _slotPdoIncrement;
		private string _treeView;
		private string _image16x14;
		private string _imageData16x14;
		private string _imageFile16x14;
		private ModuleClass _moduleClass;
		private ModuleIdent _moduleIdent;

		/// <summary>
		/// A uint rejects negative values at compile time. No check here ties MaxInstances to
		/// MinInstances, so callers keep any ordering between them themselves.
		/// </summary>
		[XmlAttribute]
		public  uint MaxInstances
		{ 
			get
			{
				return _maxInstances;
			}
			set
			{
				if (_maxInstances==value)
					return;
				
				_maxInstances = value;
				OnNotifyPropertyChanged("MaxInstances");
			}
		}

		[XmlAttribute]
		public  uint MinInstances
		{ 
			get
			{
				return _minInstances;
			}
			set
			{
				if (_minInstances==value)
					return;
				
				_minInstances = value;
				OnNotifyPropertyChanged("MinInstances");
			}
		}

		[XmlAttribute]
		public  uint SlotGroup
		{ 
			get
			{
				return _slotGroup;
			}
			set
			{
				if (_slotGroup==value)
					return;
				
				_slotGroup = value;
				OnNotifyPropertyChanged("SlotGroup");
			}
		}

		[XmlAttribute]
		public  uint SlotGroupIndexIncrement
		{ 
			get
			{
				return _slotGroupIndexIncrement;
			}
			set
			{
				if (_slotGroupIndexIncrement==value)
					return;
				
				_slotGroupIndexIncrement = value;
				OnNotifyPropertyChanged("SlotGroupIndexIncrement");
			}
		}

		[XmlAttribute]
		public  uint SlotGroupPdoIncrement
		{ 
			get
			{
				return _slotGroupPdoIncrement;
			}
			set
			{
				if (_slotGroupPdoIncrement==value)
					return;
				
				_slotGroupPdoIncrement = value;
				OnNotifyPropertyChanged("SlotGroupPdoIncrement");
			}
		}

		[XmlAttribute]
		public  uint SlotIndexIncrement
		{ 
			get
			{
				return _slotIndexIncrement;
			}
			set
			{
				if (_slotIndexIncrement==value)
					return;
				
				_slotIndexIncrement = value;
				OnNotifyPropertyChanged("SlotIndexIncrement");
			}
		}

		[XmlAttribute]
		public  uint SlotPdoIncrement
		{ 
			get
			{
				return _slotPdoIncrement;
			}
			set
			{
				if (_slotPdoIncrement==value)
					return;
				
				_slotPdoIncrement = value;
				OnNotifyPropertyChanged("SlotPdoIncrement");
			}
		}

		/// <summary>
		/// When this string is null, XmlSerializer writes no TreeView attribute, and on reading, a
		/// missing attribute leaves the field null.
		/// </summary>
		[XmlAttribute]
		public  string TreeView
		{ 
			get
			{
				return _treeView;
			}
			set
			{
				if (string.Equals(_treeView,value,StringComparison.Ordinal))
					return;
				
				_treeView = value;
				OnNotifyPropertyChanged("TreeView");
			}
		}

		
		public  string Image16x14
		{ 
			get
			{
				return _image16x14;
			}
			set
			{
				if (string.Equals(_image16x14,value,StringComparison.Ordinal))
					return;
				
				_image16x14 = value;
				OnNotifyPropertyChanged("Image16x14");
			}
		}

		
		public  string ImageData16x14
		{ 
			get
			{
				return _imageData16x14;
			}
			set
			{
				if (string.Equals(_imageData16x14,value,StringComparison.Ordinal))
					return;
				
				_imageData16x14 = value;
				OnNotifyPropertyChanged("ImageData16x14");
			}
		}

		
		public  string ImageFile16x14
		{ 
			get
			{
				return _imageFile16x14;
			}
			set
			{
				if (string.Equals(_imageFile16x14,value,StringComparison.Ordinal))
					return;
				
				_imageFile16x14 = value;
				OnNotifyPropertyChanged("ImageFile16x14");
			}
		}

		
		public  ModuleClass ModuleClass
		{ 
			get
			{
				return _moduleClass;
			}
			set
			{
				// object.Equals returns true when both are null or the same reference, and
				// otherwise calls ModuleClass's own Equals. Whether a distinct but equal instance
				// raises an event depends on that type.
				if (object.Equals(_moduleClass,value))
					return;
				
				_moduleClass = value;
				OnNotifyPropertyChanged("ModuleClass");
			}
		}

		
		public  ModuleIdent ModuleIdent
		{ 
			get
			{
				return _moduleIdent;
			}
			set
			{
				// The same rule as ModuleClass applies: reference or overridden equality decides
				// whether a new ModuleIdent instance raises "ModuleIdent".
				if (object.Equals(_moduleIdent,value))
					return;
				
				_moduleIdent = value;
				OnNotifyPropertyChanged("ModuleIdent");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace ESI42
{


	/// <summary>
	/// Two attributes, ChannelCount and DriveFollowsBit3Support, sit beside three child members.
	/// DiagFile and InitCmd are flattened lists, and DiagMessages is a nested object.
	/// </summary>
	[Serializable]
	public class SoE:  INotifyPropertyChanged
	{
		private int _channelCount;
		private bool _driveFollowsBit3Support;
		private ObservableCollection<string> _diagFile;
		private DiagnosticsType _diagMessages;
		private ObservableCollection<SoEInitCmd> _initCmd;

		[XmlAttribute]
		public int ChannelCount
		{ 
			get
			{
				return _channelCount;
			}
			set
			{
				if (_channelCount==value)
					return;
				
				_channelCount = value;
				OnNotifyPropertyChanged("ChannelCount");
			}
		}

		[XmlAttribute]
		public bool DriveFollowsBit3Support
		{ 
			get
			{
				return _driveFollowsBit3Support;
			}
			set
			{
				if (_driveFollowsBit3Support==value)
					return;
				
				_driveFollowsBit3Support = value;
				OnNotifyPropertyChanged("DriveFollowsBit3Support");
			}
		}

		/// <summary>
		/// XmlElement on a collection makes the serializer write each string as its own DiagFile
		/// element directly under this one, with no wrapping list element.
		/// </summary>
		[XmlElement(IsNullable = true)]
		public ObservableCollection<string> DiagFile 
		{ 
			get
			{
				return _diagFile;
			}
			set
			{
				// ObservableCollection does not override Equals, so this check compares
				// references. Assigning a different collection with the same items still raises
				// "DiagFile". Adding or removing items raises CollectionChanged on the collection
				// itself, not PropertyChanged here.
				if (object.Equals(_diagFile,value))
					return;
				
				_diagFile = value;
				OnNotifyPropertyChanged("DiagFile");
			}
		}

		
		public DiagnosticsType DiagMessages
		{ 
			get
			{
				return _diagMessages;
			}
			set
			{
				if (object.Equals(_diagMessages,value))
					return;
				
				_diagMessages = value;
				OnNotifyPropertyChanged("DiagMessages");
			}
		}

		/// <summary>
		/// Each SoEInitCmd is written as a repeated InitCmd element directly inside this one,
		/// carrying its own Comment, Data, IDN and Transition children.
		/// </summary>
		[XmlElement(IsNullable = true)]
		public ObservableCollection<SoEInitCmd> InitCmd 
		{ 
			get
			{
				return _initCmd;
			}
			set
			{
				// Replacing the list raises "InitCmd", but editing an item inside it raises only
				// that item's own PropertyChanged.
				if (object.Equals(_initCmd,value))
					return;
				
				_initCmd = value;
				OnNotifyPropertyChanged("InitCmd");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace ESI42
{


	/// <summary>
	/// Data and DataText are two views of the one _data field. The serializer skips Data and
	/// handles DataText under the element name "Data", so the byte list travels as text.
	/// </summary>
	[Serializable]
	public class SoEInitCmd:  INotifyPropertyChanged
	{
		private string _comment;
		private ObservableCollection<byte> _data;
		private int _iDN;
		private string _transition;

		public  string Comment
		{ 
			get
			{
				return _comment;
			}
			set
			{
				if (string.Equals(_comment,value,StringComparison.Ordinal))
					return;
				
				_comment = value;
				OnNotifyPropertyChanged("Comment");
			}
		}

		/// <summary>
		/// XmlIgnore keeps the raw byte collection out of the XML, which prevents it from being
		/// written as one element per byte next to DataText.
		/// </summary>
		[XmlIgnore]
		public ObservableCollection<byte> Data 
		{ 
			get
			{
				return _data;
			}
			set
			{
				if (object.Equals(_data,value))
					return;
				
				_data = value;
				OnNotifyPropertyChanged("Data");
			}
		}

		[XmlElement("Data")]
		public  string DataText
		{ 
			get
			{
				// The text is computed from the current Data on every read through
				// XmlExtensions.WriteHexBinary, and nothing caches it.
				return XmlExtensions.WriteHexBinary(Data);
			}
			set
			{
				// The incoming text is compared with text freshly computed from Data. Equal text
				// returns early and keeps the existing collection instance. Different text is
				// parsed into a new collection and assigned through the Data setter. That setter
				// raises the only event, named "Data"; no event names DataText.
				if (string.Equals(DataText,value,StringComparison.Ordinal))
					return;
				
				Data = XmlExtensions.ReadHexBinary(value);
			}
		}

		/// <summary>
		/// Like Comment and Transition, IDN has no XmlAttribute and is written as a child element.
		/// </summary>
		public int IDN
		{ 
			get
			{
				return _iDN;
			}
			set
			{
				if (_iDN==value)
					return;
				
				_iDN = value;
				OnNotifyPropertyChanged("IDN");
			}
		}

		public  string Transition
		{ 
			get
			{
				return _transition;
			}
			set
			{
				if (string.Equals(_transition,value,StringComparison.Ordinal))
					return;
				
				_transition = value;
				OnNotifyPropertyChanged("Transition");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace ESI42
{


	/// <summary>
	/// All four timeouts are plain ints written as child elements. No range or unit is enforced
	/// here, so zero and negative values are stored and raise events like any other.
	/// </summary>
	[Serializable]
	public class StateMachineTimeout:  INotifyPropertyChanged
	{
		private int _backToInitTimeout;
		private int _backToSafeopTimeout;
		private int _preopTimeout;
		private int _safeopOpTimout;
		
		public int BackToInitTimeout
		{ 
			get
			{
				return _backToInitTimeout;
			}
			set
			{
				if (_backToInitTimeout==value)
					return;
				
				_backToInitTimeout = value;
				OnNotifyPropertyChanged("BackToInitTimeout");
			}
		}

		public int BackToSafeopTimeout
		{ 
			get
			{
				return _backToSafeopTimeout;
			}
			set
			{
				if (_backToSafeopTimeout==value)
					return;
				
				_backToSafeopTimeout = value;
				OnNotifyPropertyChanged("BackToSafeopTimeout");
			}
		}

		public int PreopTimeout
		{ 
			get
			{
				return _preopTimeout;
			}
			set
			{
				if (_preopTimeout==value)
					return;
				
				_preopTimeout = value;
				OnNotifyPropertyChanged("PreopTimeout");
			}
		}

		/// <summary>
		/// The property and event name is spelled "SafeopOpTimout", and XmlSerializer uses that
		/// exact spelling as the element name when matching XML.
		/// </summary>
		public int SafeopOpTimout
		{ 
			get
			{
				return _safeopOpTimout;
			}
			set
			{
				if (_safeopOpTimout==value)
					return;
				
				_safeopOpTimout = value;
				OnNotifyPropertyChanged("SafeopOpTimout");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace ESI42
{


	/// <summary>
	/// Holds a sub item as child elements only, with no attributes. DefaultData bytes travel
	/// through DefaultDataText, and Flags, Property and Xml are nested objects that each raise
	/// their own change events.
	/// </summary>
	[Serializable]
	public class SubItemType:  INotifyPropertyChanged
	{
		private int _bitOffs;
		private int _bitSize;
		private string _comment;
		private ObservableCollection<byte> _defaultData;
		private string _defaultString;
		private uint _defaultValue;
		private string _displayName;
		private SubItemTypeFlags _flags;
		private uint _maxValue;
		private uint _minValue;
		private string _name;
		private PropertyType _property;
		private uint _subIdx;
		private string _type;
		private XmlType _xml;

		public  int BitOffs
		{ 
			get
			{
				return _bitOffs;
			}
			set
			{
				if (_bitOffs==value)
					return;
				
				_bitOffs = value;
				OnNotifyPropertyChanged("BitOffs");
			}
		}

		public int BitSize 
		{ 
			get
			{
				return _bitSize;
			}
			set
			{
				if (_bitSize==value)
					return;
				
				_bitSize = value;
				OnNotifyPropertyChanged("BitSize");
			}
		}

		public string Comment 
		{ 
			get
			{
				return _comment;
			}
			set
			{
				if (string.Equals(_comment,value,StringComparison.Ordinal))
					return;
				
				_comment = value;
				OnNotifyPropertyChanged("Comment");
			}
		}

		/// <summary>
		/// XmlIgnore hides the byte list, so DefaultDataText alone carries it in XML under the
		/// element name "DefaultData".
		/// </summary>
		[XmlIgnore]
		public ObservableCollection<byte> DefaultData 
		{ 
			get
			{
				return _defaultData;
			}
			set
			{
				if (object.Equals(_defaultData,value))
					return;
				
				_defaultData = value;
				OnNotifyPropertyChanged("DefaultData");
			}
		}

		[XmlElement("DefaultData")]
		public string DefaultDataText 
		{ 
			get
			{
				// A fresh string is produced from DefaultData through XmlExtensions.WriteHexBinary
				// each time the serializer or a binding reads it.
				return XmlExtensions.WriteHexBinary(DefaultData);
			}
			set
			{
				// Setting the same text as the current bytes produce does nothing. Otherwise
				// ReadHexBinary builds a new collection, and the DefaultData setter stores it and
				// raises "DefaultData".
				if (string.Equals(DefaultDataText,value,StringComparison.Ordinal))
					return;
				
				DefaultData = XmlExtensions.ReadHexBinary(value);
			}
		}

		
		public string DefaultString
		{ 
			get
			{
				return _defaultString;
			}
			set
			{
				if (string.Equals(_defaultString,value,StringComparison.Ordinal))
					return;
				
				_defaultString = value;
				OnNotifyPropertyChanged("DefaultString");
			}
		}

		[DefaultValue(0)]
		public  uint DefaultValue
		{ 
			get
			{
				return _defaultValue;
			}
			set
			{
				if (_defaultValue==value)
					return;
				
				_defaultValue = value;
				OnNotifyPropertyChanged("DefaultValue");
			}
		}

		public  string DisplayName
		{ 
			get
			{
				return _displayName;
			}
			set
			{
				if (string.Equals(_displayName,value,StringComparison.Ordinal))
					return;
				
				_displayName = value;
				OnNotifyPropertyChanged("DisplayName");
			}
		}

		
		public SubItemTypeFlags Flags
		{ 
			get
			{
				return _flags;
			}
			set
			{
				// Flags holds a SubItemTypeFlags object, so object.Equals decides by reference
				// unless that class overrides Equals, and this class's listeners do not see
				// changes made inside the flags object.
				if (object.Equals(_flags,value))
					return;
				
				_flags = value;
				OnNotifyPropertyChanged("Flags");
			}
		}

		[DefaultValue(0)]
		public  uint MaxValue
		{ 
			get
			{
				return _maxValue;
			}
			set
			{
				if (_maxValue==value)
					return;
				
				_maxValue = value;
				OnNotifyPropertyChanged("MaxValue");
			}
		}

		[DefaultValue(0)]
		public  uint MinValue
		{ 
			get
			{
				return _minValue;
			}
			set
			{
				if (_minValue==value)
					return;
				
				_minValue = value;
				OnNotifyPropertyChanged("MinValue");
			}
		}

		public  string Name
		{ 
			get
			{
				return _name;
			}
			set
			{
				if (string.Equals(_name,value,StringComparison.Ordinal))
					return;
				
				_name = value;
				OnNotifyPropertyChanged("Name");
			}
		}

		
		public PropertyType Property
		{ 
			get
			{
				return _property;
			}
			set
			{
				if (object.Equals(_property,value))
					return;
				
				_property = value;
				OnNotifyPropertyChanged("Property");
			}
		}

		public  uint SubIdx
		{ 
			get
			{
				return _subIdx;
			}
			set
			{
				if (_subIdx==value)
					return;
				
				_subIdx = value;
				OnNotifyPropertyChanged("SubIdx");
			}
		}

		public string Type
		{ 
			get
			{
				return _type;
			}
			set
			{
				if (string.Equals(_type,value,StringComparison.Ordinal))
					return;
				
				_type = value;
				OnNotifyPropertyChanged("Type");
			}
		}

		
		/// <summary>
		/// The member is named Xml and holds an XmlType object. With no attribute, it is serialized
		/// as a child element named Xml.
		/// </summary>
		public  XmlType Xml
		{ 
			get
			{
				return _xml;
			}
			set
			{
				if (object.Equals(_xml,value))
					return;
				
				_xml = value;
				OnNotifyPropertyChanged("Xml");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace ESI42
{


	/// <summary>
	/// Holds access and mapping settings for a sub item. Access is a nested object, four values are
	/// ints or uints, and three are strings. Every member is written as a child element.
	/// </summary>
	[Serializable]
	public class SubItemTypeFlags:  INotifyPropertyChanged
	{
		private AccessType _access;
		private uint _attribute;
		private int _backup;
		private string _category;
		private string _pdoMapping;
		private string _safetyMapping;
		private int _setting;
		
		public AccessType Access
		{ 
			get
			{
				return _access;
			}
			set
			{
				// AccessType is compared with object.Equals, so a null-to-null assignment raises
				// nothing, and a distinct instance counts as a change unless AccessType overrides
				// Equals.
				if (object.Equals(_access,value))
					return;
				
				_access = value;
				OnNotifyPropertyChanged("Access");
			}
		}

		[DefaultValue(0)]
		public  uint Attribute
		{ 
			get
			{
				return _attribute;
			}
			set
			{
				if (_attribute==value)
					return;
				
				_attribute = value;
				OnNotifyPropertyChanged("Attribute");
			}
		}

		/// <summary>
		/// XmlSerializer omits the Backup element when the value equals the DefaultValue of 0. A
		/// document without it reads back as the field's initial 0, so the round trip still holds.
		/// </summary>
		[DefaultValue(0)]
		public  int Backup
		{ 
			get
			{
				return _backup;
			}
			set
			{
				if (_backup==value)
					return;
				
				_backup = value;
				OnNotifyPropertyChanged("Backup");
			}
		}

		public  string Category
		{ 
			get
			{
				return _category;
			}
			set
			{
				if (string.Equals(_category,value,StringComparison.Ordinal))
					return;
				
				_category = value;
				OnNotifyPropertyChanged("Category");
			}
		}

		public  string PdoMapping
		{ 
			get
			{
				return _pdoMapping;
			}
			set
			{
				// As with the other strings, the ordinal check means a change only in letter case
				// still raises "PdoMapping".
				if (string.Equals(_pdoMapping,value,StringComparison.Ordinal))
					return;
				
				_pdoMapping = value;
				OnNotifyPropertyChanged("PdoMapping");
			}
		}

		public  string SafetyMapping
		{ 
			get
			{
				return _safetyMapping;
			}
			set
			{
				if (string.Equals(_safetyMapping,value,StringComparison.Ordinal))
					return;
				
				_safetyMapping = value;
				OnNotifyPropertyChanged("SafetyMapping");
			}
		}

		/// <summary>
		/// As with Backup, a Setting of 0 matches DefaultValue and is omitted from the XML, and
		/// reading it back leaves the field at 0.
		/// </summary>
		[DefaultValue(0)]
		public  int Setting
		{ 
			get
			{
				return _setting;
			}
			set
			{
				if (_setting==value)
					return;
				
				_setting = value;
				OnNotifyPropertyChanged("Setting");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var eventHandler = PropertyChanged;

			if (eventHandler == null)
				return;
			
			eventHandler(this,new PropertyChangedEventArgs(propertyName));
		}
	}
}
