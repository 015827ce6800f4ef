/*
 * Defines XML-serializable data classes for EtherCAT device description content. Each class is a
 * plain holder whose properties map to XML attributes, element text or child elements through
 * System.Xml.Serialization attributes. Every class raises PropertyChanged from its setters, and
 * each setter returns early when the new value equals the stored one, so bindings hear only real
 * changes. Some classes pair a value with a text form used in XML: CoEInitCmd keeps a numeric
 * Index beside a hex IndexText, and CoEInitCmdData keeps bytes beside a hex DataText, each
 * converted through XmlExtensions. CoEInitCmd also forwards CommandData and the ICoEInitCmd Adapt
 * flag into its nested CoEInitCmdData, creating that object on demand.
 */
namespace ESIParser
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Linq;
	using System;
	using System.Xml;
	using System.Xml.Serialization;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.ComponentModel;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	using ESIBase;
	using RennoLix.KINGSTAR.AppCore;
	
	/// <summary>
	/// Serializes as one element whose text is Access and whose attributes are the two restriction
	/// strings. XmlSerializer leaves out an attribute whose string property is null, so unset
	/// restrictions simply do not appear.
	/// </summary>
	[Serializable]
	public class AccessType : INotifyPropertyChanged
	{
		private string _access;
		private string _readRestrictions;
		private string _writeRestrictions;
		
		[XmlAttribute]
		public string ReadRestrictions
		{
			get
			{
				return this._readRestrictions;
			}
			set
			{
				// Ordinal comparison means values that differ only in letter case count as a
				// change and raise the event. Two nulls compare equal, so setting null over null
				// stays silent.
				if (string.Equals(this._readRestrictions, value, StringComparison.Ordinal)) {
					return;
				}
				this._readRestrictions = value;
				this.OnNotifyPropertyChanged(nameof(ReadRestrictions));
			}
		}
		
		[XmlAttribute]
		public string WriteRestrictions
		{
			get
			{
				return this._writeRestrictions;
			}
			set
			{
				if (string.Equals(this._writeRestrictions, value, StringComparison.Ordinal)) {
					return;
				}
				this._writeRestrictions = value;
				this.OnNotifyPropertyChanged(nameof(WriteRestrictions));
			}
		}
		
		/// <summary>
		/// XmlText maps Access to the element's own text content rather than to a child element,
		/// which is why it sits beside the attribute properties.
		/// </summary>
		[XmlText]
		public string Access
		{
			get
			{
				return this._access;
			}
			set
			{
				if (string.Equals(this._access, value, StringComparison.Ordinal)) {
					return;
				}
				this._access = value;
				this.OnNotifyPropertyChanged(nameof(Access));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// The handler is copied to a local first, so an unsubscribe on another thread between the
		/// null check and the call cannot lead to invoking null. Every setter here passes nameof
		/// explicitly, so the CallerMemberName default applies only to calls that omit the
		/// argument.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// The three flags are attributes with no DefaultValue, so XmlSerializer writes all of them,
	/// including those that are false.
	/// </summary>
	[Serializable]
	public class AoE : INotifyPropertyChanged
	{
		private bool _adsRouter;
		private bool _generateOwnNetId;
		private bool _initializeOwnNetId;
		private ObservableCollection<AoEInitCmd> _initCmd;
		
		[XmlAttribute]
		public bool AdsRouter
		{
			get
			{
				return this._adsRouter;
			}
			set
			{
				if (_adsRouter == value) {
					return;
				}
				this._adsRouter = value;
				this.OnNotifyPropertyChanged(nameof(AdsRouter));
			}
		}
		
		[XmlAttribute]
		public bool GenerateOwnNetId
		{
			get
			{
				return this._generateOwnNetId;
			}
			set
			{
				if (_generateOwnNetId == value) {
					return;
				}
				this._generateOwnNetId = value;
				this.OnNotifyPropertyChanged(nameof(GenerateOwnNetId));
			}
		}
		
		[XmlAttribute]
		public bool InitializeOwnNetId
		{
			get
			{
				return this._initializeOwnNetId;
			}
			set
			{
				if (_initializeOwnNetId == value) {
					return;
				}
				this._initializeOwnNetId = value;
				this.OnNotifyPropertyChanged(nameof(InitializeOwnNetId));
			}
		}
		
		/// <summary>
		/// XmlElement on a collection writes each item as its own InitCmd element directly under
		/// the parent, with no wrapping list element.
		/// </summary>
		[XmlElement(IsNullable=true)]
		public ObservableCollection<AoEInitCmd> InitCmd
		{
			get
			{
				return this._initCmd;
			}
			set
			{
				// object.Equals on an ObservableCollection compares references. Assigning a
				// different collection with the same items still replaces the field and notifies,
				// while edits inside the collection never pass through this setter.
				if (object.Equals(this._initCmd, value)) {
					return;
				}
				this._initCmd = value;
				this.OnNotifyPropertyChanged(nameof(InitCmd));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// No XML mapping attributes are declared here, so XmlSerializer writes each public read-write
	/// property as a child element named after it.
	/// </summary>
	[Serializable]
	public class AoEInitCmd : INotifyPropertyChanged
	{
		private string _comment;
		private ObservableCollection<byte> _data;
		private string _transition;
		
		public string Comment
		{
			get
			{
				return this._comment;
			}
			set
			{
				if (string.Equals(this._comment, value, StringComparison.Ordinal)) {
					return;
				}
				this._comment = value;
				this.OnNotifyPropertyChanged(nameof(Comment));
			}
		}
		
		public ObservableCollection<byte> Data
		{
			get
			{
				return this._data;
			}
			set
			{
				if (object.Equals(this._data, value)) {
					return;
				}
				this._data = value;
				// DataSpecified is announced before Data because it is derived from the field just
				// assigned. A listener reacting to Data therefore finds both already current.
				this.OnNotifyPropertyChanged(nameof(DataSpecified));
				this.OnNotifyPropertyChanged(nameof(Data));
			}
		}
		
		/// <summary>
		/// XmlSerializer treats a public bool named DataSpecified as the switch for Data and writes
		/// Data only when this returns true, that is, when Utils.Get over the stored bytes yields
		/// at least one element. For example, an empty collection gives false, so no Data element
		/// is written. With no setter, the value cannot be set from XML; it always follows Data.
		/// </summary>
		public bool DataSpecified
		{
			get
			{
				return Utils.Get(this._data).Any();
			}
		}
		
		public string Transition
		{
			get
			{
				return this._transition;
			}
			set
			{
				if (string.Equals(this._transition, value, StringComparison.Ordinal)) {
					return;
				}
				this._transition = value;
				this.OnNotifyPropertyChanged(nameof(Transition));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// Both values serialize as child elements and neither is range-checked, so zero or negative
	/// numbers pass through unchanged.
	/// </summary>
	[Serializable]
	public class ArrayInfoType : INotifyPropertyChanged
	{
		private int _elements;
		private int _lBound;
		
		public int Elements
		{
			get
			{
				return this._elements;
			}
			set
			{
				if (_elements == value) {
					return;
				}
				this._elements = value;
				this.OnNotifyPropertyChanged(nameof(Elements));
			}
		}
		
		public int LBound
		{
			get
			{
				return this._lBound;
			}
			set
			{
				if (_lBound == value) {
					return;
				}
				this._lBound = value;
				this.OnNotifyPropertyChanged(nameof(LBound));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// Idx is an attribute kept as an unparsed string, while Cause and Remedy are child elements
	/// holding plain text.
	/// </summary>
	[Serializable]
	public class CauseRemedy : INotifyPropertyChanged
	{
		private string _idx;
		private string _cause;
		private string _remedy;
		
		[XmlAttribute]
		public string Idx
		{
			get
			{
				return this._idx;
			}
			set
			{
				if (string.Equals(this._idx, value, StringComparison.Ordinal)) {
					return;
				}
				this._idx = value;
				this.OnNotifyPropertyChanged(nameof(Idx));
			}
		}
		
		public string Cause
		{
			get
			{
				return this._cause;
			}
			set
			{
				if (string.Equals(this._cause, value, StringComparison.Ordinal)) {
					return;
				}
				this._cause = value;
				this.OnNotifyPropertyChanged(nameof(Cause));
			}
		}
		
		public string Remedy
		{
			get
			{
				return this._remedy;
			}
			set
			{
				if (string.Equals(this._remedy, value, StringComparison.Ordinal)) {
					return;
				}
				this._remedy = value;
				this.OnNotifyPropertyChanged(nameof(Remedy));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[Serializable]
	public class ChannelInfo : INotifyPropertyChanged
	{
		private bool _overwrittenByModule;
		private int _addInfo;
		private string _displayName;
		private int _profileNo;
		
		/// <summary>
		/// DefaultValue(false) tells XmlSerializer to omit the attribute when the value is false.
		/// On reload the field's own default supplies false again, so the round trip still matches.
		/// </summary>
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool OverwrittenByModule
		{
			get
			{
				return this._overwrittenByModule;
			}
			set
			{
				if (_overwrittenByModule == value) {
					return;
				}
				this._overwrittenByModule = value;
				this.OnNotifyPropertyChanged(nameof(OverwrittenByModule));
			}
		}
		
		/// <summary>
		/// With DefaultValue(0), a value of 0 is never written. A file without this element and one
		/// containing 0 read back the same way.
		/// </summary>
		[XmlElement]
		[System.ComponentModel.DefaultValue(0)]
		public int ProfileNo
		{
			get
			{
				return this._profileNo;
			}
			set
			{
				if (_profileNo == value) {
					return;
				}
				this._profileNo = value;
				this.OnNotifyPropertyChanged(nameof(ProfileNo));
			}
		}
		
		/// <summary>
		/// AddInfo follows the same rule as ProfileNo: 0 is omitted on write and restored by the
		/// field default on read.
		/// </summary>
		[XmlElement]
		[System.ComponentModel.DefaultValue(0)]
		public int AddInfo
		{
			get
			{
				return this._addInfo;
			}
			set
			{
				if (_addInfo == value) {
					return;
				}
				this._addInfo = value;
				this.OnNotifyPropertyChanged(nameof(AddInfo));
			}
		}
		
		public string DisplayName
		{
			get
			{
				return this._displayName;
			}
			set
			{
				if (string.Equals(this._displayName, value, StringComparison.Ordinal)) {
					return;
				}
				this._displayName = value;
				this.OnNotifyPropertyChanged(nameof(DisplayName));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// Holds boolean capability flags as attributes, all defaulting to false so only true ones are
	/// written. It also holds an optional EdsFile name and two repeated child-element lists.
	/// </summary>
	[Serializable]
	public class CoE : INotifyPropertyChanged
	{
		private bool _completeAccess;
		private bool _diagHistory;
		private int _dS402Channels;
		private string _edsFile;
		private bool _pdoAssign;
		private bool _pdoConfig;
		private bool _pdoUpload;
		private bool _sdoInfo;
		private bool _segmentedSdo;
		private SmartCollection<KSCoEInitCommand> _initCmd;
		private ObservableCollection<CoEObject> _object;
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool CompleteAccess
		{
			get
			{
				return this._completeAccess;
			}
			set
			{
				if (_completeAccess == value) {
					return;
				}
				this._completeAccess = value;
				this.OnNotifyPropertyChanged(nameof(CompleteAccess));
			}
		}
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool DiagHistory
		{
			get
			{
				return this._diagHistory;
			}
			set
			{
				if (_diagHistory == value) {
					return;
				}
				this._diagHistory = value;
				this.OnNotifyPropertyChanged(nameof(DiagHistory));
			}
		}
		
		/// <summary>
		/// A channel count of 0 is omitted from the XML. No upper or lower bound is checked here.
		/// </summary>
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(0)]
		public int DS402Channels
		{
			get
			{
				return this._dS402Channels;
			}
			set
			{
				if (_dS402Channels == value) {
					return;
				}
				this._dS402Channels = value;
				this.OnNotifyPropertyChanged(nameof(DS402Channels));
			}
		}
		
		/// <summary>
		/// EdsFile has no DefaultValue, but a null string is still left out, so only a set name
		/// produces the attribute.
		/// </summary>
		[XmlAttribute]
		public string EdsFile
		{
			get
			{
				return this._edsFile;
			}
			set
			{
				if (string.Equals(this._edsFile, value, StringComparison.Ordinal)) {
					return;
				}
				this._edsFile = value;
				this.OnNotifyPropertyChanged(nameof(EdsFile));
			}
		}
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool PdoAssign
		{
			get
			{
				return this._pdoAssign;
			}
			set
			{
				if (_pdoAssign == value) {
					return;
				}
				this._pdoAssign = value;
				this.OnNotifyPropertyChanged(nameof(PdoAssign));
			}
		}
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool PdoConfig
		{
			get
			{
				return this._pdoConfig;
			}
			set
			{
				if (_pdoConfig == value) {
					return;
				}
				this._pdoConfig = value;
				this.OnNotifyPropertyChanged(nameof(PdoConfig));
			}
		}
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool PdoUpload
		{
			get
			{
				return this._pdoUpload;
			}
			set
			{
				if (_pdoUpload == value) {
					return;
				}
				this._pdoUpload = value;
				this.OnNotifyPropertyChanged(nameof(PdoUpload));
			}
		}
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool SdoInfo
		{
			get
			{
				return this._sdoInfo;
			}
			set
			{
				if (_sdoInfo == value) {
					return;
				}
				this._sdoInfo = value;
				this.OnNotifyPropertyChanged(nameof(SdoInfo));
			}
		}
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool SegmentedSdo
		{
			get
			{
				return this._segmentedSdo;
			}
			set
			{
				if (_segmentedSdo == value) {
					return;
				}
				this._segmentedSdo = value;
				this.OnNotifyPropertyChanged(nameof(SegmentedSdo));
			}
		}
		
		/// <summary>
		/// This list holds KSCoEInitCommand items rather than the CoEInitCmd class defined below.
		/// Each item is written as its own InitCmd element under the CoE element.
		/// </summary>
		[XmlElement(IsNullable=true)]
		public SmartCollection<KSCoEInitCommand> InitCmd
		{
			get
			{
				return this._initCmd;
			}
			set
			{
				if (object.Equals(this._initCmd, value)) {
					return;
				}
				this._initCmd = value;
				this.OnNotifyPropertyChanged(nameof(InitCmd));
			}
		}
		
		/// <summary>
		/// The setter's object.Equals uses the C# keyword, which still reaches System.Object even
		/// though this property is named Object.
		/// </summary>
		[XmlElement(IsNullable=true)]
		public ObservableCollection<CoEObject> Object
		{
			get
			{
				return this._object;
			}
			set
			{
				if (object.Equals(this._object, value)) {
					return;
				}
				this._object = value;
				this.OnNotifyPropertyChanged(nameof(Object));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Describes one CoE init command: its flags as attributes, an index stored as a number but
	/// written as hex text, and its payload held in a nested CoEInitCmdData. Several properties
	/// derive from one another and notify together.
	/// </summary>
	[Serializable]
	public class CoEInitCmd : INotifyPropertyChanged, ICoEInitCmd
	{
		/// <summary>
		/// Reads and writes Data.AdaptAutomatically; only true creates a missing Data.
		/// </summary>
		bool ICoEInitCmd.Adapt
		{
			get { return Data?.AdaptAutomatically ?? false; }
			set
			{
				if (value)
				{
					// Creating Data here raises the CommandData and Data notifications from the
					// Data setter before AdaptAutomatically is set on the new instance.
					if (Data == null) Data = new CoEInitCmdData();
					Data.AdaptAutomatically = true;
				}
				else if (Data != null)
				{
					Data.AdaptAutomatically = false;
				}
			}
		}

		private bool _completeAccess;
		private bool _fixed;
		private bool _overwrittenByModule;
		private string _comment;
		private CoEInitCmdData _data;
		private uint _index;
		private uint _subIndex;
		private string _transition;
		
		/// <summary>
		/// Excluded from XML and marked DatIgnore. It is a view over Data.Data, so callers need not
		/// handle the nested object themselves.
		/// </summary>
		[DatIgnore]
		[XmlIgnore]
		public ObservableCollection<byte> CommandData
		{
			get
			{
				// When Data or its bytes are absent, each read returns a new empty collection.
				// Items added to that returned collection are not stored anywhere, and two reads
				// never yield the same instance.
				return this.Data?.Data ?? new ObservableCollection<byte>();
			}
			set
			{
				// Because the getter may hand out a fresh collection, this check short-circuits
				// only when value is the very instance already held in Data.Data.
				if (object.Equals(this.CommandData, value)) {
					return;
				}
				// A non-empty value creates any missing Data, then stores value itself as the byte
				// collection. The caller's collection is therefore shared, so later edits to it
				// show up in this command.
				if (Utils.Get(value).Any()) {
					if (this.Data == null) {
						this.Data = new CoEInitCmdData();
					}
					if (this.Data.Data == null) {
						this.Data.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();
					}
					this.Data.Data = value;
				} else if ((this.Data?.Data != null)) {
					this.Data.Data = value;
				}
				this.OnNotifyPropertyChanged(nameof(CommandData));
			}
		}
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool CompleteAccess
		{
			get
			{
				return this._completeAccess;
			}
			set
			{
				if (_completeAccess == value) {
					return;
				}
				this._completeAccess = value;
				this.OnNotifyPropertyChanged(nameof(CompleteAccess));
			}
		}
		
		/// <summary>
		/// Fixed is an attribute omitted when false. Only its own event is raised, since no other
		/// property here depends on it.
		/// </summary>
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool Fixed
		{
			get
			{
				return this._fixed;
			}
			set
			{
				if (_fixed == value) {
					return;
				}
				this._fixed = value;
				this.OnNotifyPropertyChanged(nameof(Fixed));
			}
		}
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool OverwrittenByModule
		{
			get
			{
				return this._overwrittenByModule;
			}
			set
			{
				if (_overwrittenByModule == value) {
					return;
				}
				this._overwrittenByModule = value;
				this.OnNotifyPropertyChanged(nameof(OverwrittenByModule));
			}
		}
		
		public string Comment
		{
			get
			{
				return this._comment;
			}
			set
			{
				if (string.Equals(this._comment, value, StringComparison.Ordinal)) {
					return;
				}
				this._comment = value;
				this.OnNotifyPropertyChanged(nameof(Comment));
			}
		}
		
		/// <summary>
		/// Replacing Data also changes what CommandData returns, so both are announced. Later edits
		/// made inside Data raise events only on that CoEInitCmdData object, not on this command.
		/// </summary>
		public CoEInitCmdData Data
		{
			get
			{
				return this._data;
			}
			set
			{
				if (object.Equals(this._data, value)) {
					return;
				}
				this._data = value;
				this.OnNotifyPropertyChanged(nameof(CommandData));
				this.OnNotifyPropertyChanged(nameof(Data));
			}
		}
		
		/// <summary>
		/// Index is excluded from XML, and IndexText carries it in hex text form under the element
		/// name Index.
		/// </summary>
		[XmlIgnore]
		public uint Index
		{
			get
			{
				return this._index;
			}
			set
			{
				if (_index == value) {
					return;
				}
				this._index = value;
				// IndexText is announced before Index because its text is computed from the value
				// just stored.
				this.OnNotifyPropertyChanged(nameof(IndexText));
				this.OnNotifyPropertyChanged(nameof(Index));
			}
		}
		
		/// <summary>
		/// Reads format Index through XmlExtensions.ToESIHexText on every call. Writes parse
		/// through FromESIHexText and assign Index, which raises IndexText and Index; IndexText is
		/// then raised once more.
		/// </summary>
		[DatIgnore]
		[XmlElement("Index")]
		public string IndexText
		{
			get
			{
				return XmlExtensions.ToESIHexText(this.Index);
			}
			set
			{
				// The comparison is made against the freshly formatted current text. Input spelled
				// differently from that formatting is parsed and assigned even when it yields the
				// same number, in which case only the Index setter stays silent.
				if (string.Equals(this.IndexText, value, StringComparison.Ordinal)) {
					return;
				}
				this.Index = XmlExtensions.FromESIHexText(value);
				this.OnNotifyPropertyChanged(nameof(IndexText));
			}
		}
		
		/// <summary>
		/// SubIndex has no text twin, so XmlSerializer writes it as a plain decimal uint element,
		/// unlike Index.
		/// </summary>
		public uint SubIndex
		{
			get
			{
				return this._subIndex;
			}
			set
			{
				if (_subIndex == value) {
					return;
				}
				this._subIndex = value;
				this.OnNotifyPropertyChanged(nameof(SubIndex));
			}
		}
		
		public string Transition
		{
			get
			{
				return this._transition;
			}
			set
			{
				if (string.Equals(this._transition, value, StringComparison.Ordinal)) {
					return;
				}
				this._transition = value;
				this.OnNotifyPropertyChanged(nameof(Transition));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// A non-virtual alias that forwards to OnNotifyPropertyChanged, so overrides of the
		/// virtual method still run when code calls this name.
		/// </summary>
		protected void OnPropertyChanged(string propertyName) => OnNotifyPropertyChanged(propertyName);
	}
	
	/// <summary>
	/// Maps to one element whose attribute is the adapt flag and whose text is the data bytes in
	/// the hex form produced by XmlExtensions.
	/// </summary>
	[Serializable]
	public class CoEInitCmdData : INotifyPropertyChanged
	{
		private ObservableCollection<byte> _data;
		private bool _adaptAutomatically;
		
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(false)]
		public bool AdaptAutomatically
		{
			get
			{
				return this._adaptAutomatically;
			}
			set
			{
				if (_adaptAutomatically == value) {
					return;
				}
				this._adaptAutomatically = value;
				this.OnNotifyPropertyChanged(nameof(AdaptAutomatically));
			}
		}
		
		/// <summary>
		/// Data is excluded from XML; DataText carries the same bytes as element text.
		/// </summary>
		[XmlIgnore]
		public ObservableCollection<byte> Data
		{
			get
			{
				return this._data;
			}
			set
			{
				if (object.Equals(this._data, value)) {
					return;
				}
				this._data = value;
				this.OnNotifyPropertyChanged(nameof(DataText));
				this.OnNotifyPropertyChanged(nameof(Data));
			}
		}
		
		/// <summary>
		/// Reads reformat the current bytes on each call. Writes parse the text into a new
		/// collection through ReadHexBinary and assign Data, which raises DataText and Data, and
		/// then raise DataText again.
		/// </summary>
		[DatIgnore]
		[XmlText]
		public string DataText
		{
			get
			{
				return XmlExtensions.WriteHexBinary(this.Data);
			}
			set
			{
				// As with IndexText, the check is made against formatted text, so input spelled
				// differently from that formatting is always parsed and assigned.
				if (string.Equals(this.DataText, value, StringComparison.Ordinal)) {
					return;
				}
				this.Data = XmlExtensions.ReadHexBinary(value);
				this.OnNotifyPropertyChanged(nameof(DataText));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Uses the same bytes-plus-DataSpecified pattern as AoEInitCmd. Index and SubIndex here are
	/// signed ints written as decimal elements, unlike the hex text that CoEInitCmd uses for its
	/// index.
	/// </summary>
	[Serializable]
	public class CoEObject : INotifyPropertyChanged
	{
		private string _comment;
		private ObservableCollection<byte> _data;
		private int _index;
		private int _subIndex;
		
		public string Comment
		{
			get
			{
				return this._comment;
			}
			set
			{
				if (string.Equals(this._comment, value, StringComparison.Ordinal)) {
					return;
				}
				this._comment = value;
				this.OnNotifyPropertyChanged(nameof(Comment));
			}
		}
		
		public ObservableCollection<byte> Data
		{
			get
			{
				return this._data;
			}
			set
			{
				if (object.Equals(this._data, value)) {
					return;
				}
				this._data = value;
				this.OnNotifyPropertyChanged(nameof(DataSpecified));
				this.OnNotifyPropertyChanged(nameof(Data));
			}
		}
		
		public bool DataSpecified
		{
			get
			{
				return Utils.Get(this._data).Any();
			}
		}
		
		public int Index
		{
			get
			{
				return this._index;
			}
			set
			{
				if (_index == value) {
					return;
				}
				this._index = value;
				this.OnNotifyPropertyChanged(nameof(Index));
			}
		}
		
		public int SubIndex
		{
			get
			{
				return this._subIndex;
			}
			set
			{
				if (_subIndex == value) {
					return;
				}
				this._subIndex = value;
				this.OnNotifyPropertyChanged(nameof(SubIndex));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// Factor is written as an attribute and CycleTimeSync1 as a child element of the same name. No
	/// relation between the two values is enforced.
	/// </summary>
	[Serializable]
	public class CycleTimeSync1Class : INotifyPropertyChanged
	{
		private int _cycleTimeSync1;
		private int _factor;
		
		[XmlAttribute]
		public int Factor
		{
			get
			{
				return this._factor;
			}
			set
			{
				if (_factor == value) {
					return;
				}
				this._factor = value;
				this.OnNotifyPropertyChanged(nameof(Factor));
			}
		}
		
		public int CycleTimeSync1
		{
			get
			{
				return this._cycleTimeSync1;
			}
			set
			{
				if (_cycleTimeSync1 == value) {
					return;
				}
				this._cycleTimeSync1 = value;
				this.OnNotifyPropertyChanged(nameof(CycleTimeSync1));
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
