/*
 * A WPF view model for the connection settings page. It mirrors subsystem UI settings into
 * editable properties, validates the cycle time and keeps it in sync in both directions, and
 * decides when connecting is allowed. It also runs connect and disconnect through a shared guard
 * and, when position offsets are enabled, adds dialogs that restore offsets from a file before
 * connecting or save them before disconnecting. Change notifications from the OPC UA connection,
 * project state, subsystem state and subsystem config are relayed as property changes on this
 * model, so the bound buttons and texts refresh.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
    /// <summary>
    /// Validation comes from ValidatableViewModel: rules go into Validator, and HasErrors feeds
    /// IsConnectButtonEnabled.
    /// </summary>
    public class ConnectionSettingsVM : ValidatableViewModel
    {
        private readonly IDispatcherInvoker _dispatcherInvoker;
        private readonly IConfiguration _configuration;
        private readonly IConnector _connector;
        private readonly IDisconnector _disconnector;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IModules _modules;
        private readonly IOpcUaConnection _opcUaConnection;
        private readonly IPositionOffsetReadWrite _positionOffsetReadWrite;
        private readonly IProjectState _projectState;
        private readonly ISubsystemConfig _subsystemConfig;
        /// <summary>
        /// Set once from the configuration in the constructor and not re-read after that.
        /// </summary>
        private bool _isAxelOffline;
        private string _cycleTimeInput;
        private BindingItem _selectedAccessMode;
        private string _ConnectionTimeoutSecond;
        private string _AxisCount;
        private string _IoCount;
        /// <summary>
        /// Backing flags for the private _isConnecting and _isDisconnecting properties, which
        /// ConnectCommandCore uses to block a second connect or disconnect while one is running.
        /// </summary>
        private bool _connecting;
        private bool _disconnecting;
        /// <summary>
        /// Each command field is created on first access through its property's ??= pattern, so the
        /// same instance is returned on every later access.
        /// </summary>
        private RelayCommand<bool?> _connectCommand;
        private RelayCommand _writeAliasEnableStatusCommandsearchCommand;
        private RelayCommand _browsePositionOffsetFileCommand;
        private RelayCommand _savePositionOffsetsCommand;
        private RelayCommand _loadPositionOffsetsCommand;
        private RelayCommand _connectAndRestoreCommand;

        public ConnectionSettingsVM(
            ILicenseStore licenseStore,
            SubsystemUI subsystemUI,
            IProjectState projectState,
            ISubsystemModel subsystem,
            ISubsystemDownloadUploadVM downloadUploadVM,
            IConfiguration configuration,
            IConnector connector,
            IDisconnector disconnector,
            IOpcUaConnection opcUaConnection,
            IConfigToolSettings configToolSettings,
            ISubsystemConfig subsystemConfig,
            IPositionOffsetReadWrite positionOffsetReadWrite,
            IModules modules,
            IKMessageBoxService kMessageBoxService,
            IDispatcherInvoker dispatcherInvoker)
        {
            LicenseStore = licenseStore;
            _projectState = projectState;
            SubsystemInfo = subsystem;
            SubsystemUI = subsystemUI;
            _subsystemConfig = subsystemConfig;
            SubsystemDownloadUploadVM = downloadUploadVM;
            _configuration = configuration;
            _connector = connector;
            _disconnector = disconnector;
            _opcUaConnection = opcUaConnection;
            ConfigToolSettings = configToolSettings;
            _positionOffsetReadWrite = positionOffsetReadWrite;
            _modules = modules;
            _kMessageBoxService = kMessageBoxService;
            _dispatcherInvoker = dispatcherInvoker;

            // The connect button depends on IsConnected, so any change to it must re-raise
            // IsConnectButtonEnabled.
            _opcUaConnection.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_opcUaConnection.IsConnected))
                    RaisePropertyChanged(nameof(IsConnectButtonEnabled));
            };

            IsAxelOffline = _configuration.IsAxelOffline;
            _projectState.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_projectState.IsProjectCreated))
                    RaisePropertyChanged(nameof(IsConnectButtonEnabled));
            };

            // nameof yields only the last identifier, "ConnectionTimeoutSecond", which is the same
            // as this class's own property name.
            BindSetting(SubsystemUI.EtherCatUI.ConnectionTimeoutSecond, nameof(SubsystemUI.EtherCatUI.ConnectionTimeoutSecond));

            // The getter wraps the selected enum value in an AccessModeWrapper, or returns null
            // when it has no Value. The setter uses Single, so exactly one item in
            // AccessModeValues must match; no match or several matches throws.
            BindSettingWithSelected(SubsystemUI.AxisSettingsUI.Access,
                () =>
                {
                    return SelectedAccessMode.Value != null ? new AccessModeWrapper((KsAccessMode)SelectedAccessMode.Value) : null;
                },
                value =>
                {
                    SelectedAccessMode = AccessModeValues.Single(i => i.Value.Equals(value.Value));
                },
                nameof(SelectedAccessMode));

            BindSetting(SubsystemUI.DeviceSettingsUI.RequestedAxisCount, nameof(AxisCount));
            BindSetting(SubsystemUI.DeviceSettingsUI.RequestedIoCount, nameof(IoCount));

            // Offline operation raises the lower limit from 100 to 250 microseconds. The limit is
            // captured here, so a later change to IsAxelOffline does not affect the rule.
            // CycleTimeValues applies the same 250 cut-off.
            var minCycleTime = _configuration.IsAxelOffline ? 250 : 100;
            // Requires a parsed value between the minimum and 2000 microseconds. Limit inclusion
            // follows IncludeLimit.MinAndMax, and a null value fails the rule.
            Validator.AddRule(nameof(CycleTimeInput), () => ((double?)CycleTimeInputVal).AssertBetween_andNotNull(minCycleTime, 2000, IncludeLimit.MinAndMax));

            SubsystemUI.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(UiNode.HasInputErrors))
                    RaisePropertyChanged(nameof(IsConnectButtonEnabled));
            };

            // This must run after the rule above is added, because the CycleTimeInput setter and
            // the sync handler both validate against that rule.
            syncCycleTimeInputWithEtherCatUI();

            // Button texts, tooltips, the state message and the restore button's visibility all
            // depend on State, so they are refreshed together.
            SubsystemInfo.DoWhenPropertyChanged(
                () =>
                {
                    RaisePropertyChanged(nameof(ConnectButtonText));
                    RaisePropertyChanged(nameof(ConnectButtonToolTip));
                    RaisePropertyChanged(nameof(EcatStateMessage));
                    RaisePropertyChanged(nameof(ConnectAndRestoreButtonText));
                    RaisePropertyChanged(nameof(ConnectAndRestoreButtonToolTip));
                    RaisePropertyChanged(nameof(IsConnectAndRestoreButtonVisible));
                },
                nameof(SubsystemInfo.State));

            _subsystemConfig.DoWhenPropertyChanged(
                () =>
                {
                    RaisePropertyChanged(nameof(IsConnectAndRestoreButtonVisible));
                },
                nameof(_subsystemConfig.IsPositionOffsetEnabled));

            // This runs when the save-and-restore option is switched on outside a config load and
            // no offset file path is set yet. The user is asked to pick or create a file, and if
            // that fails or is cancelled, the UI option is turned back off through the dispatcher
            // instead of inside this handler.
            _subsystemConfig.SaveAndRestorePositionOffset.ConfigChanged += (s, e) =>
            {
                if (!_subsystemConfig.IsLoadingConfig &&
                    _subsystemConfig.SaveAndRestorePositionOffset.ConfigValue &&
                    string.IsNullOrEmpty(_subsystemConfig.PositionOffsetFilePath.ConfigValue))
                {
                    _kMessageBoxService.ShowDialogue(LAN.SELECT_OR_CREATE_OFFSET_FILE, LAN.SHARE_OFFSET_INFO_FILE);
                    if (!SelectOrCreatePositionOffsetFile())
                    {
                        _dispatcherInvoker.InvokeAsync(() =>
                        {
                            SubsystemUI.AxisSettingsUI.SaveAndRestorePositionOffset.ConfigValue = false;
                        });
                    }
                }
            };
        }

        /// <summary>
        /// Keeps the text box in microseconds and EtherCatUI.Cycle in seconds. Example: typing
        /// "500" stores 0.0005 s. The Cycle change then sets Math.Round(0.0005 × 1,000,000) = 500,
        /// giving "500" again. The setter sees the same string and returns, which ends the round
        /// trip, and the rounding absorbs floating-point error such as 499.9999.
        /// </summary>
        private void syncCycleTimeInputWithEtherCatUI()
        {
            // The initial text is set before either handler is attached, so this assignment does
            // not write back to Cycle.
            CycleTimeInput = (SubsystemUI.EtherCatUI.Cycle.ConfigValue * 1000 * 1000).ToPureDigits();

            // Watch for changes on CycleTimeInput and sync to EtherCAT cycle time
            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(CycleTimeInput))
                {
                    // Only valid values are pushed to Cycle. Invalid or unparsable text stays in
                    // the box while Cycle keeps its last valid value.
                    if (CycleTimeInputVal != null && Validator.Validate(nameof(CycleTimeInput)).IsValid)
                    {
                        SubsystemUI.EtherCatUI.Cycle.ConfigValue = (double)CycleTimeInputVal.Value / (1000 * 1000);
                    }
                }
            };

            // Watch for changes on EtherCAT cycle time and sync to CycleTimeInput
            ((INotifyPropertyChanged)SubsystemUI.EtherCatUI.Cycle).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SubsystemUI.EtherCatUI.Cycle.ConfigValue))
                {
                    CycleTimeInput = Math.Round(SubsystemUI.EtherCatUI.Cycle.ConfigValue * 1000 * 1000).ToPureDigits();
                }
            };
        }

        public ISubsystemModel SubsystemInfo { get; }
        public SubsystemUI SubsystemUI { get; }
        public ISubsystemDownloadUploadVM SubsystemDownloadUploadVM { get; }
        public ILicenseStore LicenseStore { get; }
        public IConfigToolSettings ConfigToolSettings { get; }

        public bool IsAxelOffline
        {
            get => _isAxelOffline;
            set
            {
                if (_isAxelOffline == value)
                    return;

                _isAxelOffline = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The default cycle times, in seconds, are converted to whole microseconds; the int cast
        /// truncates any fraction. In offline mode values under 250 are dropped to match the
        /// validation minimum.
        /// </summary>
        public IEnumerable<int> CycleTimeValues
        {
            get
            {
                var defaultCycleTimes = CycleTimeHelper.GetDefaultCycleTimes()
                    .Select(a => (int)(a * 1000 * 1000));

                if (_configuration.IsAxelOffline)
                    return defaultCycleTimes.Where(value => value >= 250);

                return defaultCycleTimes;
            }
        }

        public string CycleTimeInput
        {
            get => _cycleTimeInput;
            set
            {
                if (value == _cycleTimeInput)
                    return;

                // The previous value is captured before the new text is stored, even when the new
                // text later fails validation.
                PreviousSelectedCycleTime = CycleTimeInputVal;

                _cycleTimeInput = value;

                // The flag is updated only for valid input. Example: going from 1000 to 500 sets
                // it true, and 500 to 250 sets it false. For invalid input it keeps its old value.
                // A null previous value compares as false, so the first entry never sets it.
                if (Validator.ValidateCaller(nameof(CycleTimeInput)).IsValid)
                    IsCycleTimeJustChangedToBelow1000 = PreviousSelectedCycleTime >= 1000 && CycleTimeInputVal < 1000;

                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsCycleTimeBelow1000));
                RaisePropertyChanged(nameof(IsCycleTimeJustChangedToBelow1000));
            }
        }

        /// <summary>
        /// Parsed each time it is read, with no caching. Lifted comparisons mean a null value makes
        /// IsCycleTimeBelow1000 false.
        /// </summary>
        public int? CycleTimeInputVal => CycleTimeInput.ToInt();
        public double? PreviousSelectedCycleTime { get; set; }
        public bool IsCycleTimeJustChangedToBelow1000 { get; set; }
        public bool IsCycleTimeBelow1000 => CycleTimeInputVal < 1000;

        /// <summary>
        /// A new sequence of BindingItems is built from the enum on every read.
        /// </summary>
        public IEnumerable<BindingItem> AccessModeValues =>
            Enum.GetValues(typeof(KsAccessMode)).Cast<KsAccessMode>()
                .Select(a => a.ToBindingItem());

        public BindingItem SelectedAccessMode
        {
            get => _selectedAccessMode;
            set
            {
                if (Equals(_selectedAccessMode, value))
                    return;

                _selectedAccessMode = value;
                RaisePropertyChanged();
            }
        }

        public string ConnectionTimeoutSecond
        {
            get => _ConnectionTimeoutSecond;
            set
            {
                // string.Equals here is an ordinal comparison; a null value compares equal only to
                // a null field.
                if (string.Equals(_ConnectionTimeoutSecond, value))
                    return;

                _ConnectionTimeoutSecond = value;
                RaisePropertyChanged();
            }
        }

        public string AxisCount
        {
            get => _AxisCount;
            set
            {
                if (_AxisCount == value)
                    return;

                _AxisCount = value;
                RaisePropertyChanged();
            }
        }

        public string IoCount
        {
            get => _IoCount;
            set
            {
                if (string.Equals(_IoCount, value))
                    return;

                _IoCount = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Offline mode bypasses the project-created requirement. The OPC UA connection, error-free
        /// subsystem inputs and this model's own validation are always required. Changes to each of
        /// these are re-raised from the constructor handlers and
        /// RaiseValidationDepedentPropertiesChanged.
        /// </summary>
        public bool IsConnectButtonEnabled => (_configuration.IsAxelOffline || _projectState.IsProjectCreated) && _opcUaConnection.IsConnected && !SubsystemUI.HasInputErrors && !HasErrors;

        /// <summary>
        /// Exposes the shared busy state to the UI. Both private setters raise this property
        /// whenever their flag changes.
        /// </summary>
        public bool IsConnectingOrDisconnectingThroughUI
        {
            get => _isConnecting || _isDisconnecting;
        }

        private bool _isConnecting
        {
            get => _connecting;
            set
            {
                if (_connecting == value)
                    return;

                _connecting = value;
                RaisePropertyChanged(nameof(IsConnectingOrDisconnectingThroughUI));
                RaisePropertyChanged(nameof(_isConnecting));
            }
        }

        private bool _isDisconnecting
        {
            get => _disconnecting;
            set
            {
                if (_disconnecting == value)
                    return;

                _disconnecting = value;
                RaisePropertyChanged(nameof(IsConnectingOrDisconnectingThroughUI));
                RaisePropertyChanged(nameof(_isDisconnecting));
            }
        }

        /// <summary>
        /// Calls ConnectCommandCore directly when the call is not from the sidebar, offsets are
        /// disabled, or the state is neither offline nor OP. In those cases a confirmation question
        /// is asked only for sidebar calls. Otherwise a dialog is shown whose checkbox decides
        /// whether offsets are saved before disconnecting or restored before connecting. Unchecked
        /// boxes fall back to a plain toggle without a question, and closing a dialog without
        /// confirming does nothing.
        /// </summary>
        public RelayCommand<bool?> ConnectCommand => _connectCommand ??
            (_connectCommand = new RelayCommand<bool?>(
                async(callFromSidebar) =>
                {
                    if (callFromSidebar != true || !_subsystemConfig.IsPositionOffsetEnabled || (SubsystemInfo.State != EthercatState.ecatOffline && SubsystemInfo.State != EthercatState.ecatOP))
                    {
                        await ConnectCommandCore(callFromSidebar == true);
                    }
                    else if (SubsystemInfo.IsOp)
                    {
                        DisconnectEcatDialog dialog = new DisconnectEcatDialog { Owner = System.Windows.Application.Current.MainWindow };
                        var showResult = dialog.ShowDialog();
                        if (showResult == true)
                        {
                            if (dialog.cbxSaveOffsets.IsChecked == true)
                            {
                                await SaveOffsetsAndDisconect();
                            }
                            else
                            {
                                await ConnectCommandCore(false);
                            }
                        }
                    }
                    else
                    {
                        ConnectEcatDialog dialog = new ConnectEcatDialog { Owner = System.Windows.Application.Current.MainWindow };
                        var showResult = dialog.ShowDialog();
                        if (showResult == true)
                        {
                            if (dialog.cbxRestoreOffsets.IsChecked == true)
                            {
                                await LoadOffsetsAndConnect();
                            }
                            else
                            {
                                await ConnectCommandCore(false);
                            }
                        }
                    }
                }));

        /// <summary>
        /// Returns at once while another connect or disconnect is running. IsOp picks the
        /// direction: not in OP connects or switches to OP with the configured timeout, and in OP
        /// disconnects. The finally block clears the flag even when the awaited call throws.
        /// </summary>
        private async Task ConnectCommandCore(bool askBeforeExecute)
        {
            if (_isConnecting || _isDisconnecting)
                return;

            if (!SubsystemInfo.IsOp)
            {
                _isConnecting = true;
                try
                {
                    // The question text comes from GetConnectToEcatQuestion. Offline asks about
                    // connecting to hardware, and any other non-OP state asks about switching to
                    // OP.
                    if (!askBeforeExecute || KMessageBox.Show(Locator.MainWindow, GetConnectToEcatQuestion(SubsystemInfo.State), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        await _connector.SwitchMasterToOp(SubsystemUI.EtherCatUI.ConnectionTimeoutSecond.ConfigValue);
                }
                finally
                {
                    _isConnecting = false;
                }
            }
            else
            {
                _isDisconnecting = true;
                try
                {
                    if (!askBeforeExecute || KMessageBox.Show(Locator.MainWindow, LAN.DISCONNECT_FROM_HW_QUESTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        await _disconnector.DisconnectFromKingStar();
                }
                finally
                {
                    _isDisconnecting = false;
                }
            }
        }

        public string EcatStateMessage
        {
            get
            {
                // Empty in the offline and OP states. Otherwise it names the translated
                // intermediate state.
                return SubsystemInfo.IsNotOfflineOrOp
                    ? string.Format(LAN.KS_IN_STATE, SubsystemInfo.State.ToTranslation())
                    : "";
            }
        }

        public string ConnectButtonText
        {
            get
            {
                return SubsystemInfo.IsNotOfflineOrOp
                    ? LAN.TO_OP
                    : LAN.CONNECT;
            }
        }

        public string ConnectButtonToolTip
        {
            get
            {
                return SubsystemInfo.IsNotOfflineOrOp
                    ? LAN.SWITCH_MASTER_TO_OP
                    : LAN.CONNECT_KINGSTAR_TO_HW;
            }
        }

        private static string GetConnectToEcatQuestion(EthercatState state)
        {
            return state == EthercatState.ecatOffline ? LAN.CONNECT_TO_HW_QUESTION : LAN.SWITCH_TO_OP_QUESTION;
        }

        private bool isNullOrFalse(bool? target) => target != true;

        /// <summary>
        /// Called by the validation base so the connect button's enabled state follows changes to
        /// HasErrors.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsConnectButtonEnabled));
        }
        /// <summary>
        /// Writes the alias flag from the UI to the subsystem. If the write throws, an error box is
        /// shown whose text depends on whether enabling or disabling was attempted; only the
        /// disable text is formatted with the exception message.
        /// </summary>
        public RelayCommand WriteAliasEnableStatusCommand => _writeAliasEnableStatusCommandsearchCommand ??
            (_writeAliasEnableStatusCommandsearchCommand = new RelayCommand(
                () =>
                {
                    try
                    {
                        SubsystemInfo.Alias = SubsystemUI.EtherCatUI.Alias.ConfigValue;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(SubsystemUI.EtherCatUI.Alias.ConfigValue ? LAN.FAILED_ENABLE_ALIAS : string.Format(LAN.FAILED_DISABLE_ALIAS, e.Message), LAN.ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }));

        public RelayCommand BrowsePositionOffsetFileCommand => _browsePositionOffsetFileCommand ??
                    (_browsePositionOffsetFileCommand = new RelayCommand(
                () =>
                {
                    SelectOrCreatePositionOffsetFile();
                }));

        /// <summary>
        /// Returns true only after a path has been stored in the config. A save dialog is used with
        /// OverwritePrompt off, so an existing file can be picked without a warning. An existing
        /// stored file preselects its folder and name. A stored path that no longer exists triggers
        /// an OK/Cancel prompt first, and Cancel aborts.
        /// </summary>
        private bool SelectOrCreatePositionOffsetFile()
        {
            SaveFileDialog kDefaultConfigSaveFileDialog = new SaveFileDialog
            {
                Title = LAN.SELECT_CREATE_POSITION_OFFSETS_FILE_TITLE,
                Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*",
                DefaultExt = ".txt",
                FileName = "position_offset.txt",
                OverwritePrompt = false,
                CheckPathExists = true
            };

            string currentOffsetFilePath = _subsystemConfig.PositionOffsetFilePath.ConfigValue;
            if (!string.IsNullOrEmpty(currentOffsetFilePath))
            {
                if (System.IO.File.Exists(currentOffsetFilePath))
                {
                    kDefaultConfigSaveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(currentOffsetFilePath);
                    kDefaultConfigSaveFileDialog.FileName = System.IO.Path.GetFileName(currentOffsetFilePath);
                }
                else
                {
                    if (_kMessageBoxService.ShowDialogue(LAN.THE_CURRENTLY_SELECTED_FILE_DOESNT_EXIST_SELECT_FILE_AGAIN, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        return false;
                }
            }

            // A cancelled dialog leaves the stored path unchanged.
            if (kDefaultConfigSaveFileDialog.ShowDialog() != true)
                return false;

            string fileName = kDefaultConfigSaveFileDialog.FileName;
            if (!System.IO.File.Exists(fileName))
            {
                try
                {
                    // Creates an empty file and disposes the stream at once, so no handle stays
                    // open. Creation errors are shown and reported as false.
                    using (System.IO.File.Create(fileName)) { }
                }
                catch (Exception ex)
                {
                    _kMessageBoxService.ShowDialogue(ex.Message, MessageBoxButton.OK);
                    return false;
                }
            }

            _subsystemConfig.PositionOffsetFilePath.ConfigValue = fileName;
            return true;
        }

        public RelayCommand SavePositionOffsetsCommand => _savePositionOffsetsCommand ??
            (_savePositionOffsetsCommand = new RelayCommand(
                () =>
                {
                    SavePositionOffsetsCore(true);
                }));

        /// <summary>
        /// Errors are shown to the user, not rethrown. The bool lets the connect and disconnect
        /// flows stop when saving fails.
        /// </summary>
        private bool SavePositionOffsetsCore(bool showSuccessDialog)
        {
            try
            {
                _positionOffsetReadWrite.SavePositionOffsetData(_subsystemConfig.PositionOffsetFilePath.ConfigValue);
                if (showSuccessDialog)
                    _kMessageBoxService.ShowDialogue(LAN.SAVE_FILE_SUCCESS_NO_NAME, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                _kMessageBoxService.ShowDialogue(LAN.SAVE_FILE_FAILED_NO_NAME + Environment.NewLine + Environment.NewLine + ex.Message, MessageBoxButton.OK);

                return false;
            }
            return true;
        }

        public RelayCommand LoadPositionOffsetsCommand => _loadPositionOffsetsCommand ??
            (_loadPositionOffsetsCommand = new RelayCommand(
                () =>
                {
                    // In OP the user must confirm first, because loading changes offsets while
                    // axes are live.
                    if (SubsystemInfo.IsOp && 
                        _kMessageBoxService.ShowDialogue(LAN.POSITION_OFFSET_LOAD_WARNING, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        return;

                    try
                    {
                        // The flag stays set only for the duration of the load; finally clears it
                        // even if loading throws.
                        _subsystemConfig.IsLoadingOffsetsToAxisEnabled = true;
                        LoadPositionOffsetsCore(true);
                    }
                    finally
                    {
                        _subsystemConfig.IsLoadingOffsetsToAxisEnabled = false;
                    }
                }));

        /// <summary>
        /// Works like SavePositionOffsetsCore in the other direction: it reads the configured file,
        /// and failures are shown and returned as false.
        /// </summary>
        private bool LoadPositionOffsetsCore(bool showSuccessDialog)
        {
            try
            {
                _positionOffsetReadWrite.LoadPositionOffsetData(_subsystemConfig.PositionOffsetFilePath.ConfigValue);
                if (showSuccessDialog)
                    _kMessageBoxService.ShowDialogue(LAN.LOAD_FILE_SUCCESS_NO_NAME, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                _kMessageBoxService.ShowDialogue(LAN.LOAD_FILE_FAILED_NO_NAME + Environment.NewLine + Environment.NewLine + ex.Message, MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Acts only in the offline and OP states, the same states in which
        /// IsConnectAndRestoreButtonVisible is true. In any other state it does nothing.
        /// </summary>
        public RelayCommand ConnectAndRestoreCommand => _connectAndRestoreCommand ??
            (_connectAndRestoreCommand = new RelayCommand(
                async () =>
                {
                    if (SubsystemInfo.State == EthercatState.ecatOffline)
                    {
                        await LoadOffsetsAndConnect();
                    }
                    else if (SubsystemInfo.State == EthercatState.ecatOP)
                    {
                        await SaveOffsetsAndDisconect();
                    }
                }));

        /// <summary>
        /// If the file already matches the project offsets, it connects directly. Otherwise an
        /// empty file asks whether to continue with the project config. A non-empty file lets the
        /// user choose a source: file data is loaded into the project, or else the project offsets
        /// are saved over the file. Any cancel or failure returns before connecting.
        /// </summary>
        private async Task LoadOffsetsAndConnect()
        {
            if (!_positionOffsetReadWrite.CheckFileOffsetsMatchProjectOffsets(_subsystemConfig.PositionOffsetFilePath.ConfigValue))
            {
                if (_positionOffsetReadWrite.CheckIfOffsetsFileEmpty(_subsystemConfig.PositionOffsetFilePath.ConfigValue))
                {
                    if (_kMessageBoxService.ShowDialogue(LAN.NO_DATA_IN_OFFSET_FILE_USE_PROJECT_CONFIG, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        return;
                }
                else 
                {
                    OffsetSourceSelectDialog selectOffsetSource = new OffsetSourceSelectDialog { Owner = System.Windows.Application.Current.MainWindow };
                    var showResult = selectOffsetSource.ShowDialog();
                    if (showResult != true)
                        return;

                    if (selectOffsetSource.SelectedOption == OffsetSourceSelectDialog.OffsetSourceResult.UseFileData)
                    {
                        if (!LoadPositionOffsetsCore(false))
                            return;
                    }
                    else
                    {
                        if (!SavePositionOffsetsCore(false))
                            return;
                    }
                }
            }
            // Connects without a confirmation question while offsets-to-axis loading is enabled.
            // The finally block clears the flag whether or not the connection succeeds.
            try
            {
                _subsystemConfig.IsLoadingOffsetsToAxisEnabled = true;
                await ConnectCommandCore(false);
            }
            finally
            {
                _subsystemConfig.IsLoadingOffsetsToAxisEnabled = false;
            }
        }

        /// <summary>
        /// If no axis is marked for save-and-restore, the user confirms first. The message differs
        /// depending on whether the offset file is empty or would be cleared. Then each marked axis
        /// is powered off in turn with PowerAsync(false, false, false), the offsets are saved, and
        /// ConnectCommandCore runs only if saving succeeded.
        /// </summary>
        private async Task SaveOffsetsAndDisconect()
        {
            if (!_modules.GetAxisConfigs().Any((axis) => axis.SaveAndRestoreActualPositionOffset.ConfigValue))
            {
                string message;
                if (_positionOffsetReadWrite.CheckIfOffsetsFileEmpty(_subsystemConfig.PositionOffsetFilePath.ConfigValue))
                    message = LAN.NO_AXIS_SELECTED_DISCONNECT_CONFIRM;
                else
                    message = LAN.NO_AXIS_SELECTED_CLEAR_FILE_CONFIRM;
                if (_kMessageBoxService.ShowDialogue(message, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    return;
            }

            foreach (var axCamp in _modules.Axes)
            {
                if (axCamp.AxisConfig.SaveAndRestoreActualPositionOffset.ConfigValue)
                {
                    await axCamp.Axis.PowerAsync(false, false, false);
                }
            }

            // ConnectCommandCore chooses its direction from IsOp, so when reached from OP this
            // call disconnects.
            if (SavePositionOffsetsCore(false))
                await ConnectCommandCore(false);
        }

        /// <summary>
        /// The text exists only for the two states in which the restore button is shown; every
        /// other state gets an empty string.
        /// </summary>
        public string ConnectAndRestoreButtonText
        {
            get
            {
                switch (SubsystemInfo.State)
                {
                    case EthercatState.ecatOffline: return KsLanguage.LAN.CONNECT_AND_RESTORE_POSITION_OFFSETS_BUTTON;
                    case EthercatState.ecatOP: return KsLanguage.LAN.SAVE_POSITION_OFFSETS_AND_DISCONNECT_BUTTON;
                }
                return "";
            }
        }

        public string ConnectAndRestoreButtonToolTip
        {
            get
            {
                switch (SubsystemInfo.State)
                {
                    case EthercatState.ecatOffline: return KsLanguage.LAN.CONNECT_AND_RESTORE_POSITION_OFFSETS_DESC;
                    case EthercatState.ecatOP: return KsLanguage.LAN.SAVE_POSITION_OFFSETS_AND_DISCONNECT_BUTTON_DESC;
                }
                return "";
            }
        }

        /// <summary>
        /// Requires position offsets to be enabled. It is re-raised on changes to both State and
        /// IsPositionOffsetEnabled, which the constructor subscribes to.
        /// </summary>
        public bool IsConnectAndRestoreButtonVisible
        {
            get
            {
                return _subsystemConfig.IsPositionOffsetEnabled &&
                    (SubsystemInfo.State == EthercatState.ecatOffline || SubsystemInfo.State == EthercatState.ecatOP);
            }
        }
    }
}
