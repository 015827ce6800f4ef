/*
 * Runs a tuning panel that moves one axis in one of two ways: jogging at a typed velocity, or
 * holding a typed target torque. It also keeps numerator, denominator and position-to-velocity
 * inputs bound to settings on FeedbackUI. Typed values are stored as strings, parsed on demand
 * into nullable doubles, and checked by rules registered on the inherited Validator. The
 * constructor subscribes to the axis and the control-mode manager, so a power change or mode
 * change refreshes the labels, the tooltips and whether Start is allowed. The Start, increase and
 * decrease commands share StartRunAxis and StopActions, which branch on the selected simple
 * control mode.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using KsLanguage;
using KsTuning.Properties;
using log4net;
using MvvmValidation;
using System;
using System.Reflection;
using System.Threading.Tasks;
namespace KsTuning.ViewModel
{
    /// <summary>
    /// Validation state for every text input lives in the inherited Validator.
    /// RaiseValidationDepedentPropertiesChanged at the end re-raises the two properties computed
    /// from it.
    /// </summary>
    public class FeedbackVM : ValidatableViewModelBase
    {
        
        /// <summary>
        /// Read only by getAmount, where its Torque flag chooses which increment the tooltips show.
        /// </summary>
        private ISubsystemInfo _subsystemInfo;
        private FeedbackUI _feedbackUI;
        public FeedbackUI FeedbackUI
        {
            get
            {
                return _feedbackUI;
            }
            private set
            {
                if (object.Equals(_feedbackUI, value)) return;
                _feedbackUI = value;
                RaisePropertyChanged(() => this.FeedbackUI);
            }
        }

        /// <summary>
        /// One logger for the type, written to by both catch blocks that show ACTION_FAILED.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IAxisModel _axis;
        public IAxisModel Axis
        {
            get
            {
                return _axis;
            }
            private set
            {
                if (object.Equals(_axis, value)) return;
                _axis = value;
                // IsStartButtonEnabled reads Axis.PowerOn, so a new axis must re-raise it too.
                RaisePropertyChanged(() => this.IsStartButtonEnabled);
                RaisePropertyChanged(() => this.Axis);
            }
        }

        private IAxisUiControlModeManager _axisUiControlModeManager;
        public IAxisUiControlModeManager AxisUiControlModeManager
        {
            get
            {
                return _axisUiControlModeManager;
            }
            set
            {
                if (object.Equals(_axisUiControlModeManager, value)) return;
                _axisUiControlModeManager = value;
                // IsStartButtonEnabled reads IsTorqueModeSelected and IsSelectedModeSupported from
                // the manager, so replacing the manager changes its result.
                RaisePropertyChanged(() => this.IsStartButtonEnabled);
                RaisePropertyChanged(() => this.AxisUiControlModeManager);
            }
        }

        private IAxisDownloader _axisDownloader;

        public FeedbackVM(FeedbackUI feedbackUI,
                          IAxisModel axis,
                          ISubsystemInfo subsystemInfo,
                          IAxisUiControlModeManager uiControlModeManager,
                          IAxisDownloader axisDownloader)
        {
            // FeedbackUI and AxisUiControlModeManager are assigned first because
            // SetUiByControlMode and the BindSetting calls below read them.
            FeedbackUI = feedbackUI;
            Axis = axis;
            _subsystemInfo = subsystemInfo;
            AxisUiControlModeManager = uiControlModeManager;
            _axisDownloader = axisDownloader;

            // Sets the initial header and unit. The handler subscribed below reacts only to later
            // mode changes.
            SetUiByControlMode();


            // Power state is one of the Start conditions, so only a PowerOn change re-raises
            // IsStartButtonEnabled; other axis properties are ignored.
            axis.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(axis.PowerOn))
                    RaisePropertyChanged(() => this.IsStartButtonEnabled);
            };

            // A new simple control mode swaps the amplitude labels and re-raises the tooltips. It
            // also re-checks Start, whose amplitude rule depends on whether torque mode is
            // selected.
            AxisUiControlModeManager.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(AxisUiControlModeManager.SelectedSimpleControlModeVal))
                {
                    SetUiByControlMode();
                    RaisePropertyChanged(() => this.IncreaseToolTip);
                    RaisePropertyChanged(() => this.DecreaseToolTip);
                    RaisePropertyChanged(() => this.IsStartButtonEnabled);
                }
            };

            // Increment amounts start from the saved user settings. They are converted to text so
            // they pass through the same setters and notifications as typed input.
            VelocityIncrementInput = Settings.Default.velIncrement.ToString();
            TorqueIncrementInput = Settings.Default.torIncrement.ToString();
            // The move-axis controls are hidden when AppConfig.IsAxelOffline is set.
            IsMoveAxisVisible = !AppConfig.IsAxelOffline;

            // Each feedback value is passed to the inherited BindSetting together with its text
            // property and its parsed-value property.
            BindSetting(FeedbackUI.Numerator, () => this.NumeratorInput, () => this.NumeratorInputVal);
            BindSetting(FeedbackUI.Denominator, () => this.DenominatorInput, () => this.DenominatorInputVal);
            BindSetting(FeedbackUI.PosToVelRatio, () => this.PosToVelRatioInput, () => this.PosToVelRatioInputVal);

            // Velocity only has to parse. Torque must lie in -100..100 with both limits included.
            // The velocity increment must be above 0 with no upper limit (null). The torque
            // increment must lie between 0 and 100 with neither limit included, so "100" fails and
            // "99.5" passes.
            Validator.AddRule(() => this.VelocityInput, () => { return this.VelocityInputVal.AssertNotNull(); });
            Validator.AddRule(() => this.TorqueInput, () => { return this.TorqueInputVal.AssertBetween_andNotNull(-100, 100, IncludeLimit.Both); });
            Validator.AddRule(() => this.VelocityIncrementInput, () => { return this.VelocityIncrementInputVal.AssertBetween_andNotNull(0, null, IncludeLimit.None); });
            Validator.AddRule(() => this.TorqueIncrementInput, () => { return this.TorqueIncrementInputVal.AssertBetween_andNotNull(0, 100, IncludeLimit.None); });

        }

        /// <summary>
        /// Only torque mode gets the percent unit. Every other mode, position included, uses the
        /// velocity header and the per-second user unit.
        /// </summary>
        private void SetUiByControlMode()
        {
            if(AxisUiControlModeManager.IsTorqueModeSelected)
            {
                AmplitudeHeader = LAN.TORQUE_HEADER;
                AmplitudeUnit = "%";
            }
            else
            {
                AmplitudeHeader = LAN.VELOCITY_HEADER;
                AmplitudeUnit = LAN.USER_UNIT_SECOND;
            }
        }

        private bool _isMoveAxisVisible;
        public bool IsMoveAxisVisible
        {
            get
            {
                return _isMoveAxisVisible;
            }
            set
            {
                if (_isMoveAxisVisible == value) return;
                _isMoveAxisVisible = value;
                RaisePropertyChanged(() => this.IsMoveAxisVisible);
            }
        }

        private string _numeratorInput;
        public string NumeratorInput
        {
            get
            {
                return _numeratorInput;
            }
            set
            {
                if (String.Equals(_numeratorInput, value, StringComparison.Ordinal)) return;
                _numeratorInput = value;
                RaisePropertyChanged(() => this.NumeratorInput);
            }
        }

        /// <summary>
        /// Besides its own notification, a change re-raises CountPerDistance, which divides this
        /// value by the denominator.
        /// </summary>
        private double? _numeratorInputVal;

        public double? NumeratorInputVal
        {
            get
            {
                return _numeratorInputVal;
            }
            private set
            {
                if (Nullable.Equals(_numeratorInputVal, value)) return;
                _numeratorInputVal = value;
                RaisePropertyChanged(() => this.CountPerDistance);
                RaisePropertyChanged(() => this.NumeratorInputVal);
            }
        }

        private string _denominatorInput;
        public string DenominatorInput
        {
            get
            {
                return _denominatorInput;
            }
            set
            {
                if (String.Equals(_denominatorInput, value, StringComparison.Ordinal)) return;
                _denominatorInput = value;
                RaisePropertyChanged(() => this.DenominatorInput);
            }
        }

        private double? _denominatorInputVal;

        public double? DenominatorInputVal
        {
            get
            {
                return _denominatorInputVal;
            }
            private set
            {
                if (Nullable.Equals(_denominatorInputVal, value)) return;
                _denominatorInputVal = value;
                RaisePropertyChanged(() => this.CountPerDistance);
                RaisePropertyChanged(() => this.DenominatorInputVal);
            }
        }

        private string _posToVelRatioInput;
        public string PosToVelRatioInput
        {
            get
            {
                return _posToVelRatioInput;
            }
            set
            {
                if (String.Equals(_posToVelRatioInput, value, StringComparison.Ordinal)) return;
                _posToVelRatioInput = value;
                RaisePropertyChanged(() => this.PosToVelRatioInput);
            }
        }

        private double? _posToVelRatioInputVal;

        public double? PosToVelRatioInputVal
        {
            get
            {
                return _posToVelRatioInputVal;
            }
            private set
            {
                if (Nullable.Equals(_posToVelRatioInputVal, value)) return;
                _posToVelRatioInputVal = value;
                RaisePropertyChanged(() => this.PosToVelRatioInputVal);
            }
        }

        /// <summary>
        /// Empty unless both values parsed. For example, numerator 10000 and denominator 4 give
        /// "2500".
        /// </summary>
        public string CountPerDistance
        {
            get
            {
                if (NumeratorInputVal.HasValue)
                    if (DenominatorInputVal.HasValue)
                        return (NumeratorInputVal.Value / DenominatorInputVal.Value).ToString();
                return String.Empty;
            }
        }

        /// <summary>
        /// Velocity and torque both start as "1", so the first Start has a value to run with.
        /// </summary>
        private String _velocityInput = "1";
        public string VelocityInput
        {
            get
            {
                return _velocityInput;
            }
            set
            {
                if (String.Equals(_velocityInput, value, StringComparison.Ordinal)) return;
                _velocityInput = value;

                // VelocityInputVal is computed from this text, so it is raised here as well.
                // ValidateCaller then re-runs the rule the constructor registered for this
                // property.
                RaisePropertyChanged(() => this.VelocityInputVal);
                RaisePropertyChanged(() => this.VelocityInput);
                Validator.ValidateCaller(() => this.VelocityInput);
            }
        }

        /// <summary>
        /// Parsed again on every read. A null result is what the not-null rule rejects.
        /// </summary>
        public Double? VelocityInputVal => StringExtensions.ToDouble(VelocityInput);


        private string _torqueInput = "1";
        public string TorqueInput
        {
            get
            {
                return _torqueInput;
            }
            set
            {
                if (String.Equals(_torqueInput, value, StringComparison.Ordinal)) return;
                _torqueInput = value;

                RaisePropertyChanged(() => this.TorqueInputVal);
                RaisePropertyChanged(() => this.TorqueInput);
                Validator.ValidateCaller(() => this.TorqueInput);
            }
        }

        public Double? TorqueInputVal => StringExtensions.ToDouble(TorqueInput);


        private String _velocityIncrement = "1";
        public string VelocityIncrementInput
        {
            get
            {
                return _velocityIncrement;
            }
            set
            {
                if (String.Equals(_velocityIncrement, value, StringComparison.Ordinal)) return;
                _velocityIncrement = value;

                // The tooltips print the increment, so a new increment re-raises them alongside
                // the parsed value.
                RaisePropertyChanged(() => this.VelocityIncrementInputVal);
                RaisePropertyChanged(() => this.IncreaseToolTip);
                RaisePropertyChanged(() => this.DecreaseToolTip);
                RaisePropertyChanged(() => this.VelocityIncrementInput);
                Validator.ValidateCaller(() => this.VelocityIncrementInput);
            }
        }

        public Double? VelocityIncrementInputVal => StringExtensions.ToDouble(VelocityIncrementInput);


        private String _torqueIncrement = "1";
        public string TorqueIncrementInput
        {
            get
            {
                return _torqueIncrement;
            }
            set
            {
                if (String.Equals(_torqueIncrement, value, StringComparison.Ordinal)) return;
                _torqueIncrement = value;

                RaisePropertyChanged(() => this.TorqueIncrementInputVal);
                RaisePropertyChanged(() => this.IncreaseToolTip);
                RaisePropertyChanged(() => this.DecreaseToolTip);
                RaisePropertyChanged(() => this.TorqueIncrementInput);
                Validator.ValidateCaller(() => this.TorqueIncrementInput);
            }
        }

        public Double? TorqueIncrementInputVal => StringExtensions.ToDouble(TorqueIncrementInput);

        private string _amplitudeHeader;
        public string AmplitudeHeader
        {
            get
            {
                return _amplitudeHeader;
            }
            set
            {
                if (String.Equals(_amplitudeHeader, value, StringComparison.Ordinal)) return;
                _amplitudeHeader = value;
                RaisePropertyChanged(() => AmplitudeHeader);
            }
        }

        private string _amplitudeUnit;
        public string AmplitudeUnit
        {
            get
            {
                return _amplitudeUnit;
            }
            set
            {
                if (String.Equals(_amplitudeUnit, value, StringComparison.Ordinal)) return;
                _amplitudeUnit = value;
                RaisePropertyChanged(() => AmplitudeUnit);
            }
        }

        /// <summary>
        /// Adds the increment to the amplitude of the selected mode. For example, torque "95" plus
        /// increment "10" gives 105, which is capped to "100"; velocity has no cap. A current value
        /// or increment that does not parse counts as 0. The result is written through the property
        /// setter, so it is validated and announced. If the axis is running, StopThenRun restarts
        /// it with the new value; otherwise the value waits for Start.
        /// </summary>
        private RelayCommand _increasCommand;

        /// <summary>
        /// Gets the IncreasCommand.
        /// </summary>
        public RelayCommand IncreasCommand
        {
            get
            {
                // Created on first read and cached, so every binding receives the same command
                // instance.
                return _increasCommand
                    ?? (_increasCommand = new RelayCommand(
                    async () =>
                    {
                        double value = (AxisUiControlModeManager.IsTorqueModeSelected ? TorqueInputVal : VelocityInputVal) ?? 0;
                        if (AxisUiControlModeManager.IsTorqueModeSelected)
                        {
                            value += TorqueIncrementInputVal ?? 0;
                        }
                        else
                        {
                            value += VelocityIncrementInputVal ?? 0;
                        }
                        

                        if (AxisUiControlModeManager.IsTorqueModeSelected)
                        {
                            TorqueInput = (value <= 100) ? value.ToString() : "100";
                        }
                        else
                        {
                            VelocityInput = value.ToString();
                        }
                        
                        
                        // RelayCommand takes an Action, so this lambda runs as async void.
                        // StopThenRun catches and reports its own exceptions.
                        if (Axis.IsRunning)
                            await StopThenRun();
                    }));
            }
        }
        /// <summary>
        /// Mirrors IncreasCommand with a floor instead of a cap. Torque "-95" minus "10" gives
        /// -105, stored as "-100". Velocity may go below zero, which RunJog turns into a backward
        /// jog.
        /// </summary>
        private RelayCommand _decreaseCommand;

        /// <summary>
        /// Gets the DecreaseCommand.
        /// </summary>
        public RelayCommand DecreaseCommand
        {
            get
            {
                return _decreaseCommand
                    ?? (_decreaseCommand = new RelayCommand(
                    async () =>
                    {
                        double value = (AxisUiControlModeManager.IsTorqueModeSelected ? TorqueInputVal : VelocityInputVal) ?? 0;
                        if (AxisUiControlModeManager.IsTorqueModeSelected)
                        {
                            value -= TorqueIncrementInputVal ?? 0;
                        }
                        else
                        {
                            value -= VelocityIncrementInputVal ?? 0;
                        }
                        
                        if (AxisUiControlModeManager.IsTorqueModeSelected)
                        {
                            TorqueInput = (value >= -100) ? value.ToString() : "-100";
                        }
                        else
                        {
                            VelocityInput = value.ToString();
                        }
                        
                        if (Axis.IsRunning)
                            await StopThenRun();
                    }));
            }
        }

        /// <summary>
        /// Each tooltip joins the signed increment with a localized hint on the next line.
        /// </summary>
        public string IncreaseToolTip => $"+{getAmount()}{Environment.NewLine}{LAN.RIGHT_CLICK_TO_CHANGE_INCREMENT_AMOUNT}";
        public string DecreaseToolTip => $"-{getAmount()}{Environment.NewLine}{LAN.RIGHT_CLICK_TO_CHANGE_DECREMENT_AMOUNT}";

        /// <summary>
        /// The amount follows the subsystem's Torque flag, not the selected mode. A null double
        /// prints as an empty string, so an unparsable increment shows only the sign.
        /// </summary>
        private string getAmount()
        {
            return !_subsystemInfo.Torque ? VelocityIncrementInputVal.ToString() : TorqueIncrementInputVal.ToString();
        }

        /// <summary>
        /// Both increment fields must pass validation, whichever mode is selected.
        /// </summary>
        public bool IsIncrementOKEnabled
        {
            get
            {
                return Validator.GetResult(() => this.VelocityIncrementInput).IsValid && Validator.GetResult(() => this.TorqueIncrementInput).IsValid;
            }
        }

        /// <summary>
        /// Passed by ref to AxisDownloader.AskForDownload, so whatever answer it stores carries
        /// over to later starts from this view model. It starts as null.
        /// </summary>
        private bool? _isAutoDownloadEnabled;

        private RelayCommand _startCommand;
        /// <summary>
        /// Works as a toggle: while the axis runs, it stops the current motion; otherwise it starts
        /// a run. Any exception from either path is logged and shown as ACTION_FAILED in a message
        /// box.
        /// </summary>
        public RelayCommand StartCommand
        {
            get
            {
                return _startCommand
                    ?? (_startCommand = new RelayCommand(
                    async () =>
                    {
                        try
                        {
                            if (Axis.IsRunning)
                            {
                                StopActions();
                                return;
                            }

                            await StartRunAxis();
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e.ToString());
                            KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                        }
                    }));
            }
        }

        /// <summary>
        /// If the downloader reports differences and AskForDownload agrees, settings are downloaded
        /// with errors shown as popups. The axis is then brought to the selected mode among
        /// position, velocity and torque, powered, and finally jogged or driven by torque. Each
        /// step is awaited before the next begins.
        /// </summary>
        private async Task StartRunAxis()
        {
            if (_axisDownloader.IsDiff)
                if (AxisDownloader.AskForDownload(ref _isAutoDownloadEnabled))
                    await _axisDownloader.DownlaodSettings(DownloadOption.PopupErrors);

            var modeWasSwitched = await ControlModeSwitcher.AskToSwitchControlModeIfNecessary(
                API.ControlMode.Position,
                API.ControlMode.Velocity,
                API.ControlMode.Torque,
                AxisUiControlModeManager.SelectedSimpleControlModeVal,
                Axis);

            // When the switcher returns false, the method returns before the axis is powered or
            // moved.
            if (!modeWasSwitched)
                return;

            await Axis.PowerAsyncWithHitTestDisabled(true, true, true);

            // Position and velocity both run as a velocity jog. Any other mode throws, and the
            // caller's handler reports it.
            switch (AxisUiControlModeManager.SelectedSimpleControlModeVal)
            {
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

        /// <summary>
        /// Leaving the view stops any motion. The returned task wraps an empty body and only
        /// satisfies the override's signature.
        /// </summary>
        public override Task OnHidden()
        {
            StopActions();
            return Task.Run(() => { });
        }

        /// <summary>
        /// Does nothing when the axis is idle. Otherwise it stops the motion kind for the mode
        /// selected now, so changing the mode while running picks the matching stop.
        /// </summary>
        private void StopActions()
        {
            if (!Axis.IsRunning)
                return;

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
        /// Waiting for the axis to stop keeps the new start from overlapping the old motion.
        /// Failures at any stage are logged and shown the same way as in StartCommand.
        /// </summary>
        private async Task StopThenRun()
        {
            try
            {
                StopActions();
                await Axis.WaitForStop();
                await StartRunAxis();
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
            }
        }

        /// <summary>
        /// Start requires all three feedback inputs to be valid, the selected mode to be supported,
        /// the axis to be powered, and the amplitude input for the current mode to be valid.
        /// </summary>
        public bool IsStartButtonEnabled
        {
            get
            {
                var moveValidationIsValid = AxisUiControlModeManager.IsTorqueModeSelected ?
                    Validator.GetResult(() => TorqueInput).IsValid :
                    Validator.GetResult(() => VelocityInput).IsValid;

                return Validator.GetResult(() => NumeratorInput).IsValid
                       && Validator.GetResult(() => DenominatorInput).IsValid
                       && Validator.GetResult(() => PosToVelRatioInput).IsValid
                       && AxisUiControlModeManager.IsSelectedModeSupported
                       && Axis.PowerOn && moveValidationIsValid;
            }
        }

        /// <summary>
        /// Created on the first jog from Axis.InternalOnlineAxis and reused by later jogs and by
        /// StopJog.
        /// </summary>
        private MotionJog _motionJog;
        private void RunJog()
        {
            if (_motionJog == null)
                _motionJog = new MotionJog(Axis.InternalOnlineAxis);


            // Speed comes from the absolute value and direction from the sign, so -2.5 gives speed
            // 2.5 with JogBackward set. Zero stops the jog instead of sending a zero-speed
            // command.
            var velocity = Math.Abs(VelocityInputVal.Value);
            if (velocity == 0)
            {
                StopJog();
                return;
            }

            _motionJog.Velocity = velocity;
            _motionJog.JogForward = (VelocityInputVal.Value > 0);
            _motionJog.JogBackward = VelocityInputVal.Value < 0;
            // The returned task is not awaited, so the command returns while the jog runs.
            _motionJog.RunCommandAsync();
        }

        /// <summary>
        /// If no jog was ever created there is nothing to stop. Otherwise both directions are
        /// cleared before the command is reset.
        /// </summary>
        private void StopJog()
        {
            if (_motionJog == null) return;
            _motionJog.JogForward = false;
            _motionJog.JogBackward = false;
            _motionJog.ResetCommand();
        }

        /// <summary>
        /// Writes the torque percentage, already limited to -100..100 by validation, straight to
        /// the axis's live target.
        /// </summary>
        private void RunTorque()
        {
            Axis.Live.TargetTorque = TorqueInputVal.Value;
        }

        /// <summary>
        /// Torque mode stops by setting the target back to zero.
        /// </summary>
        private void StopTorque()
        {
            Axis.Live.TargetTorque = 0;
        }

        /// <summary>
        /// Re-raises the two properties computed from validator results so bound controls refresh
        /// their enabled state.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(() => this.IsIncrementOKEnabled);
            RaisePropertyChanged(() => this.IsStartButtonEnabled);
        }
    }
}
