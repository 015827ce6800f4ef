/*
 * View model for the network-card page: it holds the scanned list of supported cards and moves
 * cards between the Windows driver and the KINGSTAR/RTX64 side when messenger messages ask for it.
 * ToKs and ToWindows each ask for confirmation, run the conversion on a background task under a
 * progress window, report any error and then rescan, replacing Nics. Every scan raises
 * NicScanner.OnScanned, whose handler saves driver data, prunes the KINGSTAR registry and offers
 * to delete RTX interfaces whose card is back on a Windows driver. A registry monitor on the
 * KINGSTAR key sets _isRuntimeDataAddedOrRemoved, which makes the next
 * ScanSupportedNicsIfNecessary call rescan instead of keeping the cached list.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{

    public class NicSettingsVM : ValidatableViewModelBase
    {
        private readonly INicToKs _nicToKs;
        private readonly INicToWindows _nicToWindows;
        private readonly IWinNicDriverDataManager _driverDataManager;
        private readonly INicPropertiesSelectionDialogueService _nicPropertiesSelectionDialogue;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IToKsNicDialogueService _toKsNicDialogueService;
        private readonly IMultipleToKsNicDialogueService _multipleToKsNicDialogueService;
        private readonly IMultipleToWindowsNicDialogueService _multipleToWindowsNicDialogueService;
        private readonly RegistryMonitor.RegistryMonitor _monitor;
        /// <summary>
        /// Set by the registry monitor's change handler and cleared by ScanSupportedNicsIfNecessary
        /// just before it rescans, so any change seen after that point forces one more scan.
        /// </summary>
        private bool _isRuntimeDataAddedOrRemoved = false;
        private readonly IDispatcherInvoker _dispatcherInvoker;
        private readonly Network _network;
        private readonly IProgressWindow _progressWindow;
        private readonly ILicenseStatus _licenseStatus;

        public INicScanner NicScanner { get; }

        public NicSettingsVM(
            IDispatcherInvoker dispatcherInvoker,
            Network network,
            INicScanner nicScanner,
            INicToKs nicToKs, INicToWindows nicToWindows,
            IWinNicDriverDataManager driverDataManager,
            INicPropertiesSelectionDialogueService nicPropertiesSelectionDialogue,
            IKMessageBoxService kMessageBoxService,
            IToKsNicDialogueService toKsNicDialogueService,
            IMultipleToKsNicDialogueService multipleToKsNicDialogueService,
            IMultipleToWindowsNicDialogueService multipleToWindowsNicDialogueService,
            IProgressWindow progressWindow,
            ILicenseStatus licenseStatus
            )
        {
            _dispatcherInvoker = dispatcherInvoker;
            _network = network;

            NicScanner = nicScanner;
            _nicToKs = nicToKs;
            _nicToWindows = nicToWindows;
            _driverDataManager = driverDataManager;

            _nicPropertiesSelectionDialogue = nicPropertiesSelectionDialogue;
            _kMessageBoxService = kMessageBoxService;
            _toKsNicDialogueService = toKsNicDialogueService;
            _multipleToWindowsNicDialogueService = multipleToWindowsNicDialogueService;
            _multipleToKsNicDialogueService = multipleToKsNicDialogueService;

            _progressWindow = progressWindow;
            _licenseStatus = licenseStatus;

            // Conversion and release requests reach this view model only as messages; the handlers
            // below forward them to ToKs, ToWindows and the release helper.
            Messenger.Default.Register<OnConvertingToKingstarMessage>(this, (e) =>
            {
                ToKs(e.Nic, e.ToKsNicCase);
            });
            Messenger.Default.Register<OnConvertingToWindowsMessage>(this, (e) =>
            {
                ToWindows(e.Nic);
            });
            Messenger.Default.Register<OnReleasingFromKsMessage>(this, (e) =>
            {
                NicReleaseFromKs.RemoveFromKsResitry(e.Nic);
            });
            Messenger.Default.Register<OnKsRegistryChanged>(this, (e) =>
            {
                // Only these five change types re-evaluate IsAllKsInstancesNicSet; any other
                // change type is ignored here.
                if(e.Type == KsRegistryChangeType.InstanceChanged || 
                    e.Type == KsRegistryChangeType.NicAddedOrRemovedOrChanged || 
                    e.Type == KsRegistryChangeType.PrimaryNicRemoved  || 
                    e.Type == KsRegistryChangeType.SecondaryNicAdded || 
                    e.Type == KsRegistryChangeType.SecondaryNicRemoved  )
                {
                    RaisePropertyChanged(nameof(IsAllKsInstancesNicSet));
                }
            });
            Messenger.Default.Register<LicenseChangedMessage>(this, _ =>
            {
                RaisePropertyChanged(nameof(IsAllKsInstancesNicSet));
            });

            // Runs for every scan, including those started by this class inside Task.Run. Driver
            // data is saved first, so ToWindows can later find it by vendor and device ID.
            NicScanner.OnScanned += (s, e) =>
            {
                _driverDataManager.SaveWindowsDriverData(e.Nics);
                KsInstanceNicManager.RemoveInvalidKsNicsInRegistry(e.Nics.Where(f => f.IsInKsRegistry));

                // A card counts as an invalid RTX interface when it still has an RTX friendly name
                // but now uses the Windows driver. The query is lazy and is re-run over e.Nics on
                // each Count and each loop below.
                var invalidRtxNics = e.Nics.Where(i => !string.IsNullOrEmpty(i.RtxFriendlyName)).Where(r => r.IsWindowsDriver).Select(@as => @as.RtxFriendlyName);

                _logger.Debug($"invalidRtxNics.Count() {invalidRtxNics.Count()}");
                if (invalidRtxNics.Count() == 0)
                {
                    return;
                }
                // The confirmation is a message box, so it is sent through the dispatcher invoker
                // rather than shown from the scan's thread.
                _dispatcherInvoker.InvokeAsync(() =>
                {
                    RemoveInvalidRtxNics(invalidRtxNics);
                });
            };

            // Any change under HKLM\Software\RennoLix\KINGSTAR marks the cached list as stale.
            _monitor = new RegistryMonitor.RegistryMonitor(RegistryHive.LocalMachine, "Software\\RennoLix\\KINGSTAR");
            _monitor.RegChanged += (s, e) =>
            {
                _isRuntimeDataAddedOrRemoved = true;
            };
            _monitor.Start();
        }


        /// <summary>
        /// Builds the question text with one card name per line, for example the question followed
        /// by two lines "A" and "B". On OK it deletes the interfaces in order; the first failure
        /// ends the loop, is logged and shows ACTION_FAILED. Success or failure, a background
        /// rescan then follows. Cancel changes nothing.
        /// </summary>
        private void RemoveInvalidRtxNics(IEnumerable<string> invalidRtxNics)
        {
            var message = KsLanguage.LAN.CLEAN_INVALID_RTX_NICS_QUESTION;
            foreach (var name in invalidRtxNics)
            {
                message += Environment.NewLine + name;
            }
            if (_kMessageBoxService.ShowDialogue(message, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                try
                {
                    foreach (var name in invalidRtxNics)
                    {
                        _network.DeleteNetworkInterface(name);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    _kMessageBoxService.ShowDialogue(KsLanguage.LAN.ACTION_FAILED);
                }
                // Not awaited: Nics is replaced from the background task whenever the scan
                // completes.
                Task.Run(() =>
                {
                    Nics = NicScanner.ScanAndUpdateRtxSupportedNics().Item1;
                });
            }
        }




        /// <summary>
        /// Returns at once when a list already exists and no registry change was seen. The flag is
        /// cleared before scanning, not after, so a change that arrives during the scan still
        /// causes one more scan later.
        /// </summary>
        public async Task ScanSupportedNicsIfNecessary()
        {
            _logger.Debug($"_isRuntimeDataAddedOrRemoved {_isRuntimeDataAddedOrRemoved}");
            if (IsNicScanned && !_isRuntimeDataAddedOrRemoved)
            {
                return;
            }
            _isRuntimeDataAddedOrRemoved = false;

            bool success = false;
            await Task.Run(() =>
            {
                var results = NicScanner.ScanAndUpdateRtxSupportedNics();
                // Nics takes the scan's list even when the scan reports failure, so the page shows
                // whatever it returned.
                Nics = results.Item1;
                success = results.Item2;
            });

            if (!success)
            {
                _kMessageBoxService.ShowDialogue(KsLanguage.LAN.SCAN_NIC_FAILED);
            }
        }

        /// <summary>
        /// Value indicating if all ks instances have nic set.
        /// </summary>
        public bool IsAllKsInstancesNicSet
        {
            // Without the cable-redundancy license every instance needs only a primary card; with
            // it every instance needs both. With no instances at all, All returns true.
            get => !_licenseStatus.IsCableRedundancyLicensed ?
                    KsInstanceRegistryManager.GetKsInstances().All(e => e.IsPrimaryNicSet) :
                    KsInstanceRegistryManager.GetKsInstances().All(e => e.IsBothPrimaryAndSecondaryNicSet);
        }


        /// <summary>
        /// Cards with the same vendor and device ID that are not yet on the Windows driver are
        /// offered for conversion too, and declining aborts the whole operation. The stored Windows
        /// driver data for that model is required; without it the user is told to update the driver
        /// by hand. The chosen card goes first, then the others one at a time, each with its own
        /// progress window, and a rescan ends the sequence.
        /// </summary>
        private async void ToWindows(Nic nic)  
        {
            var otherAffectedNics = GetOtherAffectedNics(nic, NicDriverType.Windows);

            //Prompt user: multiple nic affected, convert all or not.
            if (otherAffectedNics.Count() > 0 && _multipleToWindowsNicDialogueService.ShowDialogue(nic, otherAffectedNics) == ExecuteAutoConversion.False)
            {
                return;
            }

            var driverData = _driverDataManager.GetWindowsDriverData(nic.VendorID, nic.DeviceID);
            if (driverData == null)
            {
                _kMessageBoxService.ShowDialogue(KsLanguage.LAN.UPDATE_TO_WIN_DRIVER_MANUALLY_THEN_TRY_AGAIN);
                return;
            }

            await ConvertNicToWindows(nic);
            foreach (var other in otherAffectedNics)
            {
                await ConvertNicToWindows(other);
            }

            await Task.Run(() =>
            {
                return Nics = NicScanner.ScanAndUpdateRtxSupportedNics().Item1;
            });
        }


        /// <summary>
        /// The error is captured inside the background task and read only after the using block has
        /// closed the progress window, so any error box appears after it. None, and any value not
        /// listed, shows nothing. Messages are prefixed with the card name because several cards
        /// may be converted in one run.
        /// </summary>
        private async Task ConvertNicToWindows(Nic nic)
        {
            var err = NicConversionError.None;
            using (_progressWindow.Show(KsLanguage.LAN.CONVERTING))
            {
                await Task.Run(() => err = _nicToWindows.ConvertToWindows(nic));
            }
            switch (err)
            {
                case NicConversionError.DriverUpdateError:
                    _kMessageBoxService.ShowDialogue(nic.Name + ": " + KsLanguage.LAN.FAILED_TO_UPDATE_DRIVER_TO_WINDOWS);
                    break;
                case NicConversionError.Rtx64NicAddRemoveError:
                    _kMessageBoxService.ShowDialogue(nic.Name + ": " + KsLanguage.LAN.FAILED_TO_REMOVE_THIS_CARD_FROM_RTX_INTERFACES_SET);
                    break;
                case NicConversionError.KsRegistryError:
                    _kMessageBoxService.ShowDialogue(nic.Name + ": " + KsLanguage.LAN.FAILED_TO_REMOVE_THIS_CARD_FROM_KINGSTAR);
                    break;
            }
        }

        /// <summary>
        /// With other cards of the same model, only the multi-card dialogue asks for confirmation;
        /// otherwise the single-card dialogue asks, and Cancel aborts. A null instance ID from
        /// GetInstanceIdAndRoleForTheNic also aborts, before anything is converted.
        /// </summary>
        private async void ToKs(Nic nic, ToKsNicCase toKsNicCase)
        {
            //Multiple nic affected?
            var otherAffectedNics = GetOtherAffectedNics(nic, NicDriverType.Rtx64);
            if (otherAffectedNics.Count() > 0)
            {
                //Prompt user: multiple nic affected, convert all or not.
                if (_multipleToKsNicDialogueService.ShowDialogue(nic, otherAffectedNics) == ExecuteAutoConversion.False)
                {
                    return;
                }
            }
            else if (_toKsNicDialogueService.ShowDialouge(nic.Name, nic.IpAddress, toKsNicCase) == MessageBoxResult.Cancel)
            {
                return;
            }

            var (ksInstanceId, nicRole) = GetInstanceIdAndRoleForTheNic();

            if (!ksInstanceId.HasValue) return;

            var err = NicConversionError.None;
            using (_progressWindow.Show(KsLanguage.LAN.CONVERTING))
            {
                // nicRole.Value requires a role whenever an instance ID is present.
                await Task.Run(() => err = _nicToKs.ConvertToKingstar(nic, ksInstanceId.Value, nicRole.Value));
            }

            switch (err)
            {
                case NicConversionError.DriverUpdateError:
                    _kMessageBoxService.ShowDialogue(KsLanguage.LAN.FAILED_TO_UPDATE_DRIVER_TO_RTX64);
                    break;
                case NicConversionError.Rtx64NicAddRemoveError:
                    _kMessageBoxService.ShowDialogue(KsLanguage.LAN.FAILED_TO_ADD_THIS_CARD_TO_RTX_INTERFACES_SET);
                    break;
                case NicConversionError.KsRegistryError:
                    _kMessageBoxService.ShowDialogue(KsLanguage.LAN.FAILED_TO_ADD_THIS_CARD_TO_KINGSTAR);
                    break;
                case NicConversionError.SetNicIdealProcessorError:
                    _kMessageBoxService.ShowDialogue(KsLanguage.LAN.FAILED_TO_CONFIGURE_THIS_CARD_FOR_KINGSTAR);
                    break;
            }
            // The rescan runs even when an error was reported, so the list shows the cards'
            // current state.
            await Task.Run(() => Nics = NicScanner.ScanAndUpdateRtxSupportedNics().Item1);
        }



        /// <summary>
        /// Selects cards of the same model that still need the change: same vendor and device ID, a
        /// driver type other than the target one, and not the target card itself. If the target
        /// already has the target driver type, the result is empty. Example: a Windows-driver card
        /// converted to Rtx64, with two more of its model, one on Windows and one on Rtx64, yields
        /// only the Windows one. The query is lazy and reads Nics each time it is enumerated.
        /// </summary>
        private IEnumerable<Nic> GetOtherAffectedNics(Nic targetNic, NicDriverType driverToUpdateTo)
        {
            IEnumerable<Nic> otherAffectedNics;
            if (targetNic.DriverType == driverToUpdateTo)
            {
                otherAffectedNics = new List<Nic>();
            }
            else
            {
                otherAffectedNics = Nics.Where(e => e.VendorID == targetNic.VendorID &&
                    e.DeviceID == targetNic.DeviceID &&
                    e.DriverType != driverToUpdateTo &&
                    e != targetNic);
            }

            return otherAffectedNics;
        }

        /// <summary>
        /// With exactly one instance and no cable-redundancy license, the card becomes that
        /// instance's primary without a dialogue. With two instances, or with the license, the
        /// selection dialogue supplies both values.
        /// </summary>
        private (int? instanceId, NicRole? nicRole) GetInstanceIdAndRoleForTheNic()
        {
            var ksInstance = KsInstanceRegistryManager.GetKsInstances();
            return ksInstance.Count() == 1 && !_licenseStatus.IsCableRedundancyLicensed ?
                (ksInstance.First().InstanceId, NicRole.Primary) :
                _nicPropertiesSelectionDialogue.ShowDialouge();
        }





        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IList<Nic> _nics;
        private RelayCommand _refreshCommand;
        private RelayCommand _openDeviceManagerCommand;

        /// <summary>
        /// The static Equals is null-safe; assigning the same list does nothing. A new list also
        /// announces the two derived properties, which depend only on Nics.
        /// </summary>
        public IList<Nic> Nics
        {
            get => _nics;
            private set
            {
                if (Equals(_nics, value)) return;

                _nics = value;
                RaisePropertyChanged(nameof(IsNicScanned));
                RaisePropertyChanged(nameof(IsNoSupportedNics));
                RaisePropertyChanged(nameof(Nics));
            }
        }

        public bool IsNicScanned
        {
            get => Nics != null;
        }

        public bool IsNoSupportedNics
        {
            // False before the first scan; true only once a scan has returned an empty list.
            get => IsNicScanned && Nics.Count == 0;
        }

        public RelayCommand RefreshCommand
        {
            // Created on first access and reused. It scans the same way as
            // ScanSupportedNicsIfNecessary but always runs and leaves the registry-change flag as
            // it is.
            get => _refreshCommand ?? (_refreshCommand = new RelayCommand(async () =>
            {
                bool success = false;
                await Task.Run(() =>
                {
                    var results = NicScanner.ScanAndUpdateRtxSupportedNics();
                    Nics = results.Item1;
                    success = results.Item2;
                });

                if (!success)
                {
                    _kMessageBoxService.ShowDialogue(KsLanguage.LAN.SCAN_NIC_FAILED);
                }
            }));
        }

        public RelayCommand OpenDeviceManagerCommand
        {
            get => _openDeviceManagerCommand ?? (_openDeviceManagerCommand = new RelayCommand(() =>
            {
                OpenDeviceManager();
            }));
        }

        public static void OpenDeviceManager()
        {
            // Starts Device Manager through the shell by its console file name.
            Process.Start("devmgmt.msc");
        }
    }
}
