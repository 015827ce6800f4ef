/*
 * Describes one sub-item of a data type: bit position and size, default data as bytes, string or
 * number, bounds, naming, flags, and nested property and XML objects. Value fields compare with
 * ==, strings with string.Equals, and object-typed fields with the static object.Equals. That call
 * tolerates null on either side and otherwise defers to the field type's own Equals. Each real
 * change raises PropertyChanged under the setter's name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

// ReSharper disable RedundantNameQualifier
namespace ESIParser {
	[Serializable]
	public class SubItemType : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// BitOffs and BitSize are plain ints with no range check, so negative or overlapping
		/// values are stored as given.
		/// </summary>
		private int _bitOffs = default;
		/// <remarks/>
		public int BitOffs { get => _bitOffs; set { if(_bitOffs == value)return; _bitOffs = value; OnNotifyPropertyChanged(); } }

		private int _bitSize = default;
		/// <remarks/>
		public int BitSize { get => _bitSize; set { if(_bitSize == value)return; _bitSize = value; OnNotifyPropertyChanged(); } }

		private string _comment = default;
		/// <remarks/>
		public string Comment { get => _comment; set { if(string.Equals(_comment,value))return; _comment = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// XmlSerializer ignores DefaultData; the DefaultDataText property exposes it as hex text
		/// under the element name DefaultData. Setting that text parses it into a new DefaultData
		/// value, so listeners hear DefaultData change, never DefaultDataText. ObservableCollection
		/// does not override Equals, so a parsed collection that is a different instance counts as
		/// a change even when it holds the same bytes.
		/// </summary>
		private ObservableCollection<byte> _defaultData = default;
		/// <remarks/>
		[XmlIgnore]
		public ObservableCollection<byte> DefaultData { get => _defaultData; set { if(Equals(_defaultData,value))return; _defaultData = value; OnNotifyPropertyChanged(); } }

		/// <remarks/>
		[DatIgnore]
		[XmlElement("DefaultData")]
		public string DefaultDataText { get => XmlExtensions.WriteHexBinary(DefaultData); set { if(string.Equals(DefaultDataText,value))return; DefaultData = XmlExtensions.ReadHexBinary(value); } }

		private string _defaultString = default;
		/// <remarks/>
		public string DefaultString { get => _defaultString; set { if(string.Equals(_defaultString,value))return; _defaultString = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// DefaultValue, MinValue and MaxValue carry DefaultValue(0), which declares zero as their
		/// default for serializers and tools that read that attribute.
		/// </summary>
		private uint _defaultValue = default;
		/// <remarks/>
		[DefaultValue( 0 )]
		public uint DefaultValue { get => _defaultValue; set { if(_defaultValue == value)return; _defaultValue = value; OnNotifyPropertyChanged(); } }

		private string _displayName = default;
		/// <remarks/>
		public string DisplayName { get => _displayName; set { if(string.Equals(_displayName,value))return; _displayName = value; OnNotifyPropertyChanged(); } }

		private SubItemTypeFlags _flags = default;
		/// <remarks/>
		public SubItemTypeFlags Flags { get => _flags; set { if(Equals(_flags,value))return; _flags = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// MinValue and MaxValue are stored independently. Nothing here keeps MinValue at or below
		/// MaxValue, or DefaultValue between them.
		/// </summary>
		private uint _maxValue = default;
		/// <remarks/>
		[DefaultValue( 0 )]
		public uint MaxValue { get => _maxValue; set { if(_maxValue == value)return; _maxValue = value; OnNotifyPropertyChanged(); } }

		private uint _minValue = default;
		/// <remarks/>
		[DefaultValue( 0 )]
		public uint MinValue { get => _minValue; set { if(_minValue == value)return; _minValue = value; OnNotifyPropertyChanged(); } }

		private string _name = default;
		/// <remarks/>
		public string Name { get => _name; set { if(string.Equals(_name,value))return; _name = value; OnNotifyPropertyChanged(); } }

		private PropertyType _property = default;
		/// <remarks/>
		public PropertyType Property { get => _property; set { if(Equals(_property,value))return; _property = value; OnNotifyPropertyChanged(); } }

		private uint _subIdx = default;
		/// <remarks/>
		public uint SubIdx { get => _subIdx; set { if(_subIdx == value)return; _subIdx = value; OnNotifyPropertyChanged(); } }

		private string _type = default;
		/// <remarks/>
		public string Type { get => _type; set { if(string.Equals(_type,value))return; _type = value; OnNotifyPropertyChanged(); } }

		private XmlType _xml = default;
		/// <remarks/>
		public XmlType Xml { get => _xml; set { if(Equals(_xml,value))return; _xml = value; OnNotifyPropertyChanged(); } }

		#region INotifyPropertyChanged Implementation
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises the PropertyChanged event
		/// </summary>
		/// <param name="propertyName">The name.</param>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
