/*
 * Holds the settings of one module as bindable properties, each kept in a private backing field.
 * Every setter compares the incoming value with the stored one and returns early when they match,
 * so OnNotifyPropertyChanged fires only on a real change. Three properties are marked to be
 * written as XML attributes, while the other public read-write properties are written as child
 * elements, which is XmlSerializer's default.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser43
{
    [Serializable]
    public class KSModuleInfo : KSType
    {
        /// <summary>
        /// Because the default is declared as false, XmlSerializer leaves the IsDrive attribute out
        /// when the value is false, and a missing attribute reads back as the field's initial
        /// false.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsDrive
        {
            get => _isDrive;
            set
            {
                // The early return stops notifications for assignments that change nothing:
                // setting true twice in a row raises one notification, not two.
                if (_isDrive == value)
                {
                    return;
                }


                _isDrive = value;
                OnNotifyPropertyChanged(nameof(IsDrive));
            }
        }

        private bool _isDrive;

        public string DisplayName
        {
            get => _displayName;
            set
            {
                // The ordinal comparison is case-sensitive, so changing "Axis" to "axis" notifies.
                // Two nulls count as equal and stay silent, while null and an empty string count
                // as different.
                if (string.Equals(_displayName, value, StringComparison.Ordinal))
                {
                    return;
                }


                _displayName = value;
                OnNotifyPropertyChanged(nameof(DisplayName));
            }
        }
        private string _displayName;

        /// <summary>
        /// The backing field is named _moduleInputLength, but XmlSerializer takes the element name
        /// from the property. Nothing checks the sign, so a negative length is stored as given.
        /// </summary>
        public int InputLength
        {
            get => _moduleInputLength;
            set
            {
                if (_moduleInputLength == value)
                {
                    return;
                }


                _moduleInputLength = value;
                OnNotifyPropertyChanged(nameof(InputLength));
            }
        }
        private int _moduleInputLength;

        public int OutputLength
        {
            get => _moduleOutputLength;
            set
            {
                if (_moduleOutputLength == value)
                {
                    return;
                }


                _moduleOutputLength = value;
                OnNotifyPropertyChanged(nameof(OutputLength));
            }
        }
        private int _moduleOutputLength;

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
        /// This flag is independent of the index, subindex and bit length below. Switching it off
        /// leaves those values in place.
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
        /// Index and subindex are unsigned, so they cannot hold negative values. Neither is checked
        /// against the other or against ResolutionObjectBitLen.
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
        /// This is a signed int with no validation, so a zero or negative bit length is accepted as
        /// is.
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
        /// This is written as an XML attribute. It is not tied to IsDrive, so a channel count can
        /// be set while IsDrive is false.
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
        /// The over-travel flags, offsets and inversion flags are separate properties. Changing one
        /// never changes another, and each raises only its own notification.
        /// </summary>
        public bool IsPositiveOverTravelSupported
        {
            get => _isPositiveOverTravelSupported;
            set
            {
                if (_isPositiveOverTravelSupported == value)
                {
                    return;
                }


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
        /// The offsets are plain signed ints with no range check.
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

        /// <summary>
        /// XmlSerializer writes the enum as its member name. A value that is not defined in the
        /// enum makes serialization throw.
        /// </summary>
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


                _motionProtocol = value;
                OnNotifyPropertyChanged(nameof(MotionProtocol));
            }
        }
        /// <summary>
        /// The field starts at the enum's zero value. A new object therefore reports that value,
        /// and assigning it raises no notification.
        /// </summary>
        private MotionProtocol _motionProtocol;
    }
}
