/*
 * Drives the PID tuning panel for one axis: it holds the gain inputs and the inputs for three test
 * motions (a position step, a relative curve move and a constant-speed jog), validates them, and
 * runs the chosen test while the scope records. Each run command switches the control mode and
 * downloads settings if the user agrees, powers the axis, starts a scope log, then moves the axis,
 * with delays controlled by its own CancellationTokenSource. Axis power or state changes, hiding
 * the view, or a second click on the same command cancel that source, and the run then stops the
 * log, halts or holds the axis, and powers it off if it is still running. The divide and multiply
 * commands scale one input and can re-run the last test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AppCore;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using KScope;
using KsLanguage;
using log4net;
using MvvmValidation;

namespace KsTuning.ViewModel
{
    /// <summary>
    /// Subclasses supply the Pid limits, the control modes and the scope variables to show for each
    /// test; everything else, including the run loops and PID field enablement, is shared here.
    /// </summary>
    public abstract class TuningVM : ValidatableViewModelBase
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Keys of the expander panels, passed to SetCurrentExpanded when a test starts and
        /// compared with CurrentExpandedForXamlBinding to decide whether PID fields may be edited.
        /// </summary>
        public const string P_CONSTANT_SPEED = "P_CONSTANT_SPEED";
        public const string P_TEST_RESPONSE = "P_TEST_RESPONSE";
        public const string P_STEP = "P_STEP";
        public const string P_CURVE = "P_CURVE";
        private ResponseTestingVM _responseTestingVM;
        private string _kpInput;
        private string _kdInput;
        private string _kaaInput;
        private string _kadInput;
        private string _kvInput;
        private string _kiInput;
        private string _reducedGainDelayInput;
        private string _reducedGainFactorInput;
        private string _integralErrorLimitInput;
        private string _feedbackDelayInput;
        private IAxisDownloader _axisDownloader;
        /// <summary>
        /// The command that ran last and the name of the bool property that says whether it may
        /// run, both set at the start of every run or stop click and read by ExecuteLastAction.
        /// </summary>
        private RelayCommand _lastAxisAction;
        private string _lastAxisActionIsEnabledProperty;
        private string _amplitudeInput;
        private bool _stepRepeat;
        private bool _stepReciprocate;
        private bool _stepReverse;
        private string _stepDwellInput;
        private bool _isStepping;
        private RelayCommand _stepCommand;
        private bool _isTCurveSelected;
        private string _distance;
        private string _acc;
        private string _dec;
        private string _jerk;
        private string _vel;
        private bool _curveRepeat;
        private bool _curveReciprocate;
        private bool _curveReverse;
        private string _curveDwellInput;
        private MotionMoveRelative _motionMove;
        private bool _isRunningCurve;
        private RelayCommand _curveCommand;
        private string _speedVel;
        private string _speedTime;
        private bool _isRunningConstantSpeed;
        private MotionJog _motionJog;
        private RelayCommand _constantSpeedCommand;
        private string _otherPidDiffOrErrorMessage;
        private string _controlModeNotSupportedMessage;
        /// <summary>
        /// Passed by ref to AxisDownloader.AskForDownload, so whatever that call stores here is
        /// kept for the next run.
        /// </summary>
        private bool? _isAutoDownloadEnabled;
        private bool _isConfiguring;
        /// <summary>
        /// Created up front so StopActions and a stop click can cancel before any test has run;
        /// each run replaces its source with a fresh one.
        /// </summary>
        private CancellationTokenSource _cancelStep = new CancellationTokenSource();
        private CancellationTokenSource _cancelCurve = new CancellationTokenSource();
        private CancellationTokenSource _cancelConstSpeed = new CancellationTokenSource();
        private RelayCommand<string> _d2Command;
        private RelayCommand<string> _d11Command;
        private RelayCommand<string> _d101Command;
        private RelayCommand<string> _m101Command;
        private RelayCommand<string> _m11Command;
        private RelayCommand<string> _m2Command;
        private bool _isCurrentControlModeSupported = true;
        private bool _isActionsPanelEnabled = true;
        private ExpanderVM _expanderViewModel;

        /// <summary>
        /// Supplies PositionLagErrorLimit, which caps the absolute step amplitude in the validation
        /// rule.
        /// </summary>
        protected abstract Pid Pid { get; }

        public abstract void ResetAllPidParams();

        /// <summary>
        /// Variables shown on the scope for each test; LogVariables is always the full set that
        /// gets recorded.
        /// </summary>
        protected abstract List<MC_LogVariable> StepVisibleVariables { get; }

        protected abstract List<MC_LogVariable> CurveAndJogVisibleVariables { get; }

        /// <summary>
        /// Modes requested from ControlModeSwitcher before a run: the step uses StepControlMode,
        /// while the curve and the jog both use CurveAndJogControlMode.
        /// </summary>
        public abstract ControlMode StepControlMode { get; }

        public abstract ControlMode CurveAndJogControlMode { get; }

        /// <summary>
        /// Wires the axis, scope and expander events, pairs each PidUI setting with its input
        /// property by name, and sets up motion defaults and rules only when the axis is already
        /// online.
        /// </summary>
        public TuningVM(PidUI pidUI, IAxisModel axis, ScopeVM scopeVM, ISubsystemInfo subsystemInfo,
            IAxisUiControlModeManager axisUiControlModeMgr, IAxisDownloader axisDownloader, IAxisDownloadUploadVM axisDownloadUploadVM)
        {
            this.PidUI = pidUI;
            SubsystemInfo = subsystemInfo;
            Axis = axis;
            ScopeVM = scopeVM;
            _axisDownloader = axisDownloader;
            AxisUiControlModeManager = axisUiControlModeMgr;
            AxisDownloadUploadVM = axisDownloadUploadVM;
            ExpanderViewModel = new ExpanderVM();
            // With the test-response panel expanded, IsPidConfigAllowed is false, so the PID
            // fields start disabled until another panel is expanded, for instance when a test
            // starts.
            ExpanderViewModel.SetCurrentExpanded(P_TEST_RESPONSE);

            Axis.PropertyChanged += AxisModel_PropertyChanged;
            // IsPidParametersEnabled and PidParametersOpacity depend on which panel is expanded,
            // so a panel change must re-notify them or the bound fields would keep stale
            // enablement.
            ExpanderViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ExpanderVM.CurrentExpandedForXamlBinding))
                {
                    RaisePropertyChanged(nameof(IsPidParametersEnabled));
                    RaisePropertyChanged(nameof(PidParametersOpacity));
                }
            };

            // The names given here must match the input properties below, since they are passed as
            // strings.
            this.BindSetting(this.PidUI.ProportionalGain, nameof(KpInput));
            this.BindSetting(this.PidUI.DerivativeGain, nameof(KdInput));
            this.BindSetting(this.PidUI.AccelerationFeedforwardGain, nameof(KaaInput));
            this.BindSetting(this.PidUI.DecelerationFeedforwardGain, nameof(KadInput));
            this.BindSetting(this.PidUI.VelocityFeedforwardGain, nameof(KvInput));
            this.BindSetting(this.PidUI.IntegralGain, nameof(KiInput));
            this.BindSetting(this.PidUI.ReducedGainDelay, nameof(ReducedGainDelayInput));
            this.BindSetting(this.PidUI.ReducedGainFactor, nameof(ReducedGainFactorInput));
            this.BindSetting(this.PidUI.IntegralErrorLimit, nameof(IntegralErrorLimitInput));
            this.BindSetting(this.PidUI.FeedbackDelay, nameof(FeedbackDelayInput));

            // Defaults come from the live axis, so motion inputs stay empty and no motion rules
            // are added when it is offline.
            if (Axis.IsOnline)
            {
                configureMotionInputParameters();
            }
        }

        /// <summary>
        /// Fills the motion inputs with defaults, then adds one validation rule per input; the
        /// setters above call ValidateCaller, so each later edit re-runs only the rule under the
        /// caller's property name.
        /// </summary>
        private void configureMotionInputParameters()
        {
            // Dwell and run times are fixed at 100, 100 and 1000 ms, inside the ranges checked
            // below; the rest come from the axis (the step distance depends on the subsystem
            // cycle).
            AmplitudeInput = Axis.GetDefaultStepDistance(SubsystemInfo.Cycle).ToString();
            StepDwellInput = "100";
            AccelerationInput = Axis.GetDefaultAcceleration().ToString();
            DecelerationInput = Axis.GetDefaultDeceleration().ToString();
            JerkInput = Axis.GetDefaultJerk().ToString();
            VelocityInput = Axis.GetDefaultVelocity().ToString();
            DistanceInput = Axis.GetDefaultDistance().ToString();
            CurveDwellInput = "100";
            SpeedVelocityInput = Axis.GetDefaultVelocity().ToString();
            SpeedRunTimeInput = "1000";

            // A missing or unparsable amplitude fails the null check first; otherwise the size of
            // the step, in either direction, must not exceed the position lag error limit.
            Validator.AddRule(nameof(AmplitudeInput),
                () =>
                {
                    if (!AmplitudeInputVal.HasValue)
                        return RuleResultHelper.AssertNotNull(AmplitudeInputVal);

                    RuleResult result = new RuleResult();

                    // For example, with a limit of 1.0 an amplitude of -1.5 fails because its
                    // absolute value 1.5 is larger, while exactly 1.0 passes.
                    if (Math.Abs(AmplitudeInputVal.Value) > Pid.PositionLagErrorLimit)
                    {
                        result.AddError(string.Format(LAN.ABS_MUST_SMALLER_THAN_LAG_LIMIT, Pid.PositionLagErrorLimit));
                    }

                    return result;
                });

            // The dwell must parse as an integer and fall in 0 to 9000 ms; the run loop adds it to
            // the 1200 ms log length.
            Validator.AddRule(nameof(StepDwellInput),
                () => RuleResultHelper.AssertBetween_andNotNull(StepDwellInputVal, 0, 9000, IncludeLimit.Lower));

            // Distance and curve dwell share the total-time check, so either field can show the
            // error when the curve would run too long.
            Validator.AddRule(nameof(DistanceInput),
                () =>
                {
                    RuleResult distanceCheckResult = RuleResultHelper.AssertNotNull(DistanceInputVal);
                    if (distanceCheckResult.HasError())
                        return distanceCheckResult;

                    return ValidateCurveTime();
                });

            Validator.AddRule(nameof(CurveDwellInput),
                () =>
                {
                    RuleResult curveDwellCheckResult = RuleResultHelper.AssertNotNull(CurveDwellInputVal);
                    if (curveDwellCheckResult.HasError())
                        return curveDwellCheckResult;

                    return ValidateCurveTime();
                });
            
            // Acceleration, deceleration, velocity and jerk only need to parse and be zero or
            // more; a velocity of zero still fails through the distance rule, because the
            // estimated curve time becomes infinite.
            Validator.AddRule(nameof(AccelerationInput),
                () => RuleResultHelper.AssertEqualOrLarger0(AccelerationInputVal));

            Validator.AddRule(nameof(DecelerationInput),
                () => RuleResultHelper.AssertEqualOrLarger0(DecelerationInputVal));

            Validator.AddRule(nameof(VelocityInput),
                () => RuleResultHelper.AssertEqualOrLarger0(VelocityInputVal));

            Validator.AddRule(nameof(JerkInput),
                () => RuleResultHelper.AssertEqualOrLarger0(JerkInputVal));
            
            // The jog velocity may be negative, since its sign picks the jog direction; the run
            // time must lie between 0 and 10000 ms.
            Validator.AddRule(nameof(SpeedVelocityInput),
                () => RuleResultHelper.AssertNotNull(SpeedVelocityInputVal));

            Validator.AddRule(nameof(SpeedRunTimeInput),
                () => RuleResultHelper.AssertBetween_andNotNull(SpeedRunTimeInputVal, 0, 10000, IncludeLimit.None));
        }
        
        public PidUI PidUI { get; }

        public ResponseTestingVM ResponseTestingVM
        {
            get { return _responseTestingVM; }
            protected set
            {
                if (Equals(_responseTestingVM, value))
                    return;

                _responseTestingVM = value;
                RaisePropertyChanged(nameof(ResponseTestingVM));
            }
        }

        public IAxisModel Axis { get; }

        public ScopeVM ScopeVM { get; }

        public ISubsystemInfo SubsystemInfo { get; }

        public IAxisDownloadUploadVM AxisDownloadUploadVM { get; }

        public IAxisUiControlModeManager AxisUiControlModeManager { get; }

        /// <summary>
        /// Rejects a curve whose estimated run time plus dwell is over 10000 ms; for example
        /// distance 100 and velocity 50 give 2400 ms, plus 100 ms dwell is 2500 and passes.
        /// </summary>
        private RuleResult ValidateCurveTime()
        {
            // Not to validate if any error on previous validation as it will not pass the null value check anyway.
            if (!DistanceInputVal.HasValue || !VelocityInputVal.HasValue || !CurveDwellInputVal.HasValue)
                return new RuleResult();

            RuleResult result = new RuleResult();
            // The 10000 ms limit keeps the curve within the 12 second wait that the run loop gives
            // the scope log.
            if (GetEstimatedCurveTime(DistanceInputVal.Value, VelocityInputVal.Value) + CurveDwellInputVal.Value > 10000)
            {
                result.AddError(string.Format(LAN.CURVE_TOO_LONG));
            }

            return result;
        }

        private object getEstimatedCurveDistance(int desiredRuntimeInMilleSec)
        {
            return desiredRuntimeInMilleSec / 1000 * VelocityInputVal.Value / 1.2;
        }

        /// <summary>
        /// Power and state changes can enable or disable all three run buttons, so their enabled
        /// properties are re-raised first.
        /// </summary>
        private void AxisModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IAxisModel.PowerOn):
                case nameof(IAxisModel.State):
                    RaiseValidationDepedentPropertiesChanged();
                    // Losing power or being disabled cancels every running test; StopActions
                    // ignores this while a command is still configuring and powering the axis.
                    if (Axis.PowerOn == false || Axis.State == MC_AxisStatus.Disabled)
                    {
                        StopActions();
                    }
                    break;
            }
        }

        /// <summary>
        /// Every run button requires all ten PID input rules to pass, so one bad gain blocks all
        /// three tests.
        /// </summary>
        private bool IsPidParamsValid()
        {
            return Validator.GetResult(nameof(KpInput)).IsValid &&
                   Validator.GetResult(nameof(KdInput)).IsValid &&
                   Validator.GetResult(nameof(KaaInput)).IsValid &&
                   Validator.GetResult(nameof(KadInput)).IsValid &&
                   Validator.GetResult(nameof(KvInput)).IsValid &&
                   Validator.GetResult(nameof(KiInput)).IsValid &&
                   Validator.GetResult(nameof(ReducedGainDelayInput)).IsValid &&
                   Validator.GetResult(nameof(ReducedGainFactorInput)).IsValid &&
                   Validator.GetResult(nameof(IntegralErrorLimitInput)).IsValid &&
                   Validator.GetResult(nameof(FeedbackDelayInput)).IsValid;
        }

        /// <summary>
        /// The PID input setters only raise change notification; they call no validation here,
        /// unlike the motion inputs below.
        /// </summary>
        public string KpInput
        {
            get { return _kpInput; }
            set
            {
                if (string.Equals(_kpInput, value, StringComparison.Ordinal))
                    return;

                _kpInput = value;
                RaisePropertyChanged(nameof(KpInput));
            }
        }

        public string KdInput
        {
            get { return _kdInput; }
            set
            {
                if (string.Equals(_kdInput, value, StringComparison.Ordinal))
                    return;

                _kdInput = value;
                RaisePropertyChanged(nameof(KdInput));
            }
        }

        public string KaaInput
        {
            get { return _kaaInput; }
            set
            {
                if (string.Equals(_kaaInput, value, StringComparison.Ordinal))
                    return;

                _kaaInput = value;
                RaisePropertyChanged(nameof(KaaInput));
            }
        }

        public string KadInput
        {
            get { return _kadInput; }
            set
            {
                if (string.Equals(_kadInput, value, StringComparison.Ordinal))
                    return;

                _kadInput = value;
                RaisePropertyChanged(nameof(KadInput));
            }
        }

        public string KvInput
        {
            get { return _kvInput; }
            set
            {
                if (string.Equals(_kvInput, value, StringComparison.Ordinal))
                    return;

                _kvInput = value;
                RaisePropertyChanged(nameof(KvInput));
            }
        }

        public string KiInput
        {
            get { return _kiInput; }
            set
            {
                if (string.Equals(_kiInput, value, StringComparison.Ordinal))
                    return;

                _kiInput = value;
                RaisePropertyChanged(nameof(KiInput));
            }
        }

        public string ReducedGainDelayInput
        {
            get { return _reducedGainDelayInput; }
            set
            {
                if (string.Equals(_reducedGainDelayInput, value, StringComparison.Ordinal))
                    return;

                _reducedGainDelayInput = value;
                RaisePropertyChanged(nameof(ReducedGainDelayInput));
            }
        }

        public string ReducedGainFactorInput
        {
            get { return _reducedGainFactorInput; }
            set
            {
                if (string.Equals(_reducedGainFactorInput, value, StringComparison.Ordinal))
                    return;

                _reducedGainFactorInput = value;
                RaisePropertyChanged(nameof(ReducedGainFactorInput));
            }
        }

        public string IntegralErrorLimitInput
        {
            get { return _integralErrorLimitInput; }
            set
            {
                if (string.Equals(_integralErrorLimitInput, value, StringComparison.Ordinal))
                    return;

                _integralErrorLimitInput = value;
                RaisePropertyChanged(nameof(IntegralErrorLimitInput));
            }
        }

        public string FeedbackDelayInput
        {
            get { return _feedbackDelayInput; }
            set
            {
                if (string.Equals(_feedbackDelayInput, value, StringComparison.Ordinal))
                    return;

                _feedbackDelayInput = value;
                RaisePropertyChanged(nameof(FeedbackDelayInput));
            }
        }
        
        /// <summary>
        /// The full variable list from ScopeHelper, recorded in every test whatever subset is
        /// visible.
        /// </summary>
        private List<MC_LogVariable> LogVariables
        {
            get { return ScopeHelper.LogVariables; }
        }
        
        #region Step
        /// <summary>
        /// The parsed Val property is raised together with the text, so bindings to the number
        /// refresh, and then only this input's own rule is re-run.
        /// </summary>
        public string AmplitudeInput
        {
            get { return _amplitudeInput; }
            set
            {
                if (string.Equals(_amplitudeInput, value, StringComparison.Ordinal))
                    return;

                _amplitudeInput = value;
                RaisePropertyChanged(nameof(AmplitudeInputVal));
                RaisePropertyChanged(nameof(AmplitudeInput));
                Validator.ValidateCaller();
            }
        }

        /// <summary>
        /// Null when the text does not convert, which the rules report as a missing value.
        /// </summary>
        public double? AmplitudeInputVal
        {
            get { return AmplitudeInput.ToDouble(); }
        }

        /// <summary>
        /// Read as the do-while condition after each pass, so clearing it during a run ends the
        /// loop after the current step.
        /// </summary>
        public bool StepRepeat
        {
            get { return _stepRepeat; }
            set
            {
                if (_stepRepeat == value)
                    return;

                _stepRepeat = value;
                RaisePropertyChanged(nameof(StepRepeat));
            }
        }

        /// <summary>
        /// When set, RunStep flips StepReverse after each step, so repeated steps go back and
        /// forth.
        /// </summary>
        public bool StepReciprocate
        {
            get { return _stepReciprocate; }
            set
            {
                if (_stepReciprocate == value)
                    return;

                _stepReciprocate = value;
                RaisePropertyChanged(nameof(StepReciprocate));
            }
        }

        public bool StepReverse
        {
            get { return _stepReverse; }
            set
            {
                if (_stepReverse == value)
                    return;

                _stepReverse = value;
                RaisePropertyChanged(nameof(StepReverse));
            }
        }

        public string StepDwellInput
        {
            get { return _stepDwellInput; }
            set
            {
                if (string.Equals(_stepDwellInput, value, StringComparison.Ordinal))
                    return;

                _stepDwellInput = value;
                RaisePropertyChanged(nameof(StepDwellInputVal));
                RaisePropertyChanged(nameof(StepDwellInput));
                Validator.ValidateCaller();
            }
        }

        public int? StepDwellInputVal
        {
            get { return StepDwellInput.ToInt(); }
        }

        /// <summary>
        /// Re-raised by RaiseValidationDepedentPropertiesChanged, since it depends on power state
        /// as well as validation.
        /// </summary>
        public bool IsStepButtonEnabled
        {
            get
            {
                return Axis.PowerOn &&
                       Validator.GetResult(nameof(AmplitudeInput)).IsValid &&
                       Validator.GetResult(nameof(StepDwellInput)).IsValid &&
                       IsPidParamsValid();
            }
        }

        /// <summary>
        /// IsPidParametersEnabled reads this flag, so its setter re-notifies PID enablement and
        /// opacity too.
        /// </summary>
        public bool IsStepping
        {
            get { return _isStepping; }
            private set
            {
                if (_isStepping == value)
                    return;

                _isStepping = value;
                RaisePropertyChanged(nameof(IsPidParametersEnabled));
                RaisePropertyChanged(nameof(PidParametersOpacity));
                RaisePropertyChanged(nameof(IsStepping));
            }
        }

        /// <summary>
        /// One command both starts and stops the step test: a click while IsStepping is true
        /// cancels the running loop instead of starting another.
        /// </summary>
        public RelayCommand StepCommand
        {
            get
            {
                return _stepCommand ?? (_stepCommand = new RelayCommand(async () =>
                {
                    // Recorded even on a stop click, so ExecuteLastAction later re-runs this test.
                    _lastAxisAction = _stepCommand;
                    _lastAxisActionIsEnabledProperty = nameof(IsStepButtonEnabled);

                    // Cancelling makes the pending Task.Delay in the running loop throw
                    // TaskCanceledException, which that loop catches; this click only returns.
                    if (IsStepping)
                    {
                        _logger.Info("Canceling StepCommand");
                        _cancelStep.Cancel();
                        await UiHelper.DisableHitTestAfterStopClicked();
                        return;
                    }

                    IsStepping = true;
                    // A fresh source is needed because a source cancelled by a previous stop or
                    // StopActions stays cancelled and would abort the new run at once.
                    _cancelStep = new CancellationTokenSource();
                    ExpanderViewModel.SetCurrentExpanded(P_STEP);

                    // A declined mode switch ends the run before anything moves or logs, and
                    // IsStepping is reset so the button shows start again.
                    bool ok = await ConfigureModeAndDownload(StepControlMode);

                    if (!ok)
                    {
                        IsStepping = false;
                        return;
                    }

                    do
                    {
                        // The log length covers one pass: the 200 ms lead-in, the 1000 ms step and
                        // the dwell, so the default dwell of 100 gives 1300 ms.
                        ScopeVM.LogAxis(Axis.Index, LogVariables, StepVisibleVariables, 1200 + StepDwellInputVal.Value);

                        try
                        {
                            // Program need a small delay time to clean and record the parameter for control motion profile
                            int logToRunDelay = 200;
                            _logger.Info("Wait for LOG_TO_RUN_DELAY (20 milliseconds)");
                            await Task.Delay(logToRunDelay, _cancelStep.Token);

                            // Run the step
                            await RunStep(1000, StepDwellInputVal.Value, _cancelStep.Token);
                            // After the dwell, a further 500 ms pause comes before waiting for the
                            // log, so the trace can finish before the next pass starts a new one.
                            int repeatInterval = 500;
                            _logger.Info($"Wait for REPEAT_INTERVAL ({repeatInterval} milliseconds)");
                            await Task.Delay(repeatInterval, _cancelStep.Token);

                            // Waits up to 12 seconds for the scope to finish; cancellation through
                            // the token ends the wait early.
                            await ScopeVM.WaitLogDone(_cancelStep.Token, 12 * 1000);
                        }
                        catch (TaskCanceledException)
                        {
                            _logger.Info("StepCommand canceled");
                            // Holding the target at the actual position stops the step where the
                            // axis stands, and the log is stopped before leaving the loop.
                            Axis.Live.TargetPosition = Axis.Live.ActualPosition;
                            ScopeVM.StopLog();
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is shown and logged, and the loop continues if
                            // StepRepeat is still set.
                            KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                            _logger.Error(ex.ToString());
                        }
                    } while (StepRepeat);

                    // Waits for the scope without a token, so the command does not finish while a
                    // log is still running.
                    await ScopeVM.WaitLogDone();

                    // An axis still running after the test is powered off rather than left moving.
                    if(Axis.IsRunning)
                    {
                        _logger.Info("PowerOff to stop unstable axis");
                        await Axis.PowerOffandInvoke(() => { }, true);
                    }

                    IsStepping = false;
                }));
            }
        }

        /// <summary>
        /// Makes one step and waits through it and the dwell; it returns at once when cancellation
        /// is already requested, and a cancel during either delay throws out to the caller.
        /// </summary>
        private async Task RunStep(int stepTime, int dwellTime, CancellationToken cancelStep)
        {
            if (cancelStep.IsCancellationRequested)
                return;

            _logger.Info("RunStep start");
            // For example, amplitude 0.5 with StepReverse set gives -0.5, so the target becomes
            // the actual position minus 0.5.
            double distance = StepReverse ? AmplitudeInputVal.Value*-1 : AmplitudeInputVal.Value;
            Axis.Live.TargetPosition = Axis.Live.ActualPosition + distance;
            _logger.Info($"Wait for stepTime ({stepTime} milliseconds)");
            await Task.Delay(stepTime, cancelStep);

            // The flip happens after the step, so the next pass moves the other way, while this
            // pass's distance is already fixed.
            if (StepReciprocate)
            {
                StepReverse = !StepReverse;
            }

            _logger.Info($"Wait for dwellTime ({dwellTime} milliseconds)");
            await Task.Delay(dwellTime, cancelStep);
        }
        #endregion
        #region Curve
        /// <summary>
        /// When set, RunCurve passes a jerk of zero instead of JerkInputVal.
        /// </summary>
        public bool IsTCurveSelected
        {
            get { return _isTCurveSelected; }
            set
            {
                if (_isTCurveSelected == value)
                    return;

                _isTCurveSelected = value;
                RaisePropertyChanged(nameof(IsTCurveSelected));
            }
        }

        /// <summary>
        /// Distance, velocity and dwell all feed the total curve time, so their setters call
        /// ValidateAll; ValidateCaller alone would leave the other two fields' total-time results
        /// stale.
        /// </summary>
        public string DistanceInput
        {
            get { return _distance; }
            set
            {
                if (string.Equals(_distance, value, StringComparison.Ordinal))
                    return;

                _distance = value;
                RaisePropertyChanged(nameof(DistanceInputVal));
                RaisePropertyChanged(nameof(DistanceInput));
                Validator.ValidateCaller();
                Validator.ValidateAll();
            }
        }

        public double? DistanceInputVal
        {
            get { return DistanceInput.ToDouble(); }
        }

        public string AccelerationInput
        {
            get { return _acc; }
            set
            {
                if (string.Equals(_acc, value, StringComparison.Ordinal))
                    return;

                _acc = value;
                RaisePropertyChanged(nameof(AccelerationInputVal));
                RaisePropertyChanged(nameof(AccelerationInput));
                Validator.ValidateCaller();
            }
        }

        public double? AccelerationInputVal
        {
            get { return AccelerationInput.ToDouble(); }
        }

        public string DecelerationInput
        {
            get { return _dec; }
            set
            {
                if (string.Equals(_dec, value, StringComparison.Ordinal))
                    return;

                _dec = value;
                RaisePropertyChanged(nameof(DecelerationInputVal));
                RaisePropertyChanged(nameof(DecelerationInput));
                Validator.ValidateCaller();
            }
        }

        public double? DecelerationInputVal
        {
            get { return DecelerationInput.ToDouble(); }
        }

        public string JerkInput
        {
            get { return _jerk; }
            set
            {
                if (string.Equals(_jerk, value, StringComparison.Ordinal))
                    return;

                _jerk = value;
                RaisePropertyChanged(nameof(JerkInputVal));
                RaisePropertyChanged(nameof(JerkInput));
                Validator.ValidateCaller();
            }
        }

        public double? JerkInputVal
        {
            get { return JerkInput.ToDouble(); }
        }

        public string VelocityInput
        {
            get { return _vel; }
            set
            {
                if (string.Equals(_vel, value, StringComparison.Ordinal))
                    return;

                _vel = value;
                RaisePropertyChanged(nameof(VelocityInputVal));
                RaisePropertyChanged(nameof(VelocityInput));
                Validator.ValidateCaller();
                Validator.ValidateAll();
            }
        }

        public double? VelocityInputVal
        {
            get { return VelocityInput.ToDouble(); }
        }

        /// <summary>
        /// Checked after each pass, like StepRepeat, so clearing it ends the loop after the current
        /// curve.
        /// </summary>
        public bool CurveRepeat
        {
            get { return _curveRepeat; }
            set
            {
                if (_curveRepeat == value)
                    return;

                _curveRepeat = value;
                RaisePropertyChanged(nameof(CurveRepeat));
            }
        }

        public bool CurveReciprocate
        {
            get { return _curveReciprocate; }
            set
            {
                if (_curveReciprocate == value)
                    return;

                _curveReciprocate = value;
                RaisePropertyChanged(nameof(CurveReciprocate));
            }
        }

        public bool CurveReverse
        {
            get { return _curveReverse; }
            set
            {
                if (_curveReverse == value)
                    return;

                _curveReverse = value;
                RaisePropertyChanged(nameof(CurveReverse));
            }
        }

        public string CurveDwellInput
        {
            get { return _curveDwellInput; }
            set
            {
                if (string.Equals(_curveDwellInput, value, StringComparison.Ordinal))
                    return;

                _curveDwellInput = value;
                RaisePropertyChanged(nameof(CurveDwellInputVal));
                RaisePropertyChanged(nameof(CurveDwellInput));
                Validator.ValidateCaller();
                Validator.ValidateAll();
            }
        }

        public int? CurveDwellInputVal
        {
            get { return CurveDwellInput.ToInt(); }
        }

        /// <summary>
        /// Requires every curve input rule and all PID rules to pass while the axis has power.
        /// </summary>
        public bool IsCurveButtonEnabled
        {
            get
            {
                return Axis.PowerOn &&
                       Validator.GetResult(nameof(DistanceInput)).IsValid &&
                       Validator.GetResult(nameof(VelocityInput)).IsValid &&
                       Validator.GetResult(nameof(AccelerationInput)).IsValid &&
                       Validator.GetResult(nameof(DecelerationInput)).IsValid &&
                       Validator.GetResult(nameof(JerkInput)).IsValid &&
                       Validator.GetResult(nameof(CurveDwellInput)).IsValid &&
                       IsPidParamsValid();
            }
        }

        public bool IsRunningCurve
        {
            get { return _isRunningCurve; }
            set
            {
                if (_isRunningCurve == value)
                    return;

                _isRunningCurve = value;
                RaisePropertyChanged(nameof(IsRunningCurve));
            }
        }

        /// <summary>
        /// Same start-or-stop toggle as StepCommand, but it moves with a MotionMoveRelative
        /// profile, sizes the log from the estimated curve time, and halts the axis on cancel.
        /// </summary>
        public RelayCommand CurveCommand
        {
            get
            {
                return _curveCommand ?? (_curveCommand = new RelayCommand(async () =>
                {
                    _lastAxisAction = _curveCommand;
                    _lastAxisActionIsEnabledProperty = nameof(IsCurveButtonEnabled);

                    if (IsRunningCurve)
                    {
                        _logger.Info("Canceling CurveCommand");
                        _cancelCurve.Cancel();
                        await UiHelper.DisableHitTestAfterStopClicked();
                        return;
                    }

                    IsRunningCurve = true;
                    _cancelCurve = new CancellationTokenSource();
                    ExpanderViewModel.SetCurrentExpanded(P_CURVE);

                    bool ok = await ConfigureModeAndDownload(CurveAndJogControlMode);

                    if (!ok)
                    {
                        IsRunningCurve = false;
                        return;
                    }

                    do
                    {
                        try
                        {
                            // The trigger type and the 0.0001 offset follow the sign of the move,
                            // for example a reversed distance picks RelativePositionFall and
                            // -0.0001, both applied to the current target position.
                            var triggerType = GetCurveDistance() > 0
                                ? MC_LogTriggerType.RelativePositionRise
                                : MC_LogTriggerType.RelativePositionFall;
                            var relativePosition = triggerType == MC_LogTriggerType.RelativePositionRise
                                ? (double) 0.0001
                                : -0.0001;
                            // Log length is the estimated curve time plus dwell, the same sum that
                            // ValidateCurveTime keeps at or below 10000 ms.
                            ScopeVM.LogAxis(Axis.Index,
                                LogVariables,
                                CurveAndJogVisibleVariables,
                                GetEstimatedCurveTime(DistanceInputVal.Value, VelocityInputVal.Value) + CurveDwellInputVal.Value,
                                triggerType,
                                relativeTo: MC_LogVariable.ActualPosition,
                                relativePosition: Axis.Live.TargetPosition + relativePosition);
                            // Program need a small delay time to clean and record the parameter for control motion profile
                            int logToRunDelay = 20;
                            _logger.Info($"Wait for LOG_TO_RUN_DELAY ({logToRunDelay} milliseconds)");
                            await Task.Delay(logToRunDelay, _cancelCurve.Token);
                            await RunCurve(_cancelCurve.Token);
                            // The dwell is waited here, after RunCurve returns, rather than inside
                            // RunCurve.
                            int dwellTime = CurveDwellInputVal.Value;
                            _logger.Info($"Wait for CurveDwellInputVal ({dwellTime} milliseconds)");
                            await Task.Delay(dwellTime, _cancelCurve.Token);
                            int repeatInterval = 500;
                            _logger.Info($"Wait for REPEAT_INTERVAL ({repeatInterval} milliseconds)");
                            await Task.Delay(repeatInterval, _cancelCurve.Token);

                            await ScopeVM.WaitLogDone(_cancelCurve.Token, 12 * 1000);
                        }
                        catch (TaskCanceledException)
                        {
                            _logger.Info("CurveCommand canceled");
                            ScopeVM.StopLog();
                            // Unlike the step test, a cancelled curve calls Axis.Halt to stop the
                            // move.
                            await Axis.Halt();
                            break;
                        }
                        catch (Exception ex)
                        {
                            KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                            _logger.Error(ex.ToString());
                        }
                    } while (CurveRepeat);

                    // Stopping the log here also covers a loop that ended normally.
                    ScopeVM.StopLog();

                    await ScopeVM.WaitLogDone();

                    if(Axis.IsRunning)
                    {
                        _logger.Info("PowerOff to stop unstable axis");
                        await Axis.PowerOffandInvoke(() => { }, true);
                    }

                    IsRunningCurve = false;
                }));
            }
        }

        /// <summary>
        /// Builds a relative move from the current inputs, starts it without awaiting, then waits
        /// until the move is inactive or the token is cancelled.
        /// </summary>
        private async Task RunCurve(CancellationToken token)
        {
            _logger.Info("RunCurve start");
            // A new move object is built on each pass, so edits made between repeats are used on
            // the next pass.
            _motionMove = new MotionMoveRelative(Axis.InternalOnlineAxis)
            {
                Acceleration = AccelerationInputVal.Value,
                Deceleration = DecelerationInputVal.Value,
                Velocity = VelocityInputVal.Value,
                Jerk = IsTCurveSelected ? 0 : JerkInputVal.Value,
                Distance = GetCurveDistance()
            };
            _motionMove.RunCommandAsync();
            await _motionMove.WaitUntilInactive(token);

            // The flip comes after the move ends, so GetCurveDistance and the trigger choice for
            // the next pass use the opposite sign.
            if (CurveReciprocate)
            {
                CurveReverse = !CurveReverse;
            }
        }

        /// <summary>
        /// Negates the distance when CurveReverse is set, for example 20 becomes -20.
        /// </summary>
        private double GetCurveDistance()
        {
            if (!CurveReverse)
                return DistanceInputVal.Value;
            return DistanceInputVal.Value*-1;
        }

        /// <summary>
        /// Converts distance over velocity from seconds to milliseconds with a 1.2 factor and drops
        /// the sign; distance -30 at velocity 10 gives 3600 ms.
        /// </summary>
        public static double GetEstimatedCurveTime(double distance, double velocity)
        {
            return Math.Abs(distance / velocity * 1.2 * 1000.0);
        }

        #endregion
        #region ConstantSpeed
        /// <summary>
        /// The sign of this velocity selects the jog direction in RunJog, and only its size is sent
        /// as the jog speed.
        /// </summary>
        public string SpeedVelocityInput
        {
            get { return _speedVel; }
            set
            {
                if (string.Equals(_speedVel, value, StringComparison.Ordinal))
                    return;

                _speedVel = value;
                RaisePropertyChanged(nameof(SpeedVelocityInputVal));
                RaisePropertyChanged(nameof(SpeedVelocityInput));
                Validator.ValidateCaller();
            }
        }

        public double? SpeedVelocityInputVal
        {
            get { return SpeedVelocityInput.ToDouble(); }
        }

        public string SpeedRunTimeInput
        {
            get { return _speedTime; }
            set
            {
                if (string.Equals(_speedTime, value, StringComparison.Ordinal))
                    return;

                _speedTime = value;
                RaisePropertyChanged(nameof(SpeedRunTimeInputVal));
                RaisePropertyChanged(nameof(SpeedRunTimeInput));
                Validator.ValidateCaller();
            }
        }

        public int? SpeedRunTimeInputVal
        {
            get { return SpeedRunTimeInput.ToInt(); }
        }

        /// <summary>
        /// Depends on power, the two jog inputs and all PID rules, and is re-raised when power or
        /// state changes.
        /// </summary>
        public bool IsConstantSpeedButtonEnabled
        {
            get
            {
                return Axis.PowerOn &&
                       Validator.GetResult(nameof(SpeedVelocityInput)).IsValid &&
                       Validator.GetResult(nameof(SpeedRunTimeInput)).IsValid &&
                       IsPidParamsValid();
            }
        }

        public bool IsRunningConstantSpeed
        {
            get { return _isRunningConstantSpeed; }
            set
            {
                if (_isRunningConstantSpeed == value)
                    return;

                _isRunningConstantSpeed = value;
                RaisePropertyChanged(nameof(IsRunningConstantSpeed));
            }
        }

        /// <summary>
        /// Runs one jog for the set time with no repeat loop; after the run or a cancel it always
        /// halts the axis, stops the log and powers off an axis that is still running.
        /// </summary>
        public RelayCommand ConstantSpeedCommand
        {
            get
            {
                return _constantSpeedCommand ?? (_constantSpeedCommand = new RelayCommand(async () =>
                {
                    _lastAxisAction = _constantSpeedCommand;
                    _lastAxisActionIsEnabledProperty = nameof(IsConstantSpeedButtonEnabled);

                    if (IsRunningConstantSpeed)
                    {
                        _logger.Info("Canceling ConstantSpeedCommand");
                        _cancelConstSpeed.Cancel();
                        await UiHelper.DisableHitTestAfterStopClicked();
                        return;
                    }

                    IsRunningConstantSpeed = true;
                    _cancelConstSpeed = new CancellationTokenSource();
                    ExpanderViewModel.SetCurrentExpanded(P_CONSTANT_SPEED);

                    bool ok = await ConfigureModeAndDownload(CurveAndJogControlMode);

                    if (!ok)
                    {
                        IsRunningConstantSpeed = false;
                        return;
                    }

                    // The jog object is created before logging starts, and RunJog then fills in
                    // its motion values.
                    _motionJog = new MotionJog(Axis.InternalOnlineAxis);
                    // The trigger follows the sign of the jog velocity, as in the curve loop; a
                    // velocity of zero picks RelativePositionFall.
                    var triggerType = SpeedVelocityInputVal.Value > 0
                                    ? MC_LogTriggerType.RelativePositionRise
                                    : MC_LogTriggerType.RelativePositionFall;
                    var relativePosition = triggerType == MC_LogTriggerType.RelativePositionRise
                                        ? (double)0.0001
                                        : -0.0001;
                    // The log length equals the jog run time, for example 1000 ms for the default
                    // input.
                    ScopeVM.LogAxis(Axis.Index,
                                    LogVariables,
                                    CurveAndJogVisibleVariables,
                                    SpeedRunTimeInputVal.Value,
                                    triggerType,
                                    relativeTo: MC_LogVariable.ActualPosition,
                                    relativePosition: Axis.Live.TargetPosition + relativePosition);

                    try
                    {
                        // Program need a small delay time to clean and record the parameter for control motion profile.
                        int logToRunDelay = 20;
                        _logger.Info($"Wait for LOG_TO_RUN_DELAY ({logToRunDelay} milliseconds)");
                        await Task.Delay(logToRunDelay, _cancelConstSpeed.Token);
                        await RunJog(_cancelConstSpeed.Token);

                        // A 500 ms pause after the run time, before the axis is halted.
                        int constSpeedDwellTime = 500;
                        _logger.Info($"Wait for CONST_SPEED_DWELL_TIME ({constSpeedDwellTime} milliseconds)");
                        await Task.Delay(constSpeedDwellTime, _cancelConstSpeed.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        // A cancel skips the remaining waits and falls through to the halt and
                        // power-off steps below.
                        ScopeVM.StopLog();
                    }

                    catch (Exception ex)
                    {
                        KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                        _logger.Error(ex.ToString());
                    }

                    // Halt runs on every path, because the jog does not stop on its own when
                    // RunJog returns.
                    await Axis.Halt();
                    ScopeVM.StopLog();
                    if (Axis.IsRunning)
                    {
                        _logger.Info("PowerOff to stop unstable axis");
                        await Axis.PowerOffandInvoke(() => { }, true);
                    }

                    IsRunningConstantSpeed = false;
                }));
            }
        }

        /// <summary>
        /// The speed sent is the absolute value; acceleration, jerk and deceleration come from the
        /// axis defaults for that speed, and the method only waits out the run time.
        /// </summary>
        private async Task RunJog(CancellationToken token)
        {
            _logger.Info("RunJog start");
            double absVelocityInput = Math.Abs(SpeedVelocityInputVal.Value);
            _motionJog.Velocity = absVelocityInput;
            _motionJog.Acceleration = Axis.GetDefaultAcceleration(absVelocityInput);
            _motionJog.Jerk = Axis.GetDefaultJerk(absVelocityInput);
            _motionJog.Deceleration = Axis.GetDefaultDeceleration(absVelocityInput);
            // The sign picks one direction flag: -20 sets JogBackward with speed 20, and zero
            // leaves both flags false.
            _motionJog.JogForward = SpeedVelocityInputVal.Value > 0;
            _motionJog.JogBackward = SpeedVelocityInputVal.Value < 0;
            _motionJog.RunCommandAsync();
            _logger.Info($"Wait for SpeedRunTimeInputVal ({SpeedRunTimeInputVal.Value} milliseconds)");
            await Task.Delay(SpeedRunTimeInputVal.Value, token);
        }
        #endregion

        /// <summary>
        /// Set by subclasses; this class only stores the text and raises change notification.
        /// </summary>
        public string OtherPidDiffOrErrorMessage
        {
            get { return _otherPidDiffOrErrorMessage; }
            protected set
            {
                if (string.Equals(_otherPidDiffOrErrorMessage, value, StringComparison.Ordinal))
                    return;

                _otherPidDiffOrErrorMessage = value;
                RaisePropertyChanged(nameof(OtherPidDiffOrErrorMessage));
            }
        }
        
        public string ControlModeNotSupportedMessage
        {
            get { return _controlModeNotSupportedMessage; }
            protected set
            {
                if (string.Equals(_controlModeNotSupportedMessage, value, StringComparison.Ordinal))
                    return;

                _controlModeNotSupportedMessage = value;
                RaisePropertyChanged(nameof(ControlModeNotSupportedMessage));
            }
        }

        /// <summary>
        /// Returns false, before anything is powered, when the user declines the control mode
        /// switch; otherwise it offers a download when settings differ, powers the axis and returns
        /// true.
        /// </summary>
        private async Task<bool> ConfigureModeAndDownload(ControlMode mode)
        {
            // This flag stays set across the awaited prompts so StopActions ignores the power
            // changes made here; it is cleared however this method ends.
            _isConfiguring = true;
            try
            {
                if (!await ControlModeSwitcher.AskToSwitchControlModeIfNecessary(Axis, mode))
                    return false;

                // The download is only offered when the downloader reports a difference and
                // AskForDownload agrees.
                if (_axisDownloader.IsDiff && AxisDownloader.AskForDownload(ref _isAutoDownloadEnabled))
                {
                    await _axisDownloader.DownlaodSettings(DownloadOption.PopupErrors);
                }

                // Powering happens after the download, so the test runs with the settings just
                // sent.
                await Axis.PowerAsyncWithHitTestDisabled(true, true, true);

                return true;
            }
            finally
            {
                _isConfiguring = false;
            }
        }

        /// <summary>
        /// Backed by the application settings rather than a field, and ExecuteLastAction reads the
        /// same setting.
        /// </summary>
        public bool IsExecutePreviousAction
        {
            get { return Properties.Settings.Default.executePreviousActionAfterValueChanged; }
            set
            {
                if (IsExecutePreviousAction == value)
                    return;

                Properties.Settings.Default.executePreviousActionAfterValueChanged = value;
                RaisePropertyChanged(nameof(IsExecutePreviousAction));
            }
        }

        /// <summary>
        /// Re-runs the last test command after a value nudge, but only when one has run, its
        /// enabled property is not false, and the setting is on.
        /// </summary>
        private void ExecuteLastAction()
        {
            if (_lastAxisAction == null ||
                this.GetBoolPropertyValue(_lastAxisActionIsEnabledProperty) == false)
                return;

            if (Properties.Settings.Default.executePreviousActionAfterValueChanged)
            {
                // If that test is still running, the toggle in its command cancels it instead of
                // starting a new run.
                _lastAxisAction.Execute(null);
            }
        }

        /// <summary>
        /// Each nudge command takes the name of an input property, scales its value and writes it
        /// back as fixed-point text: D divides by 2, 1.1 or 1.01, M multiplies by the same factors.
        /// </summary>
        public RelayCommand<string> D2Command
        {
            get
            {
                return _d2Command ?? (_d2Command = new RelayCommand<string>(propertyName =>
                {
                    // For example, halving a field holding 3 writes 1.5; a field holding 0 is read
                    // as 0.1, so it becomes 0.05.
                    this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) / 2).ToFixedPointString());
                    ExecuteLastAction();
                }));
            }
        }

        public RelayCommand<string> D11Command
        {
            get
            {
                return _d11Command ?? (_d11Command = new RelayCommand<string>(propertyName =>
                {
                    this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) / 1.1).ToFixedPointString());
                    ExecuteLastAction();
                }));
            }
        }

        public RelayCommand<string> D101Command
        {
            get
            {
                return _d101Command ?? (_d101Command = new RelayCommand<string>(propertyName =>
                {
                    this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) / 1.01).ToFixedPointString());
                    ExecuteLastAction();
                }));
            }
        }

        public RelayCommand<string> M101Command
        {
            get
            {
                return _m101Command ?? (_m101Command = new RelayCommand<string>(propertyName =>
                {
                    this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) * 1.01).ToFixedPointString());
                    ExecuteLastAction();
                }));
            }
        }

        public RelayCommand<string> M11Command
        {
            get
            {
                return _m11Command ?? (_m11Command = new RelayCommand<string>(propertyName =>
                {
                    this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) * 1.1).ToFixedPointString());
                    ExecuteLastAction();
                }));
            }
        }

        public RelayCommand<string> M2Command
        {
            get
            {
                return _m2Command ?? (_m2Command = new RelayCommand<string>(propertyName =>
                {
                    this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) * 2).ToFixedPointString());
                    ExecuteLastAction();
                }));
            }
        }

        /// <summary>
        /// Zero is replaced by 0.1 so that scaling can move a field off zero; M2 on 0 gives 0.2.
        /// </summary>
        private double GetValueOrDefault(string propertyName)
        {
            double value = this.GetDoublePropertyValue(propertyName);
            if (value != 0)
                return value;

            return 0.1;
        }

        /// <summary>
        /// Re-raises every property that depends on validation results or on axis power, so buttons
        /// and PID fields follow the current state.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsStepButtonEnabled));
            RaisePropertyChanged(nameof(IsCurveButtonEnabled));
            RaisePropertyChanged(nameof(IsConstantSpeedButtonEnabled));

            RaisePropertyChanged(nameof(IsPidParametersEnabled));
            RaisePropertyChanged(nameof(PidParametersOpacity));
        }

        /// <summary>
        /// Hiding the view forwards to the response testing view and cancels any running test.
        /// </summary>
        public override Task OnHidden()
        {
            ResponseTestingVM.OnHidden();
            StopActions();
            return Task.Run(() => { });
        }

        /// <summary>
        /// Cancels all three sources whether or not a test is running; each command starts with a
        /// fresh source, so this has no effect on later runs.
        /// </summary>
        private void StopActions()
        {
            if (_isConfiguring)
                return;

            _cancelStep.Cancel();
            _cancelCurve.Cancel();
            _cancelConstSpeed.Cancel();
        }

        /// <summary>
        /// Subclasses can override this to switch off tuning actions, which also disables PID
        /// editing through IsPidConfigAllowed.
        /// </summary>
        public virtual bool IsPidTuningActionsEnabled { get { return true; } }

        public double PidTuningActionsOpacity
        {
            get
            {
                if (!IsPidTuningActionsEnabled)
                    return 0.3;

                return 1;
            }
        }

        /// <summary>
        /// The PID enablement properties are re-raised along with this flag because
        /// IsPidParametersEnabled reads it.
        /// </summary>
        public bool IsCurrentControlModeSupported
        {
            get { return _isCurrentControlModeSupported; }
            protected set
            {
                if (_isCurrentControlModeSupported == value)
                    return;

                _isCurrentControlModeSupported = value;
                RaisePropertyChanged(nameof(IsPidParametersEnabled));
                RaisePropertyChanged(nameof(PidParametersOpacity));
                RaisePropertyChanged(nameof(IsCurrentControlModeSupported));
            }
        }
        public bool IsActionsPanelEnabled
        {
            get { return _isActionsPanelEnabled; }
            protected set
            {
                if (_isActionsPanelEnabled == value)
                    return;

                _isActionsPanelEnabled = value;
                RaisePropertyChanged(nameof(IsActionsPanelEnabled));
            }
        }

        /// <summary>
        /// False when tuning actions are off or when the test-response panel is the expanded one.
        /// </summary>
        private bool IsPidConfigAllowed
        {
            get { return IsPidTuningActionsEnabled && ExpanderViewModel.CurrentExpandedForXamlBinding != P_TEST_RESPONSE; }
        }

        /// <summary>
        /// Editable when configuration is allowed and the axis is neither running nor stepping, and
        /// always editable when the current control mode is not supported.
        /// </summary>
        public bool IsPidParametersEnabled
        {
            get { 
                return (IsPidConfigAllowed && !Axis.IsRunning && !IsStepping) || !IsCurrentControlModeSupported; 
            }
        }

        /// <summary>
        /// Gives 1 when editable, 0.3 when configuration is not allowed, and 0.6 when only a
        /// running or stepping axis blocks editing.
        /// </summary>
        public double PidParametersOpacity
        {
            get {
                if (!IsPidParametersEnabled)
                {
                    if (!IsPidConfigAllowed)
                        return 0.3;

                    return 0.6;
                }
                return 1;
            }
        }

        /// <summary>
        /// Replacing the expander re-raises the properties that read its expanded panel; the event
        /// handler in the constructor stays attached to the first instance only.
        /// </summary>
        public ExpanderVM ExpanderViewModel
        {
            get { return _expanderViewModel; }
            set
            {
                if (Equals(_expanderViewModel, value))
                    return;

                _expanderViewModel = value;
                RaisePropertyChanged(nameof(IsPidConfigAllowed));
                RaisePropertyChanged(nameof(IsPidParametersEnabled));
                RaisePropertyChanged(nameof(PidParametersOpacity));
                RaisePropertyChanged(nameof(ExpanderViewModel));
            }
        }
    }
}
