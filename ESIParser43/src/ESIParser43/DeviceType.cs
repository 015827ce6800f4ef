/*
 * Models one device description as a bindable object. Most stored properties raise PropertyChanged
 * under their own name when a different value is assigned, comparing strings ordinally and objects
 * with Equals. Derived read-only views, such as the profiles' dictionaries, the combined PDO list
 * and the PDO support flags, recompute from the current fields on every read. Some members serve
 * only one format: Physics and the display properties are XML attributes skipped in the data file,
 * while PhysicsForDatSerialize is the reverse. Clone depends on the data-file format,
 * round-tripping the device through ESIDataWriter and ESIDataReader.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
namespace ESIParser
{
	[Serializable]
	public class DeviceType :
		System.ComponentModel.INotifyPropertyChanged, IBasicEsiDeviceInfo
	{
		/// <summary>
		/// With IsNullable, XmlSerializer writes a null collection as an element marked xsi:nil
		/// instead of leaving it out.
		/// </summary>
		[XmlElement(IsNullable = true)]
		public SmartCollection<DeviceTypeSm> Sm
		{
			get { return _sm; }
			set
			{
				if(Equals(_sm, value)) return;

				_sm = value;

				OnNotifyPropertyChanged();
			}
		}

		[XmlElement(IsNullable = true)]
		public ObservableCollection<DeviceTypeSu> Su
		{
			get { return _su; }
			set
			{
				if(Equals(_su, value)) return;

				_su = value;

				OnNotifyPropertyChanged();
			}
		}

		[XmlElement(IsNullable = true)]
		public ObservableCollection<DeviceTypeFmmu> Fmmu
		{
			get { return _fmmu; }
			set
			{
				if(Equals(_fmmu, value)) return;

				_fmmu = value;

				OnNotifyPropertyChanged();
			}
		}

		public DeviceTypeType Type
		{
			get { return _type; }
			set
			{
				if(Equals(_type, value)) return;

				_type = value;

				OnNotifyPropertyChanged();
			}
		}

		public KSVendorSpecificType VendorSpecific
		{
			get { return _vendorSpecific; }
			set
			{
				if(Equals(_vendorSpecific, value)) return;

				_vendorSpecific = value;

				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// With DefaultValue, XmlSerializer omits the attribute when the value equals the default:
		/// 0 here and false for Invisible.
		/// </summary>
		[DefaultValue(0)]
		[XmlAttribute]
		public uint Crc32
		{
			get { return _crc32; }
			set
			{
				if(_crc32 == value) return;

				_crc32 = value;

				OnNotifyPropertyChanged();
			}
		}

		[DefaultValue(false)]
		[XmlAttribute]
		public bool Invisible
		{
			get { return _invisible; }
			set
			{
				if(_invisible == value) return;

				_invisible = value;

				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Holds the physics object that the data file stores; XML writes its text through Physics
		/// instead. Assigning a new object changes what Physics reads.
		/// </summary>
		[XmlIgnore]
		public PhysicsTypeClass PhysicsForDatSerialize
		{
			get { return _physics; }
			set
			{
				if(Equals(_physics, value)) return;

				_physics = value;

				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Text view of PhysicsForDatSerialize for XML. Reading gives null when no physics object
		/// exists. Writing first creates the object when it is missing, which raises a notification
		/// for PhysicsForDatSerialize, then stores the text inside it. No notification is raised
		/// here for Physics itself.
		/// </summary>
		[DatIgnore]
		[XmlAttribute]
		public string Physics
		{
			get { return PhysicsForDatSerialize?.Physics; }
			set
			{
				if(PhysicsForDatSerialize == null) PhysicsForDatSerialize = new PhysicsTypeClass();

				PhysicsForDatSerialize.Physics = value;
			}
		}

		public DeviceTypeAlternativeType AlternativeType
		{
			get { return _alternativeType; }
			set
			{
				if(Equals(_alternativeType, value)) return;

				_alternativeType = value;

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

		public DeviceTypeDc Dc
		{
			get { return _dc; }
			set
			{
				if(Equals(_dc, value)) return;

				_dc = value;

				OnNotifyPropertyChanged();
			}
		}

		public EepromType Eeprom
		{
			get { return _eeprom; }
			set
			{
				if(Equals(_eeprom, value)) return;

				_eeprom = value;

				OnNotifyPropertyChanged();
			}
		}

		public DeviceTypeESC ESC
		{
			get { return _eSC; }
			set
			{
				if(Equals(_eSC, value)) return;

				_eSC = value;

				OnNotifyPropertyChanged();
			}
		}

		public string GroupType
		{
			get { return _groupType; }
			set
			{
				if(string.Equals(_groupType, value, StringComparison.Ordinal)) return;

				_groupType = value;

				OnNotifyPropertyChanged();
			}
		}

		public DeviceTypeHideType HideType
		{
			get { return _hideType; }
			set
			{
				if(Equals(_hideType, value)) return;

				_hideType = value;

				OnNotifyPropertyChanged();
			}
		}

		public string Image16x14
		{
			get { return _image16x14; }
			set
			{
				if(string.Equals(_image16x14, value, StringComparison.Ordinal)) return;

				_image16x14 = value;

				OnNotifyPropertyChanged();
			}
		}

		public string ImageData16x14
		{
			get { return _imageData16x14; }
			set
			{
				if(string.Equals(_imageData16x14, value, StringComparison.Ordinal)) return;

				_imageData16x14 = value;

				OnNotifyPropertyChanged();
			}
		}

		public string ImageFile16x14
		{
			get { return _imageFile16x14; }
			set
			{
				if(string.Equals(_imageFile16x14, value, StringComparison.Ordinal)) return;

				_imageFile16x14 = value;

				OnNotifyPropertyChanged();
			}
		}

		public InfoType Info
		{
			get { return _info; }
			set
			{
				if(Equals(_info, value)) return;

				_info = value;

				OnNotifyPropertyChanged();
			}
		}

		public DeviceTypeMailbox Mailbox
		{
			get { return _mailbox; }
			set
			{
				if(Equals(_mailbox, value)) return;

				_mailbox = value;

				OnNotifyPropertyChanged();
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
		public ObservableCollection<DeviceTypeProfileType> Profile
		{
			get { return _profile; }
			set
			{
				if(Equals(_profile, value)) return;

				_profile = value;

				OnNotifyPropertyChanged();
			}
		}

		[XmlElement(IsNullable = true)]
		public ObservableCollection<PdoType> RxPdo
		{
			get { return _rxPdo; }
			set
			{
				if(Equals(_rxPdo, value)) return;

				_rxPdo = value;

				OnNotifyPropertyChanged();
			}
		}

		public DeviceTypeSlots Slots
		{
			get { return _slots; }
			set
			{
				if(Equals(_slots, value)) return;

				_slots = value;

				OnNotifyPropertyChanged();
			}
		}

		[XmlElement(IsNullable = true)]
		public ObservableCollection<PdoType> TxPdo
		{
			get { return _txPdo; }
			set
			{
				if(Equals(_txPdo, value)) return;

				_txPdo = value;

				OnNotifyPropertyChanged();
			}
		}

		public DeviceTypeSubDevice SubDevice
		{
			get { return _subDevice; }
			set
			{
				if(Equals(_subDevice, value)) return;

				_subDevice = value;

				OnNotifyPropertyChanged();
			}
		}

		public string URL
		{
			get { return _uRL; }
			set
			{
				if(string.Equals(_uRL, value, StringComparison.Ordinal)) return;

				_uRL = value;

				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// XmlSerializer writes only properties with a public setter. The empty setter lets this
		/// value taken from Type appear as an XML attribute, and any value read back is dropped. It
		/// is null when Type is null.
		/// </summary>
		[DatIgnore]
		[XmlAttribute]
		public string ProductCodeForDisplay
		{
			get { return Type?.ProductCodeText; }
			set { }
		}

		[DatIgnore]
		[XmlAttribute]
		public string RevisionNoForDisplay
		{
			get { return Type?.RevisionNoText; }
			set
			{
			}
		}

		/// <summary>
		/// Same pattern as the two properties above, using the type name from Type.
		/// </summary>
		[DatIgnore]
		[XmlAttribute]
		public string TypeNameForDisplay
		{
			get { return Type?.Type; }
			set { }
		}

		/// <summary>
		/// Reads through VendorSpecific, which the field initializer gives a KSDeviceInfo. After
		/// null is assigned to VendorSpecific, this throws.
		/// </summary>
		public KSDeviceInfo KS => VendorSpecific.KSDeviceInfo;

		/// <summary>
		/// Deferred query: each enumeration walks Profile.Get() again in profile order and skips
		/// profiles whose Dictionary is null.
		/// </summary>
		public IEnumerable<DictionaryType> Dictionaries => from profile in Profile.Get() select profile.Dictionary into dictionary where dictionary != null select dictionary;

		/// <summary>
		/// Comparing with true turns a missing mailbox, a missing CoE or a null flag into false
		/// rather than null.
		/// </summary>
		public bool IsPdoConfigSupported => Mailbox?.CoE?.PdoConfig == true;
		public bool IsPdoAssignmentSupported => Mailbox?.CoE?.PdoAssign == true;

		/// <summary>
		/// Explicit interface member. Type starts null, so this throws until Type is assigned.
		/// </summary>
		uint IBasicEsiDeviceInfo.RevisionNo => Type.RevisionNo;

		/// <summary>
		/// Returns the same object as KS.
		/// </summary>
		public KSDeviceInfo KSDeviceInfo => VendorSpecific.KSDeviceInfo;

		/// <summary>
		/// Rx PDOs come first, then Tx. Union drops any PDO equal, under PdoType's equality, to one
		/// already yielded, so an instance found in both lists appears once.
		/// </summary>
		public IEnumerable<PdoType> PDOs => RxPdo.Get().Union(TxPdo.Get());

		/// <summary>
		/// Neither serialized nor notified, so bindings are not refreshed when it changes. Set while
		/// the profiles' auxiliary data (dictionary, diagnostics) is kept in the aux files instead.
		/// </summary>
		[DatIgnore]
		[XmlIgnore]
		public bool IsAuxDataRemoved { get => _isAuxDataRemoved; set { if (_isAuxDataRemoved == value) return; _isAuxDataRemoved = value; } }

		/// <summary>
		/// The slots of the device, empty when it has none.
		/// </summary>
		[XmlIgnore]
		public IReadOnlyList<SlotType> SlotList => (IReadOnlyList<SlotType>)Slots?.Slot ?? new List<SlotType>();

		/// <summary>
		/// The CoE init commands of the device's mailbox, empty when it has none.
		/// </summary>
		[XmlIgnore]
		public IEnumerable<KSCoEInitCommand> InitCmds => (Mailbox?.CoE?.InitCmd).Get();

		/// <summary>
		/// The dictionary of the first profile that has one; null when none has.
		/// </summary>
		[XmlIgnore]
		public DictionaryType FirstDictionary => Dictionaries.FirstOrDefault();

		/// <summary>
		/// Adds an init command to the device's mailbox CoE, creating the mailbox, CoE and command
		/// list when missing.
		/// </summary>
		public void AddInitCmd(KSCoEInitCommand cmd)
		{
			// Ensures Mailbox and Mailbox.CoE exist before they are dereferenced below.
			this.CreateMailboxCoeIfNull();
			// A CoE can exist with a null command list, so the list is created on the first add.
			if (Mailbox.CoE.InitCmd == null)
				Mailbox.CoE.InitCmd = new SmartCollection<KSCoEInitCommand>();
			Mailbox.CoE.InitCmd.Add(cmd);
		}

		/// <summary>
		/// Copies by writing this device to bytes and reading a new object back, so the clone does
		/// not share object references with this instance.
		/// </summary>
		public DeviceType Clone()
		{
			// Members marked DatIgnore are not written to the bytes. The clone gets their values
			// back only where another member carries the same data, as PhysicsForDatSerialize does
			// for Physics; IsAuxDataRemoved comes back as false.
			return (DeviceType)ESIDataReader.BytesToClass(ESIDataWriter.ClassToBytes(this, 0).ToArray(), ESIDataDefinitions.DataType.dataDeviceType, ESIDataReader.ReadDeviceTypeCore, ESIDBIndex.DB_VERSION);
		}

		/// <summary>
		/// Name, product code and revision of the device, for messages.
		/// </summary>
		public string GetIdentityInformation()
		{
			// When Type is null, the code and revision interpolate as empty text.
			return $"{Name}, ProductCode: {Type?.ProductCodeText}, RevisionNo: {Type?.RevisionNoText}";
		}

		/// <summary>
		/// Sm, Su and Fmmu start as empty collections and VendorSpecific starts with an empty
		/// KSDeviceInfo. Profile, RxPdo, TxPdo and the other reference fields start null, so code
		/// reading them must allow for null.
		/// </summary>
		private RennoLix.KINGSTAR.AppCore.SmartCollection<DeviceTypeSm> _sm = new RennoLix.KINGSTAR.AppCore.SmartCollection<DeviceTypeSm>();
		private System.Collections.ObjectModel.ObservableCollection<DeviceTypeSu> _su = new System.Collections.ObjectModel.ObservableCollection<DeviceTypeSu>();
		private System.Collections.ObjectModel.ObservableCollection<DeviceTypeFmmu> _fmmu = new System.Collections.ObjectModel.ObservableCollection<DeviceTypeFmmu>();
		private DeviceTypeType _type;
		private KSVendorSpecificType _vendorSpecific = new KSVendorSpecificType { KSDeviceInfo = new KSDeviceInfo() };
		private uint _crc32;
		private bool _invisible;
		private PhysicsTypeClass _physics;
		private DeviceTypeAlternativeType _alternativeType;
		private string _comment;
		private DeviceTypeDc _dc;
		private EepromType _eeprom;
		private DeviceTypeESC _eSC;
		private string _groupType;
		private DeviceTypeHideType _hideType;
		private string _image16x14;
		private string _imageData16x14;
		private string _imageFile16x14;
		private InfoType _info;
		private DeviceTypeMailbox _mailbox;
		private string _name;
		private System.Collections.ObjectModel.ObservableCollection<DeviceTypeProfileType> _profile;
		private System.Collections.ObjectModel.ObservableCollection<PdoType> _rxPdo;
		private DeviceTypeSlots _slots;
		private System.Collections.ObjectModel.ObservableCollection<PdoType> _txPdo;
		private DeviceTypeSubDevice _subDevice;
		private string _uRL;
		private bool _isAuxDataRemoved;

		#region INotifyPropertyChanged pattern

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName supplies the property name, so each setter raises under its own name.
		/// With no subscribers the call does nothing.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
