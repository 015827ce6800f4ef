/*
 * Backs a panel that edits an axis's feedback settings and jogs the axis or applies a torque to it
 * by hand. The constructor subscribes to the axis, the control-mode manager and the FeedbackUI
 * settings so that derived values refresh when their sources change: the start button state, the
 * counts per distance, the amplitude header and unit, and the tooltips. It also binds each setting
 * to a pair of properties, one for the text and one for the parsed value, and registers the
 * validation rules for the move inputs. StartCommand toggles motion: StartRunAxis offers to
 * download pending settings, confirms the control mode, powers the axis, then jogs it or sets a
 * torque. StopActions ends that motion. The increase and decrease commands change the amplitude
 * text by the increment and, while the axis runs, restart the motion through StopThenRun so that
 * the new value takes effect.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using log4net;
using KsLanguage;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using static RennoLix.KINGSTAR.TuningCore.AxisExtensions;

namespace KsTuning
{
    /// <summary>
    /// A view model of the feedback settings and axis move controls.
    /// </summary>
    public partial class FeedbackVM : ValidatableViewModel
    {
        /// <summary>
        /// Keyed on the declaring type. Used only to record failures caught by the start command
        /// and by StopThenRun before a message box is shown.
        /// </summary>
        private static readonly ILog _logger =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Collaborators passed to the constructor and kept for its lifetime; none of them is
        /// replaced after construction.
        /// </summary>
        private readonly ISubsystemModel _subsystemInfo;
        private FeedbackUI _feedbackUI;
        private IAxisModel _axis;
        private IAxisUiControlModeManager _uiControlModeManager;
        private readonly IAxisDownloader _axisDownloader;
        private readonly IWindow _mainWindow;
        private readonly IAskForDownloadForActionService _askForDownloadForActionService;
        private readonly IControlModeSwitcher _controlModeSwitcher;
        private readonly IConfiguration _configuration;
        public FeedbackUI FeedbackUI
        {
            get
            {
                return _feedbackUI;
            }

            private set
            {
                // The equality guard skips the notifications when the same settings object is
                // assigned again.
                if (Equals(_feedbackUI, value))
                {
                    return;
                }
                _feedbackUI = value;
                // CountPerDistance reads FeedbackUI.UnitConversion, so replacing FeedbackUI must
                // also refresh it.
                RaisePropertyChanged("CountPerDistance");
                RaisePropertyChanged("FeedbackUI");
            }
        }

        public IAxisModel Axis
        {
            get
            {
                return _axis;
            }

            private set
            {
                if (Equals(_axis, value))
                {
                    return;
                }
                _axis = value;
                // IsStartButtonEnabled reads Axis.PowerOn, so a new axis can change whether the
                // button is enabled.
                RaisePropertyChanged("IsStartButtonEnabled");
                RaisePropertyChanged("Axis");
            }
        }

        public IAxisUiControlModeManager AxisUiControlModeManager
        {
            get
            {
                return _uiControlModeManager;
            }

            set
            {
                if (Equals(_uiControlModeManager, value))
                {
                    return;
                }
                _uiControlModeManager = value;
                // IsStartButtonEnabled reads the selected mode and whether that mode is supported,
                // so a new manager can change its result.
                RaisePropertyChanged("IsStartButtonEnabled");
                RaisePropertyChanged("AxisUiControlModeManager");
            }
        }

        public ISubsystemConfig SubsystemConfig { get; }

        public FeedbackVM(
            FeedbackUI feedbackUI,
            IAxisModel axis,
            ISubsystemModel subsystemInfo,
            IAxisUiControlModeManager uiControlModeManager,
            IAxisDownloader axisDownloader,
            ISubsystemConfig subsystemConfig,
            IWindow mainWindow,
            IAskForDownloadForActionService askForDownloadForActionService,
            IControlModeSwitcher controlModeSwitcher,
            IConfiguration configuration)
        {
            // These assignments go through the setters and raise notifications. Axis and
            // AxisUiControlModeManager must be set before UpdateMoveActionText and before the
            // subscriptions below, because all of them dereference both objects.
            FeedbackUI = feedbackUI;
            Axis = axis;
            _subsystemInfo = subsystemInfo;
            AxisUiControlModeManager = uiControlModeManager;
            _axisDownloader = axisDownloader;
            SubsystemConfig = subsystemConfig;
            _mainWindow = mainWindow;
            _askForDownloadForActionService = askForDownloadForActionService;
            _controlModeSwitcher = controlModeSwitcher;
            _configuration = configuration;

            UpdateMoveActionText();
            // The lambda handlers capture this instance and keep it reachable from the axis and
            // the mode manager for as long as those objects live.
            Axis.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    // Power state is one of the conditions of IsStartButtonEnabled.
                    case nameof(Axis.PowerOn):
                        RaisePropertyChanged(nameof(IsStartButtonEnabled));
                        break;
                    // In velocity mode the amplitude unit shows the axis velocity unit, so a unit
                    // change must update the label.
                    case nameof(Axis.VelocityUnit):
                        UpdateMoveActionText();
                        break;
                }
            };

            AxisUiControlModeManager.PropertyChanged += (s, e) =>
            {
                // Switching between velocity and torque changes the header, the unit, the
                // increment shown in the tooltips and the validation rule that gates the start
                // button.
                if (e.PropertyName == nameof(IAxisUiControlModeManager.SelectedSimpleControlModeVal))
                {
                    UpdateMoveActionText();
                    RaisePropertyChanged(nameof(IncreaseToolTip));
                    RaisePropertyChanged(nameof(DecreaseToolTip));
                    RaisePropertyChanged(nameof(IsStartButtonEnabled));
                }
            };

            // These assignments replace the "1" field defaults with the increments stored in the
            // app settings. They go through the setters, so the rules registered below have not
            // been added yet when ValidateCaller runs here.
            VelocityIncrementInput = App.SettingsManager.Settings.VelIncrement.ToPureDigits();
            TorqueIncrementInput = App.SettingsManager.Settings.TorIncrement.ToPureDigits();

            // With an offline configuration both the move controls and the resolution input are
            // hidden.
            IsMoveAxisVisible = !_configuration.IsAxelOffline;
            IsResolutionVisible = !_configuration.IsAxelOffline;

            // Each FeedbackUI setting is handed to BindSetting together with the names of this
            // class's text property and parsed-value property for that setting.
            BindSetting(FeedbackUI.Resolution, nameof(ResolutionInput), nameof(ResolutionInputVal));
            BindSetting(FeedbackUI.Numerator, nameof(NumeratorInput), nameof(NumeratorInputVal));
            BindSetting(FeedbackUI.Denominator, nameof(DenominatorInput), nameof(DenominatorInputVal));
            BindSetting(FeedbackUI.PosToVelRatio, nameof(PosToVelRatioInput), nameof(PosToVelRatioInputVal));
            BindSetting(FeedbackUI.ModuloValue, nameof(ModuloValueInput), nameof(ModuloValueInputVal));
            BindSetting(FeedbackUI.ActualPositionOffsetForRestore, nameof(PositionOffsetInput), nameof(PositionOffsetInputVal));

            FeedbackUI.ActualPositionOffsetForRestore.ConfigChanged += (s, e) =>
            {
                // When the configured offset changes, the config and the input are both set to the
                // new config value, so the text box follows the stored offset.
                FeedbackUI.ActualPositionOffsetForRestore.SetConfigAndInput(FeedbackUI.ActualPositionOffsetForRestore.ConfigValue);
            };

            FeedbackUI.EnableModulo.ConfigChanged += (s, e) =>
            {
                // If modulo is turned off while the modulo text is invalid, the text reverts. A
                // hidden invalid field would otherwise keep IsStartButtonEnabled false, because
                // that check includes the ModuloValueInput rule.
                if (!FeedbackUI.EnableModulo.ConfigValue && !Validator.GetResult(nameof(ModuloValueInput)).IsValid)
                {
                    FeedbackUI.ModuloValue.RevertTextInput();
                }
            };

            // Velocity only has to parse; its sign picks the jog direction and zero stops the jog.
            Validator.AddRule(nameof(VelocityInput), () => RuleResultHelper.AssertNotNull(VelocityInputVal));

            // Torque is a percentage with both limits included: "100" and "-100" pass, "100.5"
            // fails.
            Validator.AddRule(nameof(TorqueInput),
                () => RuleResultHelper.AssertBetween_andNotNull(TorqueInputVal, -100, 100, IncludeLimit.MinAndMax));

            // The velocity increment must be strictly above zero and has no upper bound, so "0"
            // fails and "0.01" passes.
            Validator.AddRule(nameof(VelocityIncrementInput),
                () => RuleResultHelper.AssertBetween_andNotNull(VelocityIncrementInputVal, 0, null, IncludeLimit.None));

            // The torque increment is strictly between 0 and 100, so both "0" and "100" fail.
            Validator.AddRule(nameof(TorqueIncrementInput),
                () => RuleResultHelper.AssertBetween_andNotNull(TorqueIncrementInputVal, 0, 100, IncludeLimit.None));

            FeedbackUI.UnitConversion.PropertyChanged += (s, e) =>
            {
                // Turning unit conversion on or off switches CountPerDistance between "1" and the
                // computed ratio.
                RaisePropertyChanged(nameof(CountPerDistance));
            };

            FeedbackUI.SaveAndRestoreActualPositionOffset.ConfigChanged += (s, e) =>
            {
                // Same revert as for modulo: turning off save-and-restore while the offset text is
                // invalid puts back the previous text.
                if (!FeedbackUI.SaveAndRestoreActualPositionOffset.ConfigValue &&
                    !Validator.GetResult(nameof(PositionOffsetInput)).IsValid)
                {
                    FeedbackUI.ActualPositionOffsetForRestore.RevertTextInput();
                }
            };
        }


        /// <summary>
        /// Sets the amplitude header and unit for the selected mode. Torque mode shows a percent
        /// sign; every other mode shows the axis velocity unit.
        /// </summary>
        private void UpdateMoveActionText()
        {
            if (AxisUiControlModeManager.IsTorqueModeSelected)
            {
                AmplitudeHeader = LAN.TORQUE_HEADER;
                AmplitudeUnit = "%";
                return;
            }

            AmplitudeHeader = LAN.VELOCITY_HEADER;
            AmplitudeUnit = Axis.VelocityUnit;
        }

        public bool IsMoveAxisVisible
        {
            get { return _isMoveAxisVisible; }
            set
            {
                if (_isMoveAxisVisible == value) return;
                _isMoveAxisVisible = value;
                RaisePropertyChanged(nameof(IsMoveAxisVisible));
            }
        }

        public bool IsResolutionVisible
        {
            get { return _isResolutionVisible; }
            set
            {
                if (_isResolutionVisible == value) return;
                _isResolutionVisible = value;
                RaisePropertyChanged(nameof(IsResolutionVisible));
            }
        }

        public string ResolutionInput
        {
            get { return _resolutionInput; }
            set
            {
                // Ordinal comparison, so only an exact text change raises a notification.
                if (string.Equals(_resolutionInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _resolutionInput = value;
                RaisePropertyChanged(nameof(ResolutionInput));
            }
        }

        public uint? ResolutionInputVal
        {
            get { return _resolutionInputVal; }

            // Private setter: only code inside this class assigns the parsed resolution.
            private set
            {
                if (Nullable.Equals(_resolutionInputVal, value))
                {
                    return;
                }

                _resolutionInputVal = value;
                RaisePropertyChanged(nameof(ResolutionInputVal));
            }
        }

        public string NumeratorInput
        {
            get { return _numeratorInput; }
            set
            {
                if (string.Equals(_numeratorInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _numeratorInput = value;
                RaisePropertyChanged(nameof(NumeratorInput));
            }
        }

        public double? NumeratorInputVal
        {
            get { return _numeratorInputVal; }

            private set
            {
                if (Nullable.Equals(_numeratorInputVal, value))
                {
                    return;
                }

                _numeratorInputVal = value;
                // The numerator is one operand of CountPerDistance, so that property is refreshed
                // too.
                RaisePropertyChanged(nameof(CountPerDistance));
                RaisePropertyChanged(nameof(NumeratorInputVal));
            }
        }

        public string DenominatorInput
        {
            get { return _denominatorInput; }
            set
            {
                if (string.Equals(_denominatorInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _denominatorInput = value;
                RaisePropertyChanged(nameof(DenominatorInput));
            }
        }

        public double? DenominatorInputVal
        {
            get { return _denominatorInputVal; }

            private set
            {
                if (Nullable.Equals(_denominatorInputVal, value))
                {
                    return;
                }

                _denominatorInputVal = value;
                // The denominator is the divisor of CountPerDistance, so that property is
                // refreshed too.
                RaisePropertyChanged(nameof(CountPerDistance));
                RaisePropertyChanged(nameof(DenominatorInputVal));
            }
        }
        
        public string PosToVelRatioInput
        {
            get { return _posToVelRatioInput; }
            set
            {
                if (string.Equals(_posToVelRatioInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _posToVelRatioInput = value;
                RaisePropertyChanged(nameof(PosToVelRatioInput));
            }
        }

        public double? PosToVelRatioInputVal
        {
            get { return _posToVelRatioInputVal; }

            private set
            {
                if (Nullable.Equals(_posToVelRatioInputVal, value))
                {
                    return;
                }

                _posToVelRatioInputVal = value;
                RaisePropertyChanged(nameof(PosToVelRatioInputVal));
            }
        }

        public string ModuloValueInput
        {
            get { return _moduloValueInput; }
            set
            {
                if (string.Equals(_moduloValueInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _moduloValueInput = value;
                RaisePropertyChanged(nameof(ModuloValueInput));
            }
        }

        public double? ModuloValueInputVal
        {
            get { return _moduloValueInputVal; }

            private set
            {
                if (Nullable.Equals(_moduloValueInputVal, value))
                {
                    return;
                }

                _moduloValueInputVal = value;
                RaisePropertyChanged(nameof(ModuloValueInputVal));
            }
        }

        public string PositionOffsetInput
        {
            get { return _positionOffsetInput; }
            set
            {
                if (string.Equals(_positionOffsetInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _positionOffsetInput = value;
                RaisePropertyChanged(nameof(PositionOffsetInput));
            }
        }

        public double? PositionOffsetInputVal
        {
            get { return _positionOffsetInputVal; }

            private set
            {
                if (Nullable.Equals(_positionOffsetInputVal, value))
                {
                    return;
                }

                _positionOffsetInputVal = value;
                RaisePropertyChanged(nameof(PositionOffsetInputVal));
            }
        }

        /// <summary>
        /// Computed on each read. Unit conversion off gives "1". Otherwise the result is numerator
        /// divided by denominator; for example 10000 and 10 give "1000". The result is empty while
        /// either value is missing. The division is in double, so a zero denominator yields
        /// infinity or NaN text instead of throwing.
        /// </summary>
        public string CountPerDistance
        {
            get
            {
                if (FeedbackUI.UnitConversion.ConfigValue == false) return "1";
                if (NumeratorInputVal != null && DenominatorInputVal != null)
                    return (NumeratorInputVal.Value / DenominatorInputVal.Value).ToString();
                return string.Empty;
            }
        }


        public string VelocityInput
        {
            get { return _velocityInput; }
            set
            {
                if (string.Equals(_velocityInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _velocityInput = value;
                // VelocityInputVal has no field of its own and is parsed from this text on every
                // read, so its change is announced here. Validator.ValidateCaller runs after the
                // notifications.
                RaisePropertyChanged(nameof(VelocityInputVal));
                RaisePropertyChanged(nameof(VelocityInput));
                Validator.ValidateCaller();
            }
        }

        public double? VelocityInputVal
        {
            // The commands call GetValueOrDefault on this value, which turns text that fails to
            // parse into 0.
            get { return VelocityInput.ToDouble(); }
        }

        public string TorqueInput
        {
            get { return _torqueInput; }
            set
            {
                if (string.Equals(_torqueInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _torqueInput = value;
                // TorqueInputVal is parsed from this text on every read, so its change is
                // announced here.
                RaisePropertyChanged(nameof(TorqueInputVal));
                RaisePropertyChanged(nameof(TorqueInput));
                Validator.ValidateCaller();
            }
        }

        public double? TorqueInputVal
        {
            get { return TorqueInput.ToDouble(); }
        }

        public string VelocityIncrementInput
        {
            get { return _velocityIncrement; }
            set
            {
                if (string.Equals(_velocityIncrement, value, StringComparison.Ordinal))
                {
                    return;
                }

                _velocityIncrement = value;
                RaisePropertyChanged(nameof(VelocityIncrementInputVal));
                // The tooltips show the increment amount, so changing it refreshes both of them.
                RaisePropertyChanged(nameof(IncreaseToolTip));
                RaisePropertyChanged(nameof(DecreaseToolTip));
                RaisePropertyChanged(nameof(VelocityIncrementInput));
                Validator.ValidateCaller();
            }
        }

        public double? VelocityIncrementInputVal
        {
            get { return VelocityIncrementInput.ToDouble(); }
        }

        public string TorqueIncrementInput
        {
            get { return _torqueIncrement; }
            set
            {
                if (string.Equals(_torqueIncrement, value, StringComparison.Ordinal))
                {
                    return;
                }

                _torqueIncrement = value;
                RaisePropertyChanged(nameof(TorqueIncrementInputVal));
                // The torque increment feeds the same tooltips as the velocity increment.
                RaisePropertyChanged(nameof(IncreaseToolTip));
                RaisePropertyChanged(nameof(DecreaseToolTip));
                RaisePropertyChanged(nameof(TorqueIncrementInput));
                Validator.ValidateCaller();
            }
        }

        public double? TorqueIncrementInputVal
        {
            get { return TorqueIncrementInput.ToDouble(); }
        }
        public string AmplitudeHeader
        {
            get { return _amplitudeHeader; }
            set
            {
                if (string.Equals(_amplitudeHeader, value, StringComparison.Ordinal))
                {
                    return;
                }

                _amplitudeHeader = value;
                RaisePropertyChanged(nameof(AmplitudeHeader));
            }
        }

        public string AmplitudeUnit
        {
            get { return _amplitudeUnit; }
            set
            {
                if (string.Equals(_amplitudeUnit, value, StringComparison.Ordinal))
                {
                    return;
                }

                _amplitudeUnit = value;
                RaisePropertyChanged(nameof(AmplitudeUnit));
            }
        }

        private bool _isMoveAxisVisible;
        private bool _isResolutionVisible;

        private string _resolutionInput;
        private uint? _resolutionInputVal;
        private string _numeratorInput;
        private double? _numeratorInputVal;
        private string _denominatorInput;
        private double? _denominatorInputVal;
        private string _posToVelRatioInput;
        private double? _posToVelRatioInputVal;
        private string _moduloValueInput;
        private double? _moduloValueInputVal;
        private string _positionOffsetInput;
        private double? _positionOffsetInputVal;

        /// <summary>
        /// The move amplitudes start at 1. The constructor replaces both increment defaults with
        /// the values from the app settings.
        /// </summary>
        private string _velocityInput = "1";
        private string _torqueInput = "1";
        private string _velocityIncrement = "1";
        private string _torqueIncrement = "1";
        private string _amplitudeHeader;
        private string _amplitudeUnit;

        /// <summary>
        /// Gets the increase command.
        /// </summary>
        /// <value>
        /// The increas command.
        /// </value>
        public RelayCommand IncreasCommand
        {
            get
            {
                // The command is created on first access and cached in its field. Because the
                // async lambda is passed where an action is expected, it is not awaited;
                // StopThenRun therefore catches its own failures.
                return _increasCommand ?? (_increasCommand = new RelayCommand(
                    async () =>
                    {
                        // A missing amplitude or increment counts as 0. For example, in velocity
                        // mode with an empty velocity field and increment 5, the new velocity is
                        // 5.
                        var input = AxisUiControlModeManager.IsTorqueModeSelected
                            ? TorqueInputVal.GetValueOrDefault()
                            : VelocityInputVal.GetValueOrDefault();
                        input += AxisUiControlModeManager.IsTorqueModeSelected
                            ? TorqueIncrementInputVal.GetValueOrDefault()
                            : VelocityIncrementInputVal.GetValueOrDefault();
                        if (AxisUiControlModeManager.IsTorqueModeSelected)
                        {
                            // Torque is clamped at 100: a torque of 95 with increment 10 gives
                            // 105, which is written as "100". Velocity has no upper clamp.
                            TorqueInput = input <= 100 ? input.ToPureDigits() : "100";
                        }
                        else
                        {
                            VelocityInput = input.ToPureDigits();
                        }

                        // A running motion is restarted so that it uses the new amplitude. When
                        // the axis is stopped, only the text changes.
                        if (Axis.IsRunning)
                        {
                            await StopThenRun();
                        }
                }));
            }
        }

        private RelayCommand _increasCommand;

        /// <summary>
        /// Gets the decrease command.
        /// </summary>
        /// <value>
        /// The decrease command.
        /// </value>
        public RelayCommand DecreaseCommand
        {
            get
            {
                // Mirror of IncreasCommand, also lazily created. Velocity may pass below zero: 1
                // minus an increment of 3 gives -2, which RunJog reads as a backward jog at 2.
                return _decreaseCommand ?? (_decreaseCommand = new RelayCommand(
                    async () =>
                    {
                        var input = AxisUiControlModeManager.IsTorqueModeSelected
                            ? TorqueInputVal.GetValueOrDefault()
                            : VelocityInputVal.GetValueOrDefault();
                        input -= AxisUiControlModeManager.IsTorqueModeSelected
                            ? TorqueIncrementInputVal.GetValueOrDefault()
                            : VelocityIncrementInputVal.GetValueOrDefault();
                        if (AxisUiControlModeManager.IsTorqueModeSelected)
                        {
                            // Torque is clamped at -100: -95 minus 10 gives -105, which is written
                            // as "-100".
                            TorqueInput = input >= -100 ? input.ToPureDigits() : "-100";
                        }
                        else
                        {
                            VelocityInput = input.ToPureDigits();
                        }

                        if (Axis.IsRunning)
                        {
                            await StopThenRun();
                        }
                }));
            }
        }

        private RelayCommand _decreaseCommand;

        /// <summary>
        /// Gets the increase tool tip.
        /// </summary>
        /// <value>
        /// The increase tool tip.
        /// </value>
        public string IncreaseToolTip
        {
            get
            {
                // A null amount becomes an empty string through Nullable ToString, so the tooltip
                // then shows only the sign and the hint.
                return "+" + GetAmount() + Environment.NewLine + LAN.RIGHT_CLICK_TO_CHANGE_INCREMENT_AMOUNT;
            }
        }

        /// <summary>
        /// Gets the decrease tool tip.
        /// </summary>
        /// <value>
        /// The decrease tool tip.
        /// </value>
        public string DecreaseToolTip
        {
            get
            {
                return "-" + GetAmount() + Environment.NewLine + LAN.RIGHT_CLICK_TO_CHANGE_DECREMENT_AMOUNT;
            }
        }

        private string GetAmount()
        {
            // The choice depends on the subsystem's torque access, not on the mode currently
            // selected in the UI.
            if (!_subsystemInfo.Access.IsTorqueEnabled())
            {
                return VelocityIncrementInputVal.ToString();
            }

            return TorqueIncrementInputVal.ToString();
        }

        /// <summary>
        /// Gets a value indicating whether [is increments ok enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is increments ok enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsIncrementOKEnabled
        {
            get
            {
                // Both increment rules must pass for the increment dialog to be accepted,
                // whichever mode is selected.
                return Validator.GetResult(nameof(VelocityIncrementInput)).IsValid 
                    && Validator.GetResult(nameof(TorqueIncrementInput)).IsValid;
            }
        }

        /// <summary>
        /// Gets the start command.
        /// </summary>
        /// <value>
        /// The start command.
        /// </value>
        public RelayCommand StartCommand
        {
            get
            {
                // A single button both starts and stops. KsException failures show their
                // translated error text, while any other exception shows a generic message; both
                // are logged.
                return _startCommand ?? (_startCommand = new RelayCommand(async () => 
                {
                    try
                    {
                        // This check includes direct torque as well as running, so a torque being
                        // applied counts as active motion and a click stops it.
                        if (Axis.IsRunningOrDirectTorque)
                        {
                            await StopActions();
                        }
                        else
                        {
                            await StartRunAxis();
                        }
                    }
                    catch (KsException ks)
                    {
                        _logger.Error(ks.ToString());
                        KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED + " " + ks.Error.ToTranslationWithOriginalValue());
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e.ToString());
                        KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                    }
                }));
            }
        }

        private RelayCommand _startCommand;

        /// <summary>
        /// Passed by reference to AxisDownloader.AskForDownload, so any choice stored there carries
        /// over to later starts.
        /// </summary>
        private bool? _isAutoDownloadEnabled;

        private async Task StartRunAxis()
        {
            // The download prompt appears only when the axis settings differ from what the
            // downloader holds.
            if (_axisDownloader.IsDiff)
            {
                if (AxisDownloader.AskForDownload(ref _isAutoDownloadEnabled, _askForDownloadForActionService))
                {
                    await _axisDownloader.DownloadSettings(DialogueOption.PopupErrors);
                }
            }
            // If the control mode switch is declined, the method returns before the axis is
            // powered or moved.
            if (
                !await
                    _controlModeSwitcher.AskToSwitchControlModeIfNecessary(McControlMode.modeMasterIntPos, McControlMode.modeMasterIntVel,
                        McControlMode.modeDirectTor, AxisUiControlModeManager.SelectedSimpleControlModeVal, Axis))
            {
                return;
            }

            // The axis must be powered before a jog or torque command is issued.
            await Axis.PowerAsyncWithHitTestDisabled(true, true, true, _mainWindow);
            switch (AxisUiControlModeManager.SelectedSimpleControlModeVal)
            {
                // Position and velocity modes both move by jogging at the entered velocity.
                case SimpleControlMode.Position:
                case SimpleControlMode.Velocity:
                    RunJog();
                    break;

                case SimpleControlMode.Torque:
                    RunTorque();
                    break;

                default:
                    throw new Exception();
            }
        }

        private async Task StopActions()
        {
            // Returns early when nothing is running, so calling it again is harmless.
            if (!Axis.IsRunningOrDirectTorque)
            {
                return;
            }

            // The same control-mode confirmation runs before stopping. If it is declined, the axis
            // keeps moving.
            if (
                !await
                    _controlModeSwitcher.AskToSwitchControlModeIfNecessary(McControlMode.modeMasterIntPos, McControlMode.modeMasterIntVel,
                        McControlMode.modeDirectTor, AxisUiControlModeManager.SelectedSimpleControlModeVal, Axis))
            {
                return;
            }

            switch (AxisUiControlModeManager.SelectedSimpleControlModeVal)
            {
                case SimpleControlMode.Position:
                case SimpleControlMode.Velocity:
                    StopJog();
                    break;

                case SimpleControlMode.Torque:
                    StopTorque();
                    break;

                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Applies a new amplitude to a running motion in three steps: stop it, wait until the axis
        /// reports stopped, then start again with the current inputs. Failures are caught here
        /// because the increase and decrease commands that call it have no handlers of their own.
        /// </summary>
        private async Task StopThenRun()
        {
            try
            {
                await StopActions();
                await Axis.WaitForStop(false, _mainWindow);
                await StartRunAxis();
            }
            catch (KsException ks)
            {
                _logger.Error(ks.ToString());
                KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED + " " + ks.Error.ToTranslationWithOriginalValue());
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
            }
        }

        public bool IsStartButtonEnabled
        {
            get
            {
                // Only the amplitude rule of the selected mode counts: the torque rule in torque
                // mode, the velocity rule otherwise.
                var buttonCanBeEnabled = AxisUiControlModeManager.IsTorqueModeSelected
                    ? Validator.GetResult(nameof(TorqueInput)).IsValid
                    : Validator.GetResult(nameof(VelocityInput)).IsValid;
                // The feedback settings must be valid, the selected mode supported and the axis
                // powered. The resolution and position offset rules do not gate the button.
                return
                    Validator.GetResult(nameof(NumeratorInput)).IsValid
                    && Validator.GetResult(nameof(DenominatorInput)).IsValid
                    && Validator.GetResult(nameof(PosToVelRatioInput)).IsValid
                    && Validator.GetResult(nameof(ModuloValueInput)).IsValid
                    && AxisUiControlModeManager.IsSelectedModeSupported && Axis.PowerOn
                    && buttonCanBeEnabled;
            }
        }

        private void StopJog()
        {
            // Deceleration and jerk are the axis defaults evaluated at the default velocity, not
            // at the jog velocity. The mcAborting buffer mode makes the halt replace the current
            // motion.
            var defaultVelocity = DefaultMotionParameters.GetDefaultVelocity(Axis);
            Axis.Halt(DefaultMotionParameters.GetDefaultDeceleration(Axis, defaultVelocity),
                DefaultMotionParameters.GetDefaultJerk(Axis, defaultVelocity), McBufferMode.mcAborting);
        }

        private void RunJog()
        {
            // The sign of the velocity gives the direction, e.g. -3 jogs backward at 3, and a
            // velocity of 0 stops the jog. The ramps are the axis defaults at that velocity.
            var velocity = Math.Abs(VelocityInputVal.Value);
            if (velocity == 0)
            {
                StopJog();
                return;
            }

            // VelocityInputVal.Value requires a parsed velocity. The start path only runs when the
            // VelocityInput not-null rule passes, and the increase and decrease commands always
            // write parseable text.
            Axis.Jog(velocity, DefaultMotionParameters.GetDefaultAcceleration(Axis, velocity),
                DefaultMotionParameters.GetDefaultDeceleration(Axis, velocity), DefaultMotionParameters.GetDefaultJerk(Axis, velocity),
                VelocityInputVal.Value > 0 ? McDirection.mcPositiveDirection : McDirection.mcNegativeDirection);
        }

        private void RunTorque()
        {
            // The percentage validated as -100 to 100 is written straight to the live torque
            // target.
            Axis.Live.TargetTorque = TorqueInputVal.Value;
        }

        private void StopTorque()
        {
            // Torque is stopped by writing a zero target rather than by a halt command.
            Axis.Live.TargetTorque = 0.0;
        }

        /// <summary>
        /// Refreshes the two properties that read validation results, so buttons bound to them
        /// re-evaluate whenever validation changes.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsIncrementOKEnabled));
            RaisePropertyChanged(nameof(IsStartButtonEnabled));
        }
    }
}
