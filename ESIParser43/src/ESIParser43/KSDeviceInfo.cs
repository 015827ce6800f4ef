/*
 * Holds the device-level configuration of one device as an object that can be bound to and
 * serialized to XML. Most values sit in private backing fields behind properties. Each setter
 * returns early when the new value equals the old one; otherwise it stores the value and raises a
 * change notification by property name, and none of them checks ranges. IsMdpIO is computed from
 * IsDrive and IsModularDeviceProfileType, so both of those setters also announce it. The safety
 * values have no fields of their own: three private helpers read and write them as text entries in
 * the AdditionalSettings key/value collection.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace ESIParser
{
    /// <summary>
    /// Device-level settings for drives and modular I/O. Properties marked XmlAttribute are written
    /// as XML attributes, and the rest as child elements.
    /// </summary>
    [Serializable]
    public class KSDeviceInfo : KSType, IAdditionalSettingsOwner
    {
        /// <summary>
        /// Written as an XML attribute whose text is true or false. If the attribute is missing,
        /// the setter is not called and the field keeps its default of false.
        /// </summary>
        [XmlAttribute]
        public bool IsDrive
        {
            get => _isDrive;
            set
            {
                if (_isDrive == value)
                {
                    return;
                }

                // The field is stored before either notification so that a handler reading IsMdpIO
                // sees the new result. For example, with IsModularDeviceProfileType true, changing
                // IsDrive from true to false makes IsMdpIO read true inside the handler.
                _isDrive = value;
                // IsMdpIO is computed from IsDrive, so bindings to it must be told that it changed
                // as well.
                OnNotifyPropertyChanged(nameof(IsMdpIO));
                OnNotifyPropertyChanged(nameof(IsDrive));
            }
        }

        /// <summary>
        /// Defaults to false, so on a new instance IsMdpIO depends only on
        /// IsModularDeviceProfileType.
        /// </summary>
        private bool _isDrive;

        [XmlAttribute]
        public string DisplayName
        {
            get => _displayName;
            set
            {
                // The comparison is ordinal and case-sensitive, so a change in case alone still
                // raises a notification. Two nulls count as equal.
                if (string.Equals(_displayName, value, StringComparison.Ordinal))
                {
                    return;
                }


                // Null is accepted as a value. Going from null to an empty string counts as a
                // change and notifies, because the ordinal comparison treats null and empty as
                // different.
                _displayName = value;
                OnNotifyPropertyChanged(nameof(DisplayName));
            }
        }

        private string _displayName;

        /// <summary>
        /// Like every setter in this class, it returns early on an equal value, so assigning the
        /// same value raises no notification.
        /// </summary>
        public int MinimumCycleTime
        {
            get => _minimumCycleTime;
            set
            {
                if (_minimumCycleTime == value)
                {
                    return;
                }


                _minimumCycleTime = value;
                OnNotifyPropertyChanged(nameof(MinimumCycleTime));
            }
        }
        private int _minimumCycleTime;

        public int CycleTimeInterval
        {
            get => _cycleTimeInterval;
            set
            {
                if (_cycleTimeInterval == value)
                {
                    return;
                }


                _cycleTimeInterval = value;
                OnNotifyPropertyChanged(nameof(CycleTimeInterval));
            }
        }
        private int _cycleTimeInterval;

        public int DefaultResolution
        {
            get => _defaultResolution;
            set
            {
                if (_defaultResolution == value)
                {
                    return;
                }


                _defaultResolution = value;
                OnNotifyPropertyChanged(nameof(DefaultResolution));
            }
        }
        private int _defaultResolution;

        /// <summary>
        /// Changing this flag does not reset the index, subindex or bit length below and raises no
        /// notification for them, so they keep their old values while the flag is false.
        /// </summary>
        public bool IsResolutionObjectSupported
        {
            get => _isResolutionObjectSupported;
            set
            {
                if (_isResolutionObjectSupported == value)
                {
                    return;
                }


                _isResolutionObjectSupported = value;
                OnNotifyPropertyChanged(nameof(IsResolutionObjectSupported));
            }
        }
        private bool _isResolutionObjectSupported;

        /// <summary>
        /// This value is used together with ResolutionObjectSubIndex and ResolutionObjectBitLen.
        /// All three are only meaningful when IsResolutionObjectSupported is true.
        /// </summary>
        public uint ResolutionObjectIndex
        {
            get => _resolutionObjectIndex;
            set
            {
                if (_resolutionObjectIndex == value)
                {
                    return;
                }


                // Stored as uint, so it cannot be negative, and it starts at 0. No other property
                // here checks it or reads it.
                _resolutionObjectIndex = value;
                OnNotifyPropertyChanged(nameof(ResolutionObjectIndex));
            }
        }
        private uint _resolutionObjectIndex;

        public uint ResolutionObjectSubIndex
        {
            get => _resolutionObjectSubIndex;
            set
            {
                if (_resolutionObjectSubIndex == value)
                {
                    return;
                }


                _resolutionObjectSubIndex = value;
                OnNotifyPropertyChanged(nameof(ResolutionObjectSubIndex));
            }
        }
        private uint _resolutionObjectSubIndex;

        /// <summary>
        /// Unlike the index and subindex, this is a signed int. No range is enforced here; any int
        /// is stored as given.
        /// </summary>
        public int ResolutionObjectBitLen
        {
            get => _resolutionObjectBitLen;
            set
            {
                if (_resolutionObjectBitLen == value)
                {
                    return;
                }


                _resolutionObjectBitLen = value;
                OnNotifyPropertyChanged(nameof(ResolutionObjectBitLen));
            }
        }
        private int _resolutionObjectBitLen;

        /// <summary>
        /// Not tied to IsDrive. Setting a channel count does not mark the device as a drive, and
        /// clearing IsDrive leaves the count unchanged.
        /// </summary>
        [XmlAttribute]
        public int DriveChannelCount
        {
            get => _driveChannelCount;
            set
            {
                if (_driveChannelCount == value)
                {
                    return;
                }


                _driveChannelCount = value;
                OnNotifyPropertyChanged(nameof(DriveChannelCount));
            }
        }
        private int _driveChannelCount;

        /// <summary>
        /// Per-slot step added to object indices for modular slots. With an increment of 0x10, the
        /// slot at position 2 is offset by 0x20, assuming slot numbering starts at 0.
        /// </summary>
        public uint SlotObjectIndexIncrement
        {
            get => _slotObjectIndexIncrement;
            set
            {
                if (_slotObjectIndexIncrement == value)
                {
                    return;
                }


                // Starts at 0, which by the rule in the summary above gives every slot an offset
                // of 0.
                _slotObjectIndexIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotObjectIndexIncrement));
            }
        }
        private uint _slotObjectIndexIncrement;

        /// <summary>
        /// Per-slot step for PDO indices, applied the same way as SlotObjectIndexIncrement.
        /// </summary>
        public uint SlotPdoIndexIncrement
        {
            get => _slotPdoIndexIncrement;
            set
            {
                if (_slotPdoIndexIncrement == value)
                {
                    return;
                }


                _slotPdoIndexIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotPdoIndexIncrement));
            }
        }
        private uint _slotPdoIndexIncrement;

        public bool DownloadModuleAddressList
        {
            get => _downloadModuleAddressList;
            set
            {
                if (_downloadModuleAddressList == value)
                {
                    return;
                }


                // This flag and the ident-list flags below are independent booleans. Setting one
                // never changes or notifies another.
                _downloadModuleAddressList = value;
                OnNotifyPropertyChanged(nameof(DownloadModuleAddressList));
            }
        }
        private bool _downloadModuleAddressList;

        public bool DownloadModuleIdentList
        {
            get => _downloadModuleIdentList;
            set
            {
                if (_downloadModuleIdentList == value)
                {
                    return;
                }


                _downloadModuleIdentList = value;
                OnNotifyPropertyChanged(nameof(DownloadModuleIdentList));
            }
        }
        private bool _downloadModuleIdentList;

        /// <summary>
        /// This setting is independent of DownloadModuleIdentList. Setting it does not enable that
        /// list download.
        /// </summary>
        public bool DownloadModuleIdentListUsingCompleteAccess
        {
            get => _downloadModuleIdentListUsingCompleteAccess;
            set
            {
                if (_downloadModuleIdentListUsingCompleteAccess == value)
                {
                    return;
                }


                _downloadModuleIdentListUsingCompleteAccess = value;
                OnNotifyPropertyChanged(nameof(DownloadModuleIdentListUsingCompleteAccess));
            }
        }
        private bool _downloadModuleIdentListUsingCompleteAccess;

        public bool IsPositiveOverTravelSupported
        {
            get => _isPositiveOverTravelSupported;
            set
            {
                if (_isPositiveOverTravelSupported == value)
                {
                    return;
                }


                // Clearing this flag leaves PotOffset and IsPotInverted unchanged and raises
                // nothing for them. The same holds for the negative flag and its pair.
                _isPositiveOverTravelSupported = value;
                OnNotifyPropertyChanged(nameof(IsPositiveOverTravelSupported));
            }
        }
        private bool _isPositiveOverTravelSupported;

        public bool IsNegativeOverTravelSupported
        {
            get => _isNegativeOverTravelSupported;
            set
            {
                if (_isNegativeOverTravelSupported == value)
                {
                    return;
                }


                _isNegativeOverTravelSupported = value;
                OnNotifyPropertyChanged(nameof(IsNegativeOverTravelSupported));
            }
        }
        private bool _isNegativeOverTravelSupported;

        /// <summary>
        /// PotOffset and IsPotInverted go with IsPositiveOverTravelSupported. NotOffset and
        /// IsNotInverted go with the negative side.
        /// </summary>
        public int PotOffset
        {
            get => _potOffset;
            set
            {
                if (_potOffset == value)
                {
                    return;
                }


                // Any int is stored, including negatives. The offset is not checked against its
                // over-travel flag.
                _potOffset = value;
                OnNotifyPropertyChanged(nameof(PotOffset));
            }
        }
        private int _potOffset;

        public int NotOffset
        {
            get => _notOffset;
            set
            {
                if (_notOffset == value)
                {
                    return;
                }


                _notOffset = value;
                OnNotifyPropertyChanged(nameof(NotOffset));
            }
        }
        private int _notOffset;

        public bool IsPotInverted
        {
            get => _isPotInverted;
            set
            {
                if (_isPotInverted == value)
                {
                    return;
                }


                _isPotInverted = value;
                OnNotifyPropertyChanged(nameof(IsPotInverted));
            }
        }
        private bool _isPotInverted;

        public bool IsNotInverted
        {
            get => _isNotInverted;
            set
            {
                if (_isNotInverted == value)
                {
                    return;
                }


                _isNotInverted = value;
                OnNotifyPropertyChanged(nameof(IsNotInverted));
            }
        }
        private bool _isNotInverted;

        [XmlAttribute]
        public MotionProtocol MotionProtocol
        {
            get => _motionProtocol;
            set
            {
                if (_motionProtocol == value)
                {
                    return;
                }


                // Compared with ==, so the early return follows whatever equality that operator
                // gives for MotionProtocol.
                _motionProtocol = value;
                OnNotifyPropertyChanged(nameof(MotionProtocol));
            }
        }
        private MotionProtocol _motionProtocol;

        /// <summary>
        /// IsMdpIO is derived from this flag, so the setter notifies for it too.
        /// </summary>
        [XmlAttribute]
        public bool IsModularDeviceProfileType
        {
            get => _isModularDeviceProfileType;
            set
            {
                if (_isModularDeviceProfileType == value)
                {
                    return;
                }

                _isModularDeviceProfileType = value;
                // This raises IsMdpIO before the property's own name, the same order used in
                // IsDrive.
                OnNotifyPropertyChanged(nameof(IsMdpIO));
                OnNotifyPropertyChanged(nameof(IsModularDeviceProfileType));
            }
        }
        private bool _isModularDeviceProfileType;

        /// <summary>
        /// Changing this value does not raise IsMdpIO, because IsMdpIO reads only the
        /// IsModularDeviceProfileType flag and IsDrive. The type can hold any value while that flag
        /// is false, and IsMdpIO is then false.
        /// </summary>
        [XmlAttribute]
        public ModularDeviceProfileType ModularDeviceProfileType
        {
            get => _modularDeviceProfileType;
            set
            {
                if (_modularDeviceProfileType == value)
                {
                    return;
                }

                _modularDeviceProfileType = value;
                OnNotifyPropertyChanged(nameof(ModularDeviceProfileType));
            }
        }
        private ModularDeviceProfileType _modularDeviceProfileType;

        /// <summary>
        /// True only for a modular-profile device that is not a drive. It has no setter and is
        /// serialized only through its inputs.
        /// </summary>
        public bool IsMdpIO => IsModularDeviceProfileType && !IsDrive;

        /// <summary>
        /// Starts null, and null can be assigned; nothing here creates a default instance.
        /// </summary>
        public KSProcessData ProcessData
        {
            get => _processData;
            set
            {
                // object.Equals compares by reference unless KSProcessData overrides Equals, so
                // replacing it with an equal instance may still notify.
                if (Equals(_processData, value))
                {
                    return;
                }

                // Only the reference is stored. Later changes made inside the KSProcessData object
                // raise no notification from this class.
                _processData = value;
                OnNotifyPropertyChanged(nameof(ProcessData));
            }
        }
        private KSProcessData _processData;

        /// <summary>
        /// Assigning a new collection notifies. Adding or removing items raises nothing from this
        /// class.
        /// </summary>
        public SmartCollection<KSCoEInitCommand> DefaultAndUserInitCmds
        {
            get => _defaultAndUserInitCmds;
            set
            {
                if (Equals(_defaultAndUserInitCmds, value))
                {
                    return;
                }

                _defaultAndUserInitCmds = value;
                OnNotifyPropertyChanged(nameof(DefaultAndUserInitCmds));
            }
        }
        /// <summary>
        /// Starts null, unlike AdditionalSettings, so code reading these command lists must handle
        /// null.
        /// </summary>
        private SmartCollection<KSCoEInitCommand> _defaultAndUserInitCmds;

        public SmartCollection<KSCoEInitCommand> ProcessDataInitCmds
        {
            get => _processDataInitCmds;
            set
            {
                if (Equals(_processDataInitCmds, value))
                {
                    return;
                }

                // Separate from DefaultAndUserInitCmds. Assigning one collection never changes or
                // notifies the other.
                _processDataInitCmds = value;
                OnNotifyPropertyChanged(nameof(ProcessDataInitCmds));
            }
        }
        private SmartCollection<KSCoEInitCommand> _processDataInitCmds;

        public OpMode SelectedOpMode
        {
            get => _selectedOpMode;
            set
            {
                // Compared with object.Equals like the other reference-typed properties, so two
                // null values count as equal and return early.
                if (Equals(_selectedOpMode, value))
                {
                    return;
                }

                _selectedOpMode = value;
                OnNotifyPropertyChanged(nameof(SelectedOpMode));
            }
        }
        private OpMode _selectedOpMode;

        /// <summary>
        /// IsNullable makes a null collection serialize as an element marked xsi:nil instead of
        /// being left out.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public SmartCollection<KSSetting> AdditionalSettings
        {
            get => _additionalSettings;
            set
            {
                if (Equals(_additionalSettings, value))
                {
                    return;
                }

                _additionalSettings = value;
                OnNotifyPropertyChanged(nameof(AdditionalSettings));
            }
        }
        /// <summary>
        /// Starts as an empty collection, so the safety getters work on a new instance. Because the
        /// property can still be assigned null, the helpers below check for null before use.
        /// </summary>
        private SmartCollection<KSSetting> _additionalSettings = new SmartCollection<KSSetting>();

        /// <summary>
        /// Slot options of a modular device; null when the device has none.
        /// </summary>
        public KSMdpSettings MdpSettings
        {
            get => _mdpSettings;
            set
            {
                if (Equals(_mdpSettings, value))
                {
                    return;
                }

                _mdpSettings = value;
                OnNotifyPropertyChanged(nameof(MdpSettings));
            }
        }
        private KSMdpSettings _mdpSettings;

        /// <summary>
        /// The safety settings live in AdditionalSettings ("Safety" is "1" on a safety device, PDO
        /// indexes are hex text, offsets decimal bit counts), so these are not stored on their own.
        /// </summary>
        [DatIgnore]
        [XmlIgnore]
        public bool Safety => GetSetting("Safety") == "1";

        /// <summary>
        /// Returns null when the key is missing or its text is not valid hex, so callers can tell
        /// an absent entry from index 0. For example, the text "1A00" gives 6656.
        /// </summary>
        [DatIgnore]
        [XmlIgnore]
        public uint? SafetyInputPdoIndex => GetHexSetting("SafetyInputPdoIndex");

        [DatIgnore]
        [XmlIgnore]
        public uint? SafetyOutputPdoIndex => GetHexSetting("SafetyOutputPdoIndex");

        [DatIgnore]
        [XmlIgnore]
        public int SafetyInputOffset
        {
            // A missing key, a null AdditionalSettings or unparsable text such as "abc" all read
            // as 0, so 0 cannot be told apart from absence. The text "-12" reads as -12.
            get => int.TryParse(GetSetting("SafetyInputOffset"), out var offset) ? offset : 0;
            // The number is written as text with ToString, so setting 64 stores "64". This class
            // raises no SafetyInputOffset notification, and it raises one for AdditionalSettings
            // only when SetSetting has to create the collection.
            set => SetSetting("SafetyInputOffset", value.ToString());
        }

        [DatIgnore]
        [XmlIgnore]
        public int SafetyOutputOffset
        {
            get => int.TryParse(GetSetting("SafetyOutputOffset"), out var offset) ? offset : 0;
            // Same read and write rules as SafetyInputOffset, using its own key. The two offsets
            // do not affect each other.
            set => SetSetting("SafetyOutputOffset", value.ToString());
        }

        /// <summary>
        /// Keys are matched with ==, which is ordinal and case-sensitive. If a key appears more
        /// than once, the first match is used. A null collection, a missing key or a matched entry
        /// whose Value is null all give null.
        /// </summary>
        private string GetSetting(string key) => AdditionalSettings?.FirstOrDefault(setting => setting.Key == key)?.Value;

        private uint? GetHexSetting(string key)
        {
            // HexNumber accepts hex digits with optional surrounding whitespace, but no "0x"
            // prefix and no sign, so "0x1A00" gives null. More than eight hex digits overflow
            // uint, and TryParse then fails, which also gives null.
            return uint.TryParse(GetSetting(key), System.Globalization.NumberStyles.HexNumber, null, out var value) ? value : (uint?)null;
        }

        private void SetSetting(string key, string value)
        {
            // The new collection is assigned through the property, so this also raises an
            // AdditionalSettings notification before the entry is added.
            if (AdditionalSettings == null)
                AdditionalSettings = new SmartCollection<KSSetting>();
            // Uses the same first-match ordinal lookup as GetSetting. When a key is duplicated,
            // the entry updated here is therefore the one the getters read, and later duplicates
            // are left as they are.
            var setting = AdditionalSettings.FirstOrDefault(s => s.Key == key);
            // A missing key gets a new entry appended to the collection. An existing key has its
            // Value replaced in place, so the collection keeps its order and count.
            if (setting == null)
                AdditionalSettings.Add(new KSSetting { Key = key, Value = value });
            else
                setting.Value = value;
        }
    }
}
