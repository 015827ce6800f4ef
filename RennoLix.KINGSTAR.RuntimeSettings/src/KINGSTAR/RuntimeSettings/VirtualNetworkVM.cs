/*
 * View model for the virtual network page, which edits two virtual NICs. One is the first virtual
 * NIC of Network; the other sits on the Windows side, read through WinNicIpGetter and written
 * through WinNicIpSetter. The constructor loads both, then adds two rules per editable field: not
 * empty, then a format check. The view binds to the properties and calls the Set methods to push a
 * value. Each Set method skips invalid input and writes through; on failure it logs and queues a
 * UI rollback that re-reads the real value and shows the error.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using KsLanguage;
using log4net;
using MvvmValidation;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class VirtualNetworkVM : ValidatableViewModelBase
    {
        public VirtualNetworkVM(
            Network network, 
            IRtxConfigurator rtx64Configurator,
            Application application,
            IConfigIpDialogueService configIpDialogueService,
            IKMessageBoxService kMessageBoxService)
        {
            _network = network;
            _application = application;
            _rtx64Configurator = rtx64Configurator;
            _configIpDialogueService = configIpDialogueService;
            _kMessageBoxService = kMessageBoxService;

            // Created first because its proxy ports are updated from the NIC address just below.
            RemoteAccess = new RemoteAccess(application, kMessageBoxService);

            // These loads go through the property setters before any rule is added below, so the
            // validator has no rules to apply to them.
            updateRtxVnicInfo();
            if (_vnic != null)
                RemoteAccess.UpdateProxyPorts(_vnic.Ipv4Address);
            updateWinVnicInfo();

            // RTX vNIC IP
            Validator.AddRule(nameof(RtVnicIp), () => RuleResultHelper.AssertNotNullOrEmpty(RtVnicIp));
            // Second rule on RtVnicIp: the dotted four-part check in ValidateIPv4, reported with
            // the localized invalid IP text.
            Validator.AddRule(nameof(RtVnicIp), () =>
            {
                var result = new RuleResult();

                if (!ValidateIPv4(RtVnicIp))
                {
                    result.AddError(LAN.IP_INVALID);
                }

                return result;
            });

            // RTX vNIC Subnet Mask
            Validator.AddRule(nameof(RtVnicSubnetMask), () => RuleResultHelper.AssertNotNullOrEmpty(RtVnicSubnetMask));
            // The mask format is left to SubnetMaskValidator; only its true or false result is
            // used.
            Validator.AddRule(nameof(RtVnicSubnetMask), () =>
            {
                var result = new RuleResult();

                if (!SubnetMaskValidator.Validate(RtVnicSubnetMask))
                {
                    result.AddError(LAN.SUBNET_MASK_INVALID);
                }

                return result;
            });

            // Windows vNIC IP
            Validator.AddRule(nameof(WinVnicIp), () => RuleResultHelper.AssertNotNullOrEmpty(WinVnicIp));
            Validator.AddRule(nameof(WinVnicIp), () =>
            {
                var result = new RuleResult();

                if (!ValidateIPv4(WinVnicIp))
                {
                    result.AddError(LAN.IP_INVALID);
                }

                return result;
            });

            // Windows vNIC Subnet Mask
            Validator.AddRule(nameof(WinVnicSubnetMask), () => RuleResultHelper.AssertNotNullOrEmpty(WinVnicSubnetMask));
            Validator.AddRule(nameof(WinVnicSubnetMask), () =>
            {
                var result = new RuleResult();

                if (!SubnetMaskValidator.Validate(WinVnicSubnetMask))
                {
                    result.AddError(LAN.SUBNET_MASK_INVALID);
                }

                return result;
            });
        }

        public RemoteAccess RemoteAccess { get; }

        #region RTX vNIC
        /// <summary>
        /// Re-reads the first virtual NIC and copies its address, mask and enabled state into the
        /// bound properties. When none exists, the displayed values are left as they were.
        /// </summary>
        private void updateRtxVnicInfo()
        {
            _vnic = _network.GetFirstVirtualNic();

            // No RTX vNIC found
            if (_vnic == null)
                return;

            RtVnicIp = _vnic.Ipv4Address;
            RtVnicSubnetMask = _vnic.Netmask;
            IsRtVnicEnabled = _vnic.Enabled;
        }

        /// <summary>
        /// The _vnic setter raises change for this, so it updates once a NIC is found or created.
        /// </summary>
        public bool IsRtxVnicExists => _vnic != null;

        /// <summary>
        /// Skips input that has a validation error. A failed write is logged and rolled back. Only
        /// a successful write goes on to enable remote access with the new IP.
        /// </summary>
        public void SetRtVnicIpIfValid()
        {
            if (HasError(nameof(RtVnicIp)))
                return;

            try
            {
                _vnic.Ipv4Address = RtVnicIp;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());

                // InvokeAsync queues this on the UI thread, so it runs after the current call
                // returns. It then puts back the address the NIC actually holds and shows the
                // error.
                _application.Dispatcher.InvokeAsync(() =>
                {
                    RtVnicIp = _vnic.Ipv4Address;
                    _kMessageBoxService.ShowDialogue(e.Message);
                });

                // Returning here keeps remote access from being set up for an address the NIC
                // refused.
                return;
            }

            RemoteAccess.EnableRemoteAccess(RtVnicIp);
        }

        /// <summary>
        /// Same skip, write and rollback steps as the IP, without the remote access step.
        /// </summary>
        public void SetRtVnicSubnetMask()
        {
            if (HasError(nameof(RtVnicSubnetMask)))
                return;

            try
            {
                _vnic.Netmask = RtVnicSubnetMask;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());

                _application.Dispatcher.InvokeAsync(() =>
                {
                    RtVnicSubnetMask = _vnic.Netmask;
                    _kMessageBoxService.ShowDialogue(e.Message);
                });
            }
        }

        /// <summary>
        /// Does nothing when no NIC was found; otherwise it writes the flag and rolls back the same
        /// way on failure.
        /// </summary>
        public void SetRtVnicEnabled()
        {
            if (_vnic == null)
                return;

            try
            {
                _vnic.Enabled = IsRtVnicEnabled;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());

                _application.Dispatcher.InvokeAsync(() =>
                {
                    IsRtVnicEnabled = _vnic.Enabled;
                    _kMessageBoxService.ShowDialogue(e.Message);
                });
            }
        }
        #endregion

        #region Windows vNIC
        /// <summary>
        /// The IP and mask are copied even when the read fails. State becomes NotFound on failure,
        /// DynamicIP when a successful read returns an empty IP, and StaticIP otherwise. For
        /// example, success with IP "" gives DynamicIP.
        /// </summary>
        private void updateWinVnicInfo()
        {
            var (ip, subnetMask, success) = WinNicIpGetter.GetWindowsVirtualNicAddress();
            WinVnicIp = ip;
            WinVnicSubnetMask = subnetMask;

            if (!success)
            {
                _winVnicState = WinVnicState.NotFound;
                return;
            }

            // _winVnicIp already equals ip here, either set just above or unchanged because it was
            // equal, so this tests the new value.
            _winVnicState = string.IsNullOrEmpty(_winVnicIp) ? WinVnicState.DynamicIP : WinVnicState.StaticIP;
        }

        /// <summary>
        /// Exactly one of these three is true at a time, and the _winVnicState setter raises all
        /// three on each change.
        /// </summary>
        public bool IsWinVnicNotFound => _winVnicState == WinVnicState.NotFound;
        public bool IsWinVnicDynamicIp => _winVnicState == WinVnicState.DynamicIP;
        public bool IsWinVnicStaticIp => _winVnicState == WinVnicState.StaticIP;

        /// <summary>
        /// Sends only the IP, with null for the mask, after the validation check.
        /// </summary>
        public void SetWinVnicIp()
        {
            if (HasError(nameof(WinVnicIp)))
                return;

            // Starts as Success so that, when the call throws, only the catch rolls back and the
            // check below does not roll back a second time.
            var result = SetIpResult.Success;

            try
            {
                result = WinNicIpSetter.SetWindowsVirtualNicAddress(WinVnicIp, null);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                rollbackWinIp(e.Message);
            }

            // A non-success result with no exception rolls back with the localized failure text.
            if (result != SetIpResult.Success)
            {
                rollbackWinIp(LAN.SET_IP_FAILED);
            }
        }

        public void SetWinVnicSubnetMask()
        {
            if (HasError(nameof(WinVnicSubnetMask)))
                return;

            var result = SetIpResult.Success;

            try
            {
                result = WinNicIpSetter.SetWindowsVirtualNicAddress(null, WinVnicSubnetMask);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                rollbackWinSubnetMask(e.Message);
            }

            if (result != SetIpResult.Success)
            {
                rollbackWinSubnetMask(LAN.SET_SUBNET_MASK_FAILED);
            }
        }

        /// <summary>
        /// Runs queued on the UI thread; it re-reads Windows and keeps only the IP (Item1), leaving
        /// the displayed mask untouched.
        /// </summary>
        private void rollbackWinIp(string errorMessage)
        {
            _application.Dispatcher.InvokeAsync(() =>
            {
                WinVnicIp = WinNicIpGetter.GetWindowsVirtualNicAddress().Item1;
                _kMessageBoxService.ShowDialogue(errorMessage);
            });
        }

        /// <summary>
        /// Like rollbackWinIp, but restores only the mask, taken from Item2.
        /// </summary>
        private void rollbackWinSubnetMask(string errorMessage)
        {
            _application.Dispatcher.InvokeAsync(() =>
            {
                WinVnicSubnetMask = WinNicIpGetter.GetWindowsVirtualNicAddress().Item2;
                _kMessageBoxService.ShowDialogue(errorMessage);
            });
        }
        #endregion

        #region View Bindings
        public string RtVnicIp
        {
            get
            {
                return _rtVnicIp;
            }
            set
            {
                // An equal value returns early, with no change events and no re-validation.
                if (string.Equals(_rtVnicIp, value))
                {
                    return;
                }

                _rtVnicIp = value;
                // Raised so that bindings to EnableRemoteAccessCommand are re-read whenever the IP
                // changes.
                RaisePropertyChanged(nameof(EnableRemoteAccessCommand));
                RaisePropertyChanged(nameof(RtVnicIp));
                // Validation runs after the change event; the Set methods later read its outcome
                // through HasError.
                Validator.ValidateCaller(nameof(RtVnicIp));
            }
        }

        public string RtVnicSubnetMask
        {
            get
            {
                return _rtVnicSubnetMask;
            }
            set
            {
                if (string.Equals(_rtVnicSubnetMask, value))
                {
                    return;
                }

                _rtVnicSubnetMask = value;
                RaisePropertyChanged(nameof(RtVnicSubnetMask));
                Validator.ValidateCaller(nameof(RtVnicSubnetMask));
            }
        }
        
        public bool IsRtVnicEnabled
        {
            get
            {
                return _rtVnicEnabled;
            }
            set
            {
                if (_rtVnicEnabled == value)
                    return;

                _rtVnicEnabled = value;
                RaisePropertyChanged(nameof(IsRtVnicEnabled));
            }
        }

        /// <summary>
        /// Builds a new two-item list on every read, pairing the localized enabled and disabled
        /// texts with true and false for IsRtVnicEnabled.
        /// </summary>
        public List<BindingItem> StatusOptions => new List<BindingItem>
        {
            new BindingItem() { Text = LAN.ENABLED, Value = true },
            new BindingItem() { Text = LAN.DISABLED, Value = false }
        };

        public string WinVnicIp
        {
            get
            {
                return _winVnicIp;
            }
            set
            {
                if (string.Equals(_winVnicIp, value))
                {
                    return;
                }

                _winVnicIp = value;
                // Raised so that bindings to WinVnicUseStaticIpCommand are re-read whenever the
                // Windows IP changes.
                RaisePropertyChanged(nameof(WinVnicUseStaticIpCommand));
                RaisePropertyChanged(nameof(WinVnicIp));
                Validator.ValidateCaller(nameof(WinVnicIp));
            }
        }

        public string WinVnicSubnetMask
        {
            get
            {
                return _winVnicSubnetMask;
            }
            set
            {
                if (string.Equals(_winVnicSubnetMask, value))
                {
                    return;
                }

                _winVnicSubnetMask = value;
                RaisePropertyChanged(nameof(WinVnicSubnetMask));
                Validator.ValidateCaller(nameof(WinVnicSubnetMask));
            }
        }
        #endregion

        #region Commands
        public RelayCommand WinVnicUseStaticIpCommand
        {
            get
            {
                // The command is created on first read and cached in its field, as are the other
                // two commands.
                return _winVnicUseStaticIpCommand ?? (_winVnicUseStaticIpCommand = new RelayCommand(() =>
                {
                    try
                    {
                        // Opens the IP dialogue prefilled with DEFAULT_WIN_VNIC_IP; a null return
                        // means the user cancelled.
                        var ipSubmitted = _configIpDialogueService.ShowDialogue(DEFAULT_WIN_VNIC_IP);

                        // Cancel button clicked
                        if(ipSubmitted == null)
                        {
                            return;
                        }

                        WinNicIpSetter.SetWindowsVirtualNicAddress(ipSubmitted, DEFAULT_WIN_VNIC_MASK);
                        updateWinVnicInfo();

                        // An IP that is still empty after the re-read counts as failure and shows
                        // the localized failure text.
                        if(string.IsNullOrEmpty(WinVnicIp))
                            _kMessageBoxService.ShowDialogue(LAN.SET_IP_FAILED);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e.ToString());
                        _kMessageBoxService.ShowDialogue(e.Message);
                    }
                }));
            }
        }

        public RelayCommand AddRtxVnicCommand
        {
            get
            {
                return _addRtxVnicCommand ?? (_addRtxVnicCommand = new RelayCommand(() =>
                {
                    try
                    {
                        // Creates the NIC through the configurator, then re-reads it so that
                        // IsRtxVnicExists and the bound fields update.
                        _rtx64Configurator.CreateVirtualNetworkInterface();
                        updateRtxVnicInfo();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e.ToString());
                        _kMessageBoxService.ShowDialogue(e.Message);
                    }
                }));
            }
        }

        public RelayCommand EnableRemoteAccessCommand
        {
            get
            {
                return _enableRemoteAccessCommand ?? (_enableRemoteAccessCommand = new RelayCommand(() =>
                {
                    RemoteAccess.EnableRemoteAccess(RtVnicIp);
                }));
            }
        }
        #endregion

        public static bool ValidateIPv4(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            var splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            return splitValues.All(part => byte.TryParse(part, out var result));
        }

        enum WinVnicState
        {
            NotFound,
            DynamicIP,
            StaticIP
        }

        /// <summary>
        /// Private state behind the three IsWinVnic flags; each change raises all three so bindings
        /// to them stay in step.
        /// </summary>
        private WinVnicState _winVnicState
        {
            get => _winState;
            set
            {
                if (_winState == value)
                {
                    return;
                }

                _winState = value;
                RaisePropertyChanged(nameof(IsWinVnicNotFound));
                RaisePropertyChanged(nameof(IsWinVnicDynamicIp));
                RaisePropertyChanged(nameof(IsWinVnicStaticIp));
                RaisePropertyChanged(nameof(_winVnicState));
            }
        }

        /// <summary>
        /// Setting a different NIC raises IsRtxVnicExists and AddRtxVnicCommand, so dependent
        /// bindings re-read after a NIC is found or created.
        /// </summary>
        private IConfigNetworkInterface _vnic
        {
            get => _networkInterface;
            set
            {
                if (Equals(_networkInterface, value))
                {
                    return;
                }

                _networkInterface = value;
                RaisePropertyChanged(nameof(IsRtxVnicExists));

                // Workaround to refresh the bindings that depend on AddRtxVnicCommand
                RaisePropertyChanged(nameof(AddRtxVnicCommand));

                RaisePropertyChanged(nameof(_vnic));
            }
        }

        /// <summary>
        /// Used only by WinVnicUseStaticIpCommand: the IP prefilled in the dialogue and the mask
        /// applied along with the entered IP.
        /// </summary>
        private const string DEFAULT_WIN_VNIC_IP = "192.168.100.59";
        private const string DEFAULT_WIN_VNIC_MASK = "255.255.255.0";

        private IConfigNetworkInterface _networkInterface;
        private readonly Network _network;
        private readonly Application _application;
        private readonly IRtxConfigurator _rtx64Configurator;
        private readonly IConfigIpDialogueService _configIpDialogueService;
        private readonly IKMessageBoxService _kMessageBoxService;
        private WinVnicState _winState;

        private string _rtVnicIp;
        private string _rtVnicSubnetMask;
        private bool _rtVnicEnabled;

        private string _winVnicIp;
        private string _winVnicSubnetMask;

        private RelayCommand _winVnicUseStaticIpCommand;
        private RelayCommand _addRtxVnicCommand;
        private RelayCommand _enableRemoteAccessCommand;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
