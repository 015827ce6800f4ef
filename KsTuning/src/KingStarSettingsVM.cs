/*
 * Holds the state of the connection settings screen. It registers settings from the injected
 * SubsystemUI with BindSetting calls and keeps the cycle-time text and the EtherCAT cycle
 * ConfigValue in step in both directions. It also decides when connecting is allowed.
 * IsConnectButtonEnabled is announced again whenever the project state, the SubsystemUI input
 * errors or this model's own validation change. ConnectCommand connects or disconnects depending
 * on whether the subsystem is started, and two flags drop invocations that arrive while an earlier
 * connect or disconnect is still being awaited.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RennoLix.KINGSTAR.Base;

namespace KsTuning
{
    public class KingStarSettingsVM : ValidatableViewModel
    {
        public KingStarSettingsVM(ILicenseStore licenseStore, SubsystemUI subsystemUI, IProjectState projectState,
            ISubsystemModel subsystem, ISubsystemDownloadUploadVM downloadUploadVM, IConnector connector, IDisconnector disconnector)
        {
            LicenseStore = licenseStore;
            _projectState = projectState;
            SubsystemInfo = subsystem;
            SubsystemUI = subsystemUI;
            SubsystemDownloadUploadVM = downloadUploadVM;
            _connector = connector;
            _disconnector = disconnector;
            IsAxelOffline = AppConfig.IsAxelOffline;

            // Creating a project can change IsConnectButtonEnabled, so bindings are told to read
            // it again.
            _projectState.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IProjectState.IsProjectCreated))
                {
                    RaisePropertyChanged(nameof(IsConnectButtonEnabled));
                }
            };

            BindSetting(SubsystemUI.EtherCatUI.ConnectionTimeoutSecond, nameof(SubsystemUI.EtherCatUI.ConnectionTimeoutSecond));

            // The getter wraps the selected enum value, or gives null when the selected item holds
            // no value. The setter picks the matching entry from AccessModeValues with Single,
            // which throws if no entry or more than one entry matches.
            BindSettingWithSelected(SubsystemUI.AxisSettingsUI.Access, () => SelectedAccessMode.Value == null ? null : new AccessModeWrapper((KsAccessMode)SelectedAccessMode.Value), _ =>
            {
                SelectedAccessMode = AccessModeValues.Single(i => i.Value.Equals(_.Value));
            }, nameof(SelectedAccessMode));

            BindSetting(SubsystemUI.DeviceSettingsUI.RequestedAxisCount, nameof(AxisCount));
            BindSetting(SubsystemUI.DeviceSettingsUI.RequestedIoCount, nameof(IoCount));

            // The parsed cycle time must be present and lie between 100 and 2000.
            Validator.AddRule(nameof(CycleTimeInput),
                () => RuleResultHelper.AssertBetween_andNotNull(CycleTimeInputVal, 100, 2000));

            SubsystemUI.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SubsystemUI.HasInputErrors))
                {
                    RaisePropertyChanged(nameof(IsConnectButtonEnabled));
                }
            };

            // This runs after the rule above is added, because the first CycleTimeInput assignment
            // validates against it.
            syncCycleTimeInputWithEtherCatUI();
        }

        private void syncCycleTimeInputWithEtherCatUI()
        {
            // The text holds ConfigValue times 1,000,000; for example, a ConfigValue of 0.001
            // gives 1000.
            CycleTimeInput = (SubsystemUI.EtherCatUI.Cycle.ConfigValue * 1000000).ToPureDigits();

            // Only parsed, valid input is written back. For example, 500 becomes ConfigValue
            // 0.0005, while 50 leaves ConfigValue unchanged.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(CycleTimeInput))
                {
                    if (CycleTimeInputVal != null && Validator.Validate(nameof(CycleTimeInput)).IsValid)
                    {
                        SubsystemUI.EtherCatUI.Cycle.ConfigValue = (int)CycleTimeInputVal / 1000000.0;
                    }
                }
            };

            // Writing back raises this event, which sets CycleTimeInput again; the setter's
            // equality check ends the round trip when the formatted text matches the current text.
            SubsystemUI.EtherCatUI.Cycle.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SubsystemUI.EtherCatUI.Cycle.ConfigValue))
                {
                    CycleTimeInput = (SubsystemUI.EtherCatUI.Cycle.ConfigValue * 1000000).ToPureDigits();
                }
            };
        }

        public ISubsystemModel SubsystemInfo { get; }
        public SubsystemUI SubsystemUI { get; }

        public ISubsystemDownloadUploadVM SubsystemDownloadUploadVM { get; }

        public ILicenseStore LicenseStore { get; }

        private bool _hardwareConfigurationIsOffline;
        /// <summary>
        /// Starts from AppConfig.IsAxelOffline and raises a change notification only when the value
        /// really changes.
        /// </summary>
        public bool IsAxelOffline
        {
            get { return _hardwareConfigurationIsOffline; }
            set
            {
                if (_hardwareConfigurationIsOffline == value)
                    return;
                _hardwareConfigurationIsOffline = value;
                RaisePropertyChanged(nameof(IsAxelOffline));
            }
        }

        public IEnumerable<int> CycleTimeValues
        {
            get
            {
                // Default cycle times are scaled by 1,000,000 and truncated to int, which is the
                // same unit as CycleTimeInput.
                return CycleTimeHelper.GetDefaultCycleTimes().Select(c => (int)(c * 1000 * 1000));
            }
        }

        private string _cycleTimeInput;

        public string CycleTimeInput
        {
            get { return _cycleTimeInput; }
            set
            {
                if (value == _cycleTimeInput)
                    return;

                // The old parsed value is captured before the field changes, so that crossing the
                // 1000 threshold can be detected.
                PreviousSelectedCycleTime = CycleTimeInputVal;

                _cycleTimeInput = value;

                // For example, going from 1000 to 500 sets the flag true, while 500 to 400 sets it
                // false because the old value was already below 1000. When the old value is null,
                // the comparison yields false. Input that fails validation leaves the flag as it
                // was.
                if (Validator.ValidateCaller(nameof(CycleTimeInput)).IsValid)
                {
                    IsCycleTimeJustChangedToBelow1000 = PreviousSelectedCycleTime >= 1000 && CycleTimeInputVal < 1000;
                }

                RaisePropertyChanged(nameof(CycleTimeInput));
                RaisePropertyChanged(nameof(IsCycleTimeBelow1000));
                RaisePropertyChanged(nameof(IsCycleTimeJustChangedToBelow1000));
            }
        }

        public int? CycleTimeInputVal => CycleTimeInput.ToInt();

        public double? PreviousSelectedCycleTime { get; set; }

        public bool IsCycleTimeJustChangedToBelow1000 { get; set; }

        /// <summary>
        /// A null parsed value makes the lifted comparison false, so unparsable text does not count
        /// as below 1000.
        /// </summary>
        public bool IsCycleTimeBelow1000 => CycleTimeInputVal < 1000;

        /// <summary>
        /// Yields one binding item for each KsAccessMode value.
        /// </summary>
        public IEnumerable<BindingItem> AccessModeValues
        {
            get
            {
                return Enum.GetValues(typeof(KsAccessMode)).Cast<KsAccessMode>().
                    Select(c => c.ToBindingItem());
            }
        }

        private BindingItem _selectedAccessMode;
        private IConnector _connector;
        private IDisconnector _disconnector;

        public BindingItem SelectedAccessMode
        {
            get { return _selectedAccessMode; }
            set
            {
                if (Equals(_selectedAccessMode, value))
                    return;
                _selectedAccessMode = value;
                RaisePropertyChanged(nameof(SelectedAccessMode));
            }
        }

        private string _connectionTimeoutSecond;
        public string ConnectionTimeoutSecond
        {
            get { return _connectionTimeoutSecond; }
            set
            {
                if (string.Equals(_connectionTimeoutSecond, value, StringComparison.Ordinal))
                    return;
                _connectionTimeoutSecond = value;
                RaisePropertyChanged(nameof(ConnectionTimeoutSecond));
            }
        }

        private string _axisCount;
        public string AxisCount
        {
            get { return _axisCount; }
            set
            {
                if (_axisCount == value)
                    return;
                _axisCount = value;
                RaisePropertyChanged(nameof(AxisCount));
            }
        }

        private string _ioCount;
        public string IoCount
        {
            get { return _ioCount; }
            set
            {
                if (string.Equals(_ioCount, value, StringComparison.Ordinal))
                    return;
                _ioCount = value;
                RaisePropertyChanged(nameof(IoCount));
            }
        }

        /// <summary>
        /// Connecting needs either offline configuration or a created project, no input errors in
        /// SubsystemUI, and no validation errors in this model.
        /// </summary>
        public bool IsConnectButtonEnabled =>
            (AppConfig.IsAxelOffline || _projectState.IsProjectCreated) &&
            !SubsystemUI.HasInputErrors &&
            !HasErrors;

        /// <summary>
        /// Announces IsConnectButtonEnabled again, since it depends on HasErrors.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsConnectButtonEnabled));
        }

        private IProjectState _projectState;

        /// <summary>
        /// These flags are set while a connect or disconnect is awaited; ConnectCommand ignores
        /// invocations while either one is set.
        /// </summary>
        private bool _isConnecting = false;
        private bool _isDisconnecting = false;

        private RelayCommand<bool?> _connectCommand;

        public RelayCommand<bool?> ConnectCommand
        {
            get
            {
                // The command is created once, on first access. Its parameter decides whether to
                // ask first: null or false act at once, and true shows a yes/no box before acting.
                return _connectCommand ?? (_connectCommand = new RelayCommand<bool?>(async popUpDialogue =>
                {
                    if (_isConnecting || _isDisconnecting)
                        return;

                    // When the subsystem is already started, the command disconnects instead.
                    if (!SubsystemInfo.Started)
                    {
                        _isConnecting = true;
                        try
                        {
                            if (isNullOrFalse(popUpDialogue) || KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.CONNECT_TO_HW_QUESTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                await _connector.ConnectToEtherCAT(SubsystemUI.EtherCatUI.ConnectionTimeoutSecond.ConfigValue);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A connect failure is shown to the user instead of leaving the async
                            // lambda.
                            KMessageBox.Show(Locator.MainWindow, ex.Message, MessageBoxButton.OK);
                        }
                        finally
                        {
                            // The flag is reset after a declined dialog, a finished await, or a
                            // failed await.
                            _isConnecting = false;
                        }
                    }
                    else
                    {
                        _isDisconnecting = true;
                        // Uses the same confirmation rule as the connect branch.
                        if (isNullOrFalse(popUpDialogue) || KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.DISCONNECT_FROM_HW_QUESTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            await _disconnector.DisconnectFromKingStar();
                        }
                        _isDisconnecting = false;
                    }

                }));
            }
        }

        /// <summary>
        /// Returns true for null and for false, and false only for true.
        /// </summary>
        private bool isNullOrFalse(bool? target)
        {
            return !target.HasValue || !target.Value;
        }
    }
}
