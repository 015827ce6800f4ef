/*
 * Holds one data type entry as a bindable model. Its field-backed properties store the value and
 * raise PropertyChanged under their own name, but return early when the new value equals the old,
 * so repeated assignments stay silent. Index is held as a number and reaches XML through
 * IndexText, which converts to and from hex text, while the data file takes the number. Collection
 * and object properties compare with Equals, so assigning the same collection instance raises
 * nothing. Changes inside a collection are reported only by that collection's own events.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
namespace ESIParser
{
	[Serializable]
	public class DataTypeType :
		System.ComponentModel.INotifyPropertyChanged
	{
		[XmlElement(IsNullable = true)]
		public ObservableCollection<SubItemType> SubItem
		{
			get { return _subItem; }
			set
			{
				if(Equals(_subItem, value)) return;

				_subItem = value;

				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Kept out of XML; IndexText carries this value there instead.
		/// </summary>
		[XmlIgnore]
		public uint Index
		{
			get { return _index; }
			set
			{
				if(_index == value) return;

				_index = value;

				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Text form of Index for XML only. The getter converts on every read. The setter parses
		/// the text and assigns Index, so the notification raised is named Index, not IndexText.
		/// Text equal to the current text is ignored before parsing.
		/// </summary>
		[DatIgnore]
		[XmlElement("Index")]
		[System.ComponentModel.DefaultValue("#x0")]
		public string IndexText
		{
			get { return Index.ToESIHexText(); }
			set
			{
				if(string.Equals(IndexText, value, StringComparison.Ordinal)) return;

				Index = value.FromESIHexText();
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				if(string.Equals(_name, value, StringComparison.Ordinal)) return;

				_name = value;

				OnNotifyPropertyChanged();
			}
		}

		[XmlElement(IsNullable = true)]
		public ObservableCollection<EnumInfoType> EnumInfo
		{
			get { return _enumInfo; }
			set
			{
				if(Equals(_enumInfo, value)) return;

				_enumInfo = value;

				OnNotifyPropertyChanged();
			}
		}

		public int BitSize
		{
			get { return _bitSize; }
			set
			{
				if(_bitSize == value) return;

				_bitSize = value;

				OnNotifyPropertyChanged();
			}
		}

		public ArrayInfoType ArrayInfo
		{
			get { return _arrayInfo; }
			set
			{
				if(Equals(_arrayInfo, value)) return;

				_arrayInfo = value;

				OnNotifyPropertyChanged();
			}
		}

		public string Comment
		{
			get { return _comment; }
			set
			{
				if(string.Equals(_comment, value, StringComparison.Ordinal)) return;

				_comment = value;

				OnNotifyPropertyChanged();
			}
		}

		public Properties Properties
		{
			get { return _properties; }
			set
			{
				if(Equals(_properties, value)) return;

				_properties = value;

				OnNotifyPropertyChanged();
			}
		}

		public string BaseType
		{
			get { return _baseType; }
			set
			{
				if(string.Equals(_baseType, value, StringComparison.Ordinal)) return;

				_baseType = value;

				OnNotifyPropertyChanged();
			}
		}

		public XmlType Xml
		{
			get { return _xml; }
			set
			{
				if(Equals(_xml, value)) return;

				_xml = value;

				OnNotifyPropertyChanged();
			}
		}

		private ObservableCollection<SubItemType> _subItem;
		private uint                              _index;
		private string                            _name;
		private ObservableCollection<EnumInfoType> _enumInfo;
		private int                               _bitSize;
		private ArrayInfoType                     _arrayInfo;
		private string                            _comment;
		private Properties                        _properties;
		private string                            _baseType;
		private XmlType                           _xml;

		/// <summary>
		/// The slot whose module the data type was merged from; -1 for the device's own types.
		/// Neither written to the XML nor to the data file.
		/// </summary>
		[DatIgnore]
		[XmlIgnore]
		public int KSFromSlotIndex { get; set; } = -1;

		#region INotifyPropertyChanged pattern

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills propertyName with the calling property's name. The
		/// null-conditional invoke does nothing when no handler is attached.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
