/*
 * View model for one network adapter as found by a scan: it holds the device, driver and RTX
 * values the scanner fills in, and derives display text, tooltip, error text and status flags from
 * them. Every setter ignores equal values and then raises change notifications for itself and for
 * each derived property that reads it, so bindings stay current. The three commands do no work
 * themselves; they send a message carrying this instance through the default Messenger for a
 * listener to act on. A license change message refreshes the text whose role suffix depends on the
 * license.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using static KsLanguage.LAN;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class Nic : ValidatableViewModelBase, IKsNicInfo
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read by GetRoleStringIfNecessary to decide whether a primary role is shown.
        /// </summary>
        private readonly ILicenseStatus _licenseStatus;

        public Nic(ILicenseStatus licenseStatus)
        {
            this._licenseStatus = licenseStatus;

            // Registered on the shared messenger for this instance; DisplayName and Tooltip both
            // include the suffix from GetRoleStringIfNecessary, which reads
            // IsCableRedundancyLicensed, so they must be re-read when the license changes.
            Messenger.Default.Register<LicenseChangedMessage>(this, _ =>
            {
                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged(nameof(Tooltip));
            });
        }


        /// <summary>
        /// 显示的名字
        /// </summary>
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison, so a change of letter case alone still counts as a change
                // and raises notifications.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }
                _name = value;

                // DisplayName ends with Name, so it is refreshed as well.
                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string DisplayName
        {
            get
            {
                // Example: instance 3 with role Secondary, recommended, Name "Port A" gives "(3 "
                // + SECONDARY + ") " + RECOMMENDED_COMMENT + " Port A"; with no instance and not
                // recommended the result is just Name, or empty when Name is null.
                var result = new StringBuilder();
                if (KingstarInstanceId.HasValue)
                {
                    result.Append($"({KingstarInstanceId.Value}{GetRoleStringIfNecessary(true)}) ");
                }
                if (IsKsRecommended)
                {
                    result.Append(RECOMMENDED_COMMENT + " ");
                }
                result.Append(Name);
                return result.ToString();
            }
        }

        private string _pnpDeviceId;
        public string PNPDeviceID
        {
            get { return _pnpDeviceId; }
            set
            {
                if (string.Equals(_pnpDeviceId, value, StringComparison.Ordinal))
                {
                    return;
                }
                _pnpDeviceId = value;

                // VendorID, DeviceID and DeviceModelKey are all parsed from this value on each
                // read, so they are notified here.
                RaisePropertyChanged(nameof(VendorID));
                RaisePropertyChanged(nameof(DeviceModelKey));
                RaisePropertyChanged(nameof(DeviceID));
                RaisePropertyChanged(nameof(PNPDeviceID));
            }
        }

        private string _hardwareId;
        public string HardwareID
        {
            get { return _hardwareId; }
            set
            {
                if (string.Equals(_hardwareId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _hardwareId = value;
                RaisePropertyChanged(nameof(HardwareID));
            }
        }

        private string _guid;
        public string Guid
        {
            get { return _guid; }
            set
            {
                if (string.Equals(_guid, value, StringComparison.Ordinal))
                {
                    return;
                }
                _guid = value;
                RaisePropertyChanged(nameof(Guid));
            }
        }

        private string _ip;
        public string IpAddress
        {
            get
            {
                return _ip;
            }
            set
            {
                if (string.Equals(_ip, value, StringComparison.Ordinal))
                {
                    return;
                }
                _ip = value;
                RaisePropertyChanged(nameof(IpAddress));
            }
        }

        private string _rtxFriendlyName;
        public string RtxFriendlyName
        {
            get
            {
                return _rtxFriendlyName;
            }
            set
            {
                if (string.Equals(_rtxFriendlyName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _rtxFriendlyName = value;

                // IsInRtx64NicSet and everything built on it (error text, correct-use flag) change
                // with this value; ConvertToKsCommand is notified too because its action branches
                // on IsInRtx64NicSet.
                RaisePropertyChanged(nameof(IsInRtx64NicSet));
                RaisePropertyChanged(nameof(ErrorMessage));
                RaisePropertyChanged(nameof(IsError));
                RaisePropertyChanged(nameof(IsCorrectlyUsedByKingstar));
                RaisePropertyChanged(nameof(ConvertToKsCommand));
                RaisePropertyChanged(nameof(RtxFriendlyName));
            }
        }

        private bool _isKsRecommended = false;
        public bool IsKsRecommended
        {
            get { return _isKsRecommended; }
            set
            {
                if (_isKsRecommended == value)
                {
                    return;
                }
                _isKsRecommended = value;

                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged(nameof(Tooltip));
                RaisePropertyChanged(nameof(IsTooltipNotEmpty));
                RaisePropertyChanged(nameof(IsKsRecommended));
            }
        }

        private int? _kingstarInstanceId = null;
        public int? KingstarInstanceId
        {
            get { return _kingstarInstanceId; }
            // Set only through SetKsNicInfo so that instance id and role are assigned together.
            private set
            {
                if (_kingstarInstanceId == value)
                {
                    return;
                }
                _kingstarInstanceId = value;

                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged(nameof(IsInKsRegistry));
                RaisePropertyChanged(nameof(ErrorMessage));
                RaisePropertyChanged(nameof(IsError));
                RaisePropertyChanged(nameof(IsCorrectlyUsedByKingstar));
                RaisePropertyChanged(nameof(Tooltip));
                RaisePropertyChanged(nameof(IsTooltipNotEmpty));
                RaisePropertyChanged(nameof(KingstarInstanceId));
            }
        }

        private NicRole? _nicRole = null;
        public NicRole? KingstarNicRole
        {
            get { return _nicRole; }
            private set
            {
                if (_nicRole == value)
                {
                    return;
                }
                _nicRole = value;

                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged(nameof(Tooltip));
                RaisePropertyChanged(nameof(IsTooltipNotEmpty));
                RaisePropertyChanged(nameof(KingstarNicRole));
            }
        }

        /// <summary>
        /// Assigns instance id and role as a pair: both must have a value or both be null, and
        /// (null, null) marks the NIC as not in the registry. A mismatch calls
        /// KDebugger.ThrowExceptionIfDebugOrUnitTest; if that returns, both values are still stored
        /// as given.
        /// </summary>
        public void SetKsNicInfo(int? instanceId, NicRole? role)
        {
            if ((!instanceId.HasValue && role.HasValue) || (instanceId.HasValue && !role.HasValue))
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }

            this.KingstarInstanceId = instanceId;
            this.KingstarNicRole = role;
        }

        /// <summary>
        /// Stays at the enum default until the scanner finds driver info for the device.
        /// </summary>
        private NicDriverType _driverType = default(NicDriverType);
        public NicDriverType DriverType
        {
            get { return _driverType; }
            set
            {
                if (_driverType == value)
                {
                    return;
                }
                _driverType = value;

                // Both driver flags, the error text, the correct-use flag and the convert command
                // read DriverType.
                RaisePropertyChanged(nameof(IsWindowsDriver));
                RaisePropertyChanged(nameof(ConvertToKsCommand));
                RaisePropertyChanged(nameof(IsRtx64Driver));
                RaisePropertyChanged(nameof(ErrorMessage));
                RaisePropertyChanged(nameof(IsError));
                RaisePropertyChanged(nameof(IsCorrectlyUsedByKingstar));
                RaisePropertyChanged(nameof(DriverType));
            }
        }


        private string _driverInfPath;
        public string DriverInfPath
        {
            get { return _driverInfPath; }
            set
            {
                if (string.Equals(_driverInfPath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _driverInfPath = value;
                RaisePropertyChanged(nameof(DriverInfPath));
            }
        }

        public string ErrorMessage
        {
            get
            {
                // A NIC not assigned to an instance is never reported as an error, whatever its
                // driver or RTX state.
                if (!IsInKsRegistry)
                {
                    return null;
                }

                // Example: a registered NIC with no RTX friendly name and a Windows driver yields
                // NOT_IN_RTX_NIC_SET, a line break, then NOT_USE_RTX_DRIVER; a registered NIC
                // meeting both conditions yields an empty string, which IsError treats as no
                // error.
                var result = new StringBuilder();
                if (!IsInRtx64NicSet)
                {
                    result.AppendLine(NOT_IN_RTX_NIC_SET);
                }
                if (!IsRtx64Driver)
                {
                    result.Append(NOT_USE_RTX_DRIVER);
                }
                return result.ToString();
            }
        }

        public bool IsError
        {
            get
            {
                // Null and empty both count as no error, so this is true only for a registered NIC
                // with at least one problem.
                return !string.IsNullOrEmpty(ErrorMessage);
            }
        }

        public bool IsWindowsDriver
        {
            get
            {
                return DriverType == NicDriverType.Windows;
            }
        }

        public bool IsRtx64Driver
        {
            get
            {
                return DriverType == NicDriverType.Rtx64;
            }
        }

        public bool IsCorrectlyUsedByKingstar
        {
            get
            {
                // Requires all three: RTX driver, presence in the RTX NIC set and assignment to an
                // instance.
                return IsRtx64Driver && IsInRtx64NicSet && IsInKsRegistry;
            }
        }

        public bool IsInKsRegistry
        {
            get { return KingstarInstanceId.HasValue; }
        }

        public bool IsInRtx64NicSet
        {
            // Any non-null name counts as membership, including an empty string.
            get { return RtxFriendlyName != null; }
        }

        public string Tooltip
        {
            get
            {
                // Registration takes precedence, so a registered NIC never shows the
                // recommendation text; when neither applies, null is returned and
                // IsTooltipNotEmpty reports false.
                if (IsInKsRegistry)
                {
                    // The cast passes the nullable id as a single format argument; the role suffix
                    // uses the long names here.
                    return string.Format(USED_BY_KS_INSTANCE, (object)KingstarInstanceId) + GetRoleStringIfNecessary(false);
                }
                else if (IsKsRecommended)
                {
                    return RECOMMENDED_FOR_KS;
                }
                return null;
            }
        }

        public bool IsTooltipNotEmpty
        {
            get { return !string.IsNullOrEmpty(Tooltip); }
        }

        /// <summary>
        /// Returns a role suffix beginning with a space, or an empty string; shortVersion picks the
        /// short names for DisplayName and the long ones for Tooltip. Only the primary role is
        /// dropped when cable redundancy is not licensed: unlicensed Primary gives empty,
        /// unlicensed Secondary gives " " + SECONDARY_NIC in the long form, licensed Primary gives
        /// " " + PRIMARY_NIC.
        /// </summary>
        private string GetRoleStringIfNecessary(bool shortVersion)
        {
            var primaryStr = shortVersion ? PRIMARY : PRIMARY_NIC;
            var secondaryStr = shortVersion ? SECONDARY : SECONDARY_NIC;
            return (_licenseStatus.IsCableRedundancyLicensed || KingstarNicRole != NicRole.Primary) ? " " + (KingstarNicRole == NicRole.Primary ? primaryStr : secondaryStr) : string.Empty;
        }

        public string VendorID
        {
            get { return GetVendorIdFromPNPDeviceId(PNPDeviceID); }
        }
        public string DeviceID
        {
            get { return GetDeviceIdFromPNPDeviceId(PNPDeviceID); }
        }
        public string DeviceModelKey
        {
            get
            {
                // Example: PNPDeviceID "PCI\VEN_1A2B&DEV_3C4D&X" gives "1A2B" + "3C4D" =
                // "1A2B3C4D". When neither id is found the two nulls concatenate to an empty
                // string, which is still used as a lookup key by the scanner.
                return VendorID + DeviceID;
            }
        }

        RelayCommand _convertToKsCommand;
        public RelayCommand ConvertToKsCommand
        {
            get
            {
                // Created on first read and reused afterward, with no CanExecute predicate. The
                // case is picked in order: membership in the RTX NIC set wins over a Windows
                // driver, and anything else sends None.
                return this._convertToKsCommand ?? (_convertToKsCommand = new RelayCommand(() =>
                {
                    ToKsNicCase convertCase;
                    if (IsInRtx64NicSet)
                    {
                        convertCase = ToKsNicCase.FromRtxNicSet;
                    }
                    else if (this.IsWindowsDriver)
                    {
                        convertCase = ToKsNicCase.FromWindowsDriver;
                    }
                    else
                    {
                        convertCase = ToKsNicCase.None;
                    }
                    _logger.Debug($"_convertToKsCommand, case: {convertCase}");
                    // Only the message is sent; the conversion is done by whatever listener
                    // handles OnConvertingToKingstarMessage.
                    Messenger.Default.Send(new OnConvertingToKingstarMessage(this, convertCase));
                }));
            }
        }

        RelayCommand _convertToWindowsCommand;
        public RelayCommand ConvertToWindowsCommand
        {
            get
            {
                return this._convertToWindowsCommand ?? (_convertToWindowsCommand = new RelayCommand(() =>
                {
                    _logger.Debug("_convertToWindowsCommand");
                    Messenger.Default.Send(new OnConvertingToWindowsMessage(this));
                }));
            }
        }

        RelayCommand _releaeFromKsCommand;
        public RelayCommand ReleaseFromKsCommand
        {
            get
            {
                return this._releaeFromKsCommand ?? (_releaeFromKsCommand = new RelayCommand(() =>
                {
                    _logger.Debug("_releaeFromKsCommand");
                    Messenger.Default.Send(new OnReleasingFromKsMessage(this));
                }));
            }
        }

        /// <summary>
        /// Returns the text after VEN_ in the first match of VEN_ followed by digits or uppercase
        /// letters; the match is case-sensitive, so a lowercase prefix is missed and a lowercase
        /// letter ends the id. Null input or no match returns null, and the loop returns on its
        /// first iteration.
        /// </summary>
        public static string GetVendorIdFromPNPDeviceId(string pnpDeviceId)
        {
            if (pnpDeviceId == null)
            {
                return null;
            }

            foreach (Match match in Regex.Matches(pnpDeviceId, @"VEN_[\dA-Z]+"))
            {
                return match.Value.Replace("VEN_", "");
            }
            return null;
        }

        /// <summary>
        /// Same rule as GetVendorIdFromPNPDeviceId, with the DEV_ prefix.
        /// </summary>
        public static string GetDeviceIdFromPNPDeviceId(string pnpDeviceId)
        {
            if (pnpDeviceId == null)
            {
                return null;
            }

            foreach (Match match in Regex.Matches(pnpDeviceId, @"DEV_[\dA-Z]+"))
            {
                return match.Value.Replace("DEV_", "");
            }
            return null;
        }

        /// <summary>
        /// Returns PNPDeviceID, which may be null.
        /// </summary>
        public override string ToString()
        {
            return PNPDeviceID;
        }
    }
}
