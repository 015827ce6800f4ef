/*
 * Bindable holder for one XML element's settings, mixing text, numeric and boolean attributes with
 * one string that is not an attribute. Each setter stores its value and raises PropertyChanged
 * under its own name. Values come in through XmlSerializer, which builds the object with the
 * default constructor and then calls one setter per attribute present.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
	[System.Serializable]
	public class DeviceTypeType : INotifyPropertyChanged
	{
		private string _type;
		/// <summary>
		/// These three are kept as strings rather than numbers, so any attribute text is stored as
		/// it stands, and null means the attribute was absent.
		/// </summary>
		private string _checkProductCode;
		private string _checkRevisionNo;
		private string _checkSerialNo;
		private bool _downloadModuleList;
		private int _modulePdoGroup;
		private uint _productCode;
		private uint _revisionNo;
		private uint _serialNo;
		private bool _tcCfgModeSafeOp;
		private string _tcSmClass;
		/// <summary>
		/// Starts as true, unlike the other flags here. XmlSerializer only calls the setter when
		/// the attribute is present, so a missing attribute leaves this true while the others fall
		/// back to false.
		/// </summary>
		private bool _useLrdLwr = true;

		[XmlAttribute]
		public string CheckProductCode
		{
			get
			{
				return _checkProductCode;
			}
			set
			{
				_checkProductCode = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public string CheckRevisionNo
		{
			get
			{
				return _checkRevisionNo;
			}
			set
			{
				_checkRevisionNo = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public string CheckSerialNo
		{
			get
			{
				return _checkSerialNo;
			}
			set
			{
				_checkSerialNo = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool DownloadModuleList
		{
			get
			{
				return _downloadModuleList;
			}
			set
			{
				_downloadModuleList = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public int ModulePdoGroup
		{
			get
			{
				return _modulePdoGroup;
			}
			set
			{
				_modulePdoGroup = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint ProductCode
		{
			get
			{
				return _productCode;
			}
			set
			{
				_productCode = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint RevisionNo
		{
			get
			{
				return _revisionNo;
			}
			set
			{
				_revisionNo = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint SerialNo
		{
			get
			{
				return _serialNo;
			}
			set
			{
				_serialNo = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool TcCfgModeSafeOp
		{
			get
			{
				return _tcCfgModeSafeOp;
			}
			set
			{
				_tcCfgModeSafeOp = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public string TcSmClass
		{
			get
			{
				return _tcSmClass;
			}
			set
			{
				_tcSmClass = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool UseLrdLwr
		{
			get
			{
				return _useLrdLwr;
			}
			set
			{
				_useLrdLwr = value;
				OnNotifyPropertyChanged();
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
				_type = value;
				OnNotifyPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called by every setter, even when the value is unchanged. The compiler supplies the
		/// property name, and when the event is null no one is listening and nothing happens.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
