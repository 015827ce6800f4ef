/*
 * Lets a settings form connect to and disconnect from the motion subsystem, and keeps four form
 * values (cycle time, access mode, requested axis count and requested IO count) tied to the
 * subsystem UI through BindSetting calls made in the constructor. ConnectCommand picks connect or
 * disconnect from the subsystem's Started state, and two busy flags make it ignore clicks while
 * either operation runs. Connecting downloads settings, snapshots the subsystem data, starts the
 * subsystem and resets the slaves. It then either matches devices against the snapshot, which may
 * stop the subsystem again and reload the snapshot, or runs SDO init commands. Disconnecting
 * powers off axes, stops, resets and reloads a snapshot taken first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using KsLanguage;
using log4net;

namespace KsTuning.ViewModel
{
    /// <summary>
    /// Holds the form values for the KingStar settings.
    /// </summary>
    public class KingStarSettingsVM : ValidatableViewModelBase
    {
        private ISlaves _slaves;
        private IClassSubsystemEx _subsystem;
        private ISubsystemDownloader _subsystemDownloader;
        private IDataGenerator _dataGenerator;
        private IGuiCore _guiCore;
        private bool _isAxelOffline;
        private BindingItem _selectedCycleTime;
        private BindingItem _selectedAccessMode;
        private string _axisCount;
        private string _ioCount;
        /// <summary>
        /// The logger is named after the declaring type, found through reflection.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets the subsystem that is tracked by this view model.
        /// </summary>
        public ISubsystemInfo SubsystemInfo
        {
            get { return _subsystem; }
        }

        /// <summary>
        /// Gets the subsystem UI that acts as UI core.
        /// </summary>
        public SubsystemUI SubsystemUI { get; }

        public ISubsystemDownloadUploadVM SubsystemDownloadUploadVM { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the connection is made offline.
        /// </summary>
        public bool IsAxelOffline
        {
            get
            {
                return _isAxelOffline;
            }

            set
            {
                // Setting the same value raises no change notification.
                if (_isAxelOffline == value)
                {
                    return;
                }

                _isAxelOffline = value;
                RaisePropertyChanged("IsAxelOffline");
            }
        }

        /// <summary>
        /// Gets the selectable cycle times.
        /// </summary>
        public IEnumerable<BindingItem> CycleTimeValues
        {
            get
            {
                // A new sequence is built on each read, with one binding item per CycleTime enum
                // value; the constructor's Single lookup searches this sequence.
                return Enum.GetValues(typeof(CycleTime)).Cast<CycleTime>().Select(d => EnumBindingHelper.ToBindingItem(d));
            }
        }

        /// <summary>
        /// Gets or sets the selected cycle time.
        /// </summary>
        public BindingItem SelectedCycleTime
        {
            get
            {
                return _selectedCycleTime;
            }

            set
            {
                // The first assignment starts from a default item whose Value is null, which the
                // null check on the next line guards before casting.
                if (_selectedCycleTime.Value == value.Value)
                {
                    return;
                }

                // Example: a change from 1000 to 500 gives true, from 500 to 250 gives false, and
                // the first assignment (previous Value null) gives false.
                IsCycleTimeJustChangedToBelow1000 = _selectedCycleTime.Value != null && (int)_selectedCycleTime.Value >= 1000 && (int)value.Value < 1000; // Changed to below 1000 when the value used to be 1000 or larger.
                // Records the item being replaced before the field is overwritten.
                PreviousSelectedCycleTime = _selectedCycleTime;
                _selectedCycleTime = value;
                RaisePropertyChanged(nameof(SelectedCycleTime));
                // IsCycleTimeBelow1000 is computed and the flag below has a plain auto setter, so
                // both are announced from here.
                RaisePropertyChanged(nameof(IsCycleTimeBelow1000));
                RaisePropertyChanged(nameof(IsCycleTimeJustChangedToBelow1000));
            }
        }

        public BindingItem? PreviousSelectedCycleTime { get; set; }

        /// <summary>
        /// Written only by the SelectedCycleTime setter, and kept until the next cycle time change.
        /// </summary>
        public bool IsCycleTimeJustChangedToBelow1000 { get; set; }

        public bool IsCycleTimeBelow1000
        {
            // Needs a cycle time to be selected first, because the unboxing cast cannot take a
            // null Value.
            get { return (int)SelectedCycleTime.Value < 1000; }
        }

        /// <summary>
        /// Gets the selectable access modes.
        /// </summary>
        public IEnumerable<BindingItem> AccessModeValues
        {
            get
            {
                return Enum.GetValues(typeof(AccessMode)).Cast<AccessMode>().Select(d => EnumBindingHelper.ToBindingItem(d));
            }
        }

        /// <summary>
        /// Gets or sets the selected access mode.
        /// </summary>
        public BindingItem SelectedAccessMode
        {
            get
            {
                return _selectedAccessMode;
            }

            set
            {
                // Uses the default equality of the binding item type to skip unchanged values.
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedAccessMode, value))
                {
                    return;
                }

                _selectedAccessMode = value;
                RaisePropertyChanged("SelectedAccessMode");
            }
        }

        /// <summary>
        /// Gets or sets requested axis count.
        /// </summary>
        public string AxisCount
        {
            get
            {
                return _axisCount;
            }

            set
            {
                if (_axisCount == value)
                {
                    return;
                }

                _axisCount = value;
                RaisePropertyChanged(nameof(AxisCount));
            }
        }

        /// <summary>
        /// Gets or sets requested Io count.
        /// </summary>
        public string IoCount
        {
            get
            {
                return _ioCount;
            }

            set
            {
                // An ordinal comparison, which has the same effect as the == check used for
                // AxisCount.
                if (string.Equals(_ioCount, value, StringComparison.Ordinal))
                {
                    return;
                }

                _ioCount = value;
                RaisePropertyChanged("IoCount");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the connect button is enabled.
        /// </summary>
        public bool IsConnectButtonEnabled
        {
            get
            {
                // True when the app is configured offline or a project exists; the constructor's
                // handler and RaiseValidationDepedentPropertiesChanged re-announce it.
                return AppConfig.IsAxelOffline || _guiCore.IsProjectCreated;
            }
        }

        /// <summary>
        /// Set for the whole of connectToKingStar and disconnectFromKingStar so that ConnectCommand
        /// ignores new requests meanwhile.
        /// </summary>
        private bool _isConnecting;
        private bool _isDisconnecting;
        private RelayCommand<bool?> _connectCommand;

        /// <summary>
        /// Gets a command that connects or disconnects to the hardware.
        /// </summary>
        public RelayCommand<bool?> ConnectCommand
        {
            get
            {
                // The command is created on first read and cached. Its argument decides
                // confirmation: null or false acts at once, true asks Yes/No first.
                return _connectCommand ??
                    (_connectCommand = new RelayCommand<bool?>(async popUpDialogue =>
                {
                    // Stops a second click during an await from starting a concurrent start or
                    // stop.
                    if (_isConnecting || _isDisconnecting)
                    {
                        return;
                    }

                    // The Started state makes the command a toggle: not started means connect,
                    // started means disconnect.
                    if (!_subsystem.Started) // Connect to hardware
                    {
                        // Because of short-circuiting, the question is shown only when
                        // popUpDialogue is true; with null the connect runs straight away.
                        if (isNullOrFalse(popUpDialogue) || KMessageBox.Show(Locator.MainWindow, LAN.CONNECT_TO_HW_QUESTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            await connectToKingStar();
                        }
                    }
                    else
                    {
                        if (isNullOrFalse(popUpDialogue) || KMessageBox.Show(Locator.MainWindow, LAN.DISCONNECT_FROM_HW_QUESTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            await disconnectFromKingStar();
                        }
                    }
                }));
            }
        }

        public KingStarSettingsVM(SubsystemUI subsystemUI, IGuiCore core, ISlaves slaves, IClassSubsystemEx subsystem, ISubsystemDownloader downloader, IDataGenerator dataGenerator, ISubsystemDownloadUploadVM downloadUploadVM)
        {
            _guiCore = core;
            _slaves = slaves;
            _subsystem = subsystem;
            SubsystemUI = subsystemUI;
            _subsystemDownloader = downloader;
            _dataGenerator = dataGenerator;
            SubsystemDownloadUploadVM = downloadUploadVM;
            // Taken from the app config once; the setter raises the change notification.
            IsAxelOffline = AppConfig.IsAxelOffline;

            // Keeps the connect button's enabled state current when the core reports
            // IsProjectCreated.
            _guiCore.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(IGuiCore.IsProjectCreated)) RaisePropertyChanged(nameof(IsConnectButtonEnabled)); }; // Update button when IsProjectCreated becomes true

            // Passes a getter that wraps the selected enum value, or null when nothing is
            // selected, and a setter that maps an incoming item to the single CycleTimeValues
            // entry with an equal Value; Single throws if there is no match or more than one.
            BindSetting(this.SubsystemUI.EtherCatUI.Cycle, () => SelectedCycleTime.Value != null ? new CycleTimeWrapper((CycleTime)SelectedCycleTime.Value) : null, _ => SelectedCycleTime = CycleTimeValues.Single(i => i.Value.Equals(_.Value)), nameof(SelectedCycleTime));
            BindSetting(this.SubsystemUI.AxisSettingsUI.Access, () => SelectedAccessMode.Value != null ? new AccessModeWrapper((AccessMode)SelectedAccessMode.Value) : null, _ => SelectedAccessMode = AccessModeValues.Single(i => i.Value.Equals(_.Value)), nameof(SelectedAccessMode));

            // The string counts are bound with the int type argument and only the property name.
            BindSetting<int>(this.SubsystemUI.DeviceSettingsUI.RequestedAxisCount, nameof(AxisCount));
            BindSetting<int>(this.SubsystemUI.DeviceSettingsUI.RequestedIoCount, nameof(IoCount));
        }

        private bool isNullOrFalse(bool? target)
        {
            // Example: null gives true, false gives true, true gives false.
            return !target.HasValue || !target.Value;
        }

        private async Task disconnectFromKingStar()
        {
            _isDisconnecting = true;
            Progress.ShowProgressDialog(LAN.DISCONNECTING_FROM_KINGSTAR);
            try
            {
                // The snapshot is taken before the axes stop and the slaves are reset, so the
                // reload below can restore it.
                var subsystemData = _dataGenerator.CreateSubsystemData();

                foreach (var axis in _subsystem.Axes)
                {
                    // Only axes that are powered on are switched off, one at a time, before the
                    // subsystem stops.
                    if (axis.PowerOn)
                    {
                        await axis.PowerAsync(false, false, false);
                    }
                }

                await _subsystem.StopAsync();
                _slaves.ResetAllByOnlineDevices(true);

                _slaves.Load(new ModulesData(subsystemData), DownloadBehavior.Auto);
            }
            finally
            {
                // The progress dialog is hidden and _isDisconnecting cleared even when a step above
                // throws.
                Progress.HideProgressDialog();
                _isDisconnecting = false;
            }
        }

        private async Task connectToKingStar()
        {
            _isConnecting = true;
            try
            {
                // Runs before the progress dialog is shown; if it throws, the outer catch reports
                // the failure.
                _subsystemDownloader.DownlaodSettings(); // Ensure the changed settings since last connection are downloaded.

                Progress.ShowProgressDialog(LAN.CONNECTING_TO_KINGSTAR);
                // A backup taken before starting, reloaded when the start fails or when device
                // matching asks for a reconnect.
                SubsystemData subsystemDataBackup = _dataGenerator.CreateSubsystemData();
                bool successfullyConnected = false;

                try
                {
                    // A failing start is caught just below and not rethrown, so
                    // successfullyConnected stays false and the backup is reloaded.
                    await _subsystem.StartAsync();
                    successfullyConnected = true;
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());

                    // The no-device message is shown only when the error text contains
                    // EthernetNotConnected and both requested counts are zero; any other failure
                    // gets the generic message followed by the raw exception message.
                    if (e.Message.Contains("EthernetNotConnected") && // Means neither servos nor Io devices were found.
                        _subsystem.RequestedAxisCount == 0 && // Axes count should be 0.
                        _subsystem.RequestedIoCount == 0) // Io count should be 0.
                    {
                        KMessageBox.Show(Locator.MainWindow, LAN.NO_SERVO_OR_IO_DETECTED);
                    }
                    else
                    {
                        KMessageBox.Show(Locator.MainWindow, LAN.CONNECT_FAILED);
                        KMessageBox.Show(Locator.MainWindow, e.Message);
                    }
                }

                // Hidden after both success and failure of the start.
                Progress.HideProgressDialog();
                _slaves.ResetAllByOnlineDevices(true);

                if (successfullyConnected)
                {
                    bool needToReConnect;
                    // With no slaves in the backup, device matching is skipped and the connection
                    // is kept.
                    bool hasSlaves = subsystemDataBackup.HasSlaves();

                    if (hasSlaves)
                    {
                        // Device matching reports through needToReConnect whether the subsystem
                        // must be stopped again.
                        DeviceMatchingTrigger.DeviceMatchingAndApplyData(out needToReConnect, new ModulesData(subsystemDataBackup), _slaves, DownloadBehavior.Auto, DeviceMatchingTriggerSource.ConnectToHardware);
                    }
                    else
                    {
                        needToReConnect = false;
                    }

                    // When a reconnect is needed, the subsystem is stopped and the backup
                    // reloaded, leaving it disconnected; otherwise init commands run and the toast
                    // is shown.
                    if (needToReConnect)
                    {
                        Progress.ShowProgressDialog(LAN.DISCONNECTING_FROM_KINGSTAR);
                        await _subsystem.StopAsync();

                        Progress.HideProgressDialog();
                        _slaves.ResetAllByOnlineDevices(false);
                        _slaves.Load(new ModulesData(subsystemDataBackup), DownloadBehavior.Auto);
                    }
                    else
                    {
                        await executeSdoInitCommands();
                        showToastMessageForSimualtedDevicesCreated();
                    }
                }
                else
                {
                    _slaves.Load(new ModulesData(subsystemDataBackup), DownloadBehavior.Auto);
                }
            }
            catch (Exception e)
            {
                // Catches failures from the download, snapshot, matching, stop and init steps;
                // hiding the dialog again is harmless if it was already hidden.
                _logger.Error(e.ToString());
                Progress.HideProgressDialog();
                KMessageBox.Show(Locator.MainWindow, LAN.CONNECT_FAILED);
                KMessageBox.Show(Locator.MainWindow, e.Message);
            }
            finally
            {
                // Cleared in finally so that later commands are not ignored after a failure.
                _isConnecting = false;
            }
        }

        private async Task executeSdoInitCommands()
        {
            // Axis configs come first, then GalvoDor configs; Union drops duplicate config objects
            // by default equality.
            foreach (var slave in _slaves.Axes.Select<AxisCamp, IModuleConfig>(d => d.AxisConfig).Union(_slaves.GalvoDor.Select<IoCamp, IModuleConfig>(d => d.IoConfig)))
            {
                foreach (var command in slave.SdoInitCommands)
                {
                    // Each command is awaited before the next, and an exception ends the loop and
                    // reaches connectToKingStar's outer catch.
                    await command.Execute();
                }
            }
        }

        /// <summary>
        /// Show toast message if simulated devices were created.
        /// </summary>
        private void showToastMessageForSimualtedDevicesCreated()
        {
            // Counts only modules that are online and flagged as simulated.
            int numOfSimulatedAxes = _slaves.Axes.Count(d => d.Module.IsOnline && d.AxisConfig.IsSimulatedDevice);
            int numOfSimulatedGalvodor = _slaves.GalvoDor.Count(d => d.Module.IsOnline && d.IoConfig.IsSimulatedDevice);

            // At most one toast is shown. Example: 2 simulated axes and 0 GalvoDor give the
            // axes-only message with 2.
            if (numOfSimulatedAxes > 0 && numOfSimulatedGalvodor > 0)
            {
                Locator.MainWindow.ShowToastMessage(string.Format(LAN.SIMULATED_AXES_GALVODOR_CREATED, numOfSimulatedAxes, numOfSimulatedGalvodor), MessageDuration.Long);
            }
            else if (numOfSimulatedAxes > 0)
            {
                Locator.MainWindow.ShowToastMessage(string.Format(LAN.SIMULATED_AXES_CREATED, numOfSimulatedAxes), MessageDuration.Long);
            }
            else if (numOfSimulatedGalvodor > 0)
            {
                Locator.MainWindow.ShowToastMessage(string.Format(LAN.SIMULATED_GALVODOR_CREATED, numOfSimulatedGalvodor), MessageDuration.Long);
            }
        }

        /// <summary>
        /// RaiseValidationDepedentPropertiesChanged.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            // Re-announces the connect button state, which depends on the offline setting and the
            // project state.
            RaisePropertyChanged(nameof(IsConnectButtonEnabled));
        }
    }
}
