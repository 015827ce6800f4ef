/*
 * Describes one module: whether it is a drive, its display name, input and output lengths, how its
 * resolution is found, overtravel input handling, motion protocol and a free list of key/value
 * settings. Every property follows one pattern: the setter returns when the value is unchanged and
 * otherwise stores it, with no validation and no cross-checks between related properties.
 * KSSetting supplies the key/value pairs held in AdditionalSettings. Only IsDrive,
 * DriveChannelCount and MotionProtocol are XML attributes. The other persisted properties are
 * written as child elements, and IsControlWordModule is never serialized.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser
{
    [Serializable]
    public class KSModuleInfo : KSType, IAdditionalSettingsOwner
    {
        private bool _isDrive;
        private string _displayName;
        private int _inputLength;
        private int _outputLength;
        private int _defaultResolution;
        private bool _isResolutionObjectSupported;
        private uint _resolutionObjectIndex;
        private uint _resolutionObjectSubIndex;
        private int _resolutionObjectBitLen;
        private int _driveChannelCount;
        private bool _isPositiveOverTravelSupported;
        private bool _isNegativeOverTravelSupported;
        private int _potOffset;
        private int _notOffset;
        private bool _isPotInverted;
        private bool _isNotInverted;
        private MotionProtocol _motionProtocol;
        private bool _isControlWordModule;
        /// <summary>
        /// The settings list starts as an empty collection, so a new module can take settings
        /// without a null check. The setter still accepts null.
        /// </summary>
        private SmartCollection<KSSetting> _additionalSettings = new SmartCollection<KSSetting>();

        /// <summary>
        /// DefaultValue(false) lets XmlSerializer leave the attribute out for non-drive modules, so
        /// a missing IsDrive attribute reads back as false.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsDrive
        {
            get { return _isDrive; }
            set
            {
                if (_isDrive == value)
                    return;

                _isDrive = value;
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (string.Equals(_displayName, value))
                    return;

                _displayName = value;
            }
        }

        public int InputLength
        {
            get { return _inputLength; }
            set
            {
                if (_inputLength == value)
                    return;

                _inputLength = value;
            }
        }

        public int OutputLength
        {
            get { return _outputLength; }
            set
            {
                if (_outputLength == value)
                    return;

                _outputLength = value;
            }
        }

        /// <summary>
        /// The default resolution of the module permitting to convert 'user unit' to 'device unit'
        /// </summary>
        public int DefaultResolution
        {
            get { return _defaultResolution; }
            set
            {
                if (_defaultResolution == value)
                    return;

                _defaultResolution = value;
            }
        }

        /// <summary>
        /// Indicates whether the resolution can be loaded from object dictionary or not
        /// </summary>
        public bool IsResolutionObjectSupported
        {
            // Nothing here links this flag to DefaultResolution or to the three ResolutionObject
            // values. Each is set and read on its own, so callers must test the flag before
            // trusting the object index, subindex and bit length.
            get { return _isResolutionObjectSupported; }
            set
            {
                if (_isResolutionObjectSupported == value)
                    return;

                _isResolutionObjectSupported = value;
            }
        }

        /// <summary>
        /// When resolution can be loaded from object dictionary, this properties stores the index in dictionary of resolution
        /// </summary>
        public uint ResolutionObjectIndex
        {
            get { return _resolutionObjectIndex; }
            set
            {
                if (_resolutionObjectIndex == value)
                    return;

                _resolutionObjectIndex = value;
            }
        }

        /// <summary>
        /// When resolution can be loaded from object dictionary, this properties stores the subIndex in dictionary of resolution
        /// </summary>
        public uint ResolutionObjectSubIndex
        {
            get { return _resolutionObjectSubIndex; }
            set
            {
                if (_resolutionObjectSubIndex == value)
                    return;

                _resolutionObjectSubIndex = value;
            }
        }

        /// <summary>
        /// When resolution can be loaded from object dictionary, this properties stores the bitLength in dictionary of resolution
        /// </summary>
        public int ResolutionObjectBitLen
        {
            get { return _resolutionObjectBitLen; }
            set
            {
                if (_resolutionObjectBitLen == value)
                    return;

                _resolutionObjectBitLen = value;
            }
        }

        /// <summary>
        /// There is no range check, so any int, including zero or a negative value, is kept as
        /// given.
        /// </summary>
        [XmlAttribute]
        public int DriveChannelCount
        {
            get { return _driveChannelCount; }
            set
            {
                if (_driveChannelCount == value)
                    return;

                _driveChannelCount = value;
            }
        }

        /// <summary>
        /// The support flags, the offsets and the inversion flags are independent values. Offsets
        /// and inversion flags are kept whatever the support flags hold.
        /// </summary>
        public bool IsPositiveOverTravelSupported
        {
            get { return _isPositiveOverTravelSupported; }
            set
            {
                if (_isPositiveOverTravelSupported == value)
                    return;
                _isPositiveOverTravelSupported = value;
            }
        }

        public bool IsNegativeOverTravelSupported
        {
            get { return _isNegativeOverTravelSupported; }
            set
            {
                if (_isNegativeOverTravelSupported == value)
                    return;

                _isNegativeOverTravelSupported = value;
            }
        }

        /// <summary>
        /// The offset has no range check. Zero is both the default and a storable value, so the
        /// offset alone cannot show whether one was set.
        /// </summary>
        public int PotOffset
        {
            get { return _potOffset; }
            set
            {
                if (_potOffset == value)
                    return;

                _potOffset = value;
            }
        }

        public int NotOffset
        {
            get { return _notOffset; }
            set
            {
                if (_notOffset == value)
                    return;

                _notOffset = value;
            }
        }

        public bool IsPotInverted
        {
            get { return _isPotInverted; }
            set
            {
                if (_isPotInverted == value)
                    return;

                _isPotInverted = value;
            }
        }

        public bool IsNotInverted
        {
            get { return _isNotInverted; }
            set
            {
                if (_isNotInverted == value)
                    return;

                _isNotInverted = value;
            }
        }

        /// <summary>
        /// Written as an XML attribute, so the enum appears in the XML as its member name.
        /// </summary>
        [XmlAttribute]
        public MotionProtocol MotionProtocol
        {
            get { return _motionProtocol; }
            set
            {
                if (_motionProtocol == value)
                    return;

                _motionProtocol = value;
            }
        }

        /// <summary>
        /// Excluded by both XmlIgnore and DatIgnore, so it is not persisted by either, and a
        /// freshly deserialized module starts with false until code sets it.
        /// </summary>
        [XmlIgnore]
        [DatIgnore]
        public bool IsControlWordModule
        {
            get { return _isControlWordModule; }
            set
            {
                if (_isControlWordModule == value)
                    return;

                _isControlWordModule = value;
            }
        }
        
        /// <summary>
        /// XmlElement on a collection writes each setting as a repeated AdditionalSettings element
        /// with no wrapping element. The setter uses object.Equals, so assigning the same instance
        /// does nothing, while assigning null replaces the list with null.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public SmartCollection<KSSetting> AdditionalSettings
        {
            get { return _additionalSettings; }
            set
            {
                if (Equals(_additionalSettings, value))
                    return;

                _additionalSettings = value;
            }
        }
    }

    /// <summary>
    /// One key/value string pair. Both parts are XML attributes and both start as null.
    /// </summary>
    [Serializable]
    public class KSSetting : KSType
    {
        private string _key;
        private string _value;

        [XmlAttribute]
        public string Key
        {
            get { return _key; }
            set
            {
                // string.Equals compares ordinally, so keys that differ only in case count as
                // different, and null equals only null.
                if (string.Equals(_key, value))
                    return;

                _key = value;
            }
        }

        [XmlAttribute]
        public string Value
        {
            get => _value;
            set
            {
                if (string.Equals(_value, value))
                    return;

                _value = value;
            }
        }
    }
}
