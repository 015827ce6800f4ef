/*
 * Tunes an axis's PID gains. It holds text inputs for the gains and for three test moves (step,
 * curve and constant speed), validates them, and runs the chosen test while the scope logs the
 * axis. Each test button toggles. The first press calls ConfigureModeAndDownload to switch the
 * control mode, download changed settings and power the axis, then logs and moves the axis under
 * that test's own cancellation token; a second press cancels that token. A change in axis power or
 * state calls StopActions, which cancels all three tokens unless a configuration is under way. The
 * last test used and the name of its enable property are stored, so the divide and multiply
 * buttons can run it again after changing a value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.TuningCore;
using KScope;
using log4net;
using MvvmValidation;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using KsLanguage;
using KsTuning.Properties;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    /// <summary>
    /// Derived classes supply the PID settings, the control mode for each test and the lists of
    /// logged variables; everything else, including the test loops, lives here.
    /// </summary>
    public abstract class TuningVM : ValidatableViewModel
    {
        #region Constructor
        /// <summary>
        /// The logger is named after the declaring type, so log lines from every derived view model
        /// appear under this class's name.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// There is one source per test kind, so stopping one test never cancels another.
        /// StopActions cancels all three at once, and each run replaces its own source when it
        /// starts.
        /// </summary>
        private CancellationTokenSource _cancelStep = new CancellationTokenSource();
        private CancellationTokenSource _cancelCurve = new CancellationTokenSource();
        private CancellationTokenSource _cancelConstSpeed = new CancellationTokenSource();
        private readonly IAxisDownloader _axisDownloader;
        private readonly IWindow _mainWindow;
        private readonly IAskForDownloadForActionService _askForDownloadForActionService;
        private readonly IControlModeSwitcher _controlModeSwitcher;
        /// <summary>
        /// Backs ResponseTestingVM, which only derived classes can set.
        /// </summary>
        private ResponseTestingVM _responseTestingVM;
        private readonly IAxisConfig _axisConfig;
        /// <summary>
        /// Starts true, so IsPidParametersEnabled depends only on the expander and the run state
        /// until a derived class reports an unsupported mode.
        /// </summary>
        private bool _isCurrentControlModeSupported = true;
        /// <summary>
        /// Backs IsActionsPanelEnabled; only derived classes change it, and nothing in this class
        /// reads it.
        /// </summary>
        private bool _isActionsPanelEnabled = true;

        /// <summary>
        /// Stores the dependencies, opens the response-test section, subscribes to the axis and
        /// expander changes, binds each PID setting to its input property, and fills the motion
        /// defaults when the axis is online. The order matters: the expander must exist before the
        /// handler at 64 is attached and before IsPidParametersEnabled is first read.
        /// </summary>
        protected TuningVM(TuningUiForControlMode pidUI, IAxisModel axis, IAxisConfig axisConfig, ScopeVM scopeVM,
            ISubsystemModel subsystemInfo, IAxisUiControlModeManager axisUiControlModeMgr, IAxisDownloader axisDownloader,
            IAxisDownloadUploadVM axisDownloadUploadVM, IWindow mainWindow, IAskForDownloadForActionService askForDownloadForActionService,
            IControlModeSwitcher controlModeSwitcher)
        {
            TuningUiForControlMode = pidUI;
            SubsystemInfo = subsystemInfo;
            Axis = axis;
            _axisConfig = axisConfig;
            ScopeVM = scopeVM;
            _axisDownloader = axisDownloader;
            AxisUiControlModeManager = axisUiControlModeMgr;
            AxisDownloadUploadVM = axisDownloadUploadVM;
            _mainWindow = mainWindow;
            _askForDownloadForActionService = askForDownloadForActionService;
            _controlModeSwitcher = controlModeSwitcher;

            ExpanderViewModel = new ExpanderVM();
            // With P_TEST_RESPONSE open, IsPidConfigAllowed is false, so the PID fields start
            // disabled unless the current control mode is unsupported.
            ExpanderViewModel.SetCurrentExpanded(P_TEST_RESPONSE);

            // Power and state changes reach AxisModel_PropertyChanged, which refreshes the button
            // enable states and stops running tests when power is lost.
            Axis.PropertyChanged += AxisModel_PropertyChanged;

            // IsPidParametersEnabled and PidParametersOpacity both depend on which section is
            // open, but ExpanderVM only reports its own property, so both are raised again here.
            ExpanderViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ExpanderViewModel.CurrentExpandedForXamlBinding))
                {
                    RaisePropertyChanged(nameof(IsPidParametersEnabled));
                    RaisePropertyChanged(nameof(PidParametersOpacity));
                }
            };

            // Each call pairs a setting from TuningUiForControlMode with the name of the string
            // property that IsPidParamsValid later looks up in the Validator, so the names here
            // and there must match.
            BindSetting(TuningUiForControlMode.PidSettingsUI.KP, nameof(KpInput));
            BindSetting(TuningUiForControlMode.PidSettingsUI.KD, nameof(KdInput));
            BindSetting(TuningUiForControlMode.PidSettingsUI.KAA, nameof(KaaInput));
            BindSetting(TuningUiForControlMode.PidSettingsUI.KAD, nameof(KadInput));
            BindSetting(TuningUiForControlMode.PidSettingsUI.KV, nameof(KvInput));
            BindSetting(TuningUiForControlMode.PidSettingsUI.KI, nameof(KiInput));
            BindSetting(TuningUiForControlMode.PidSettingsUI.ReducedGainsDelay, nameof(ReducedGainDelayInput));
            BindSetting(TuningUiForControlMode.PidSettingsUI.RgFactor, nameof(ReducedGainFactorInput));
            // KILimit is the % of PeakForceInput
            BindSetting(TuningUiForControlMode.PidSettingsUI.KILimitPercent, nameof(IntegralErrorLimitInput));
            BindSetting(TuningUiForControlMode.FeedbackDelay, nameof(FeedbackDelayInput));

            // When the axis is offline at construction, the motion inputs stay null and the motion
            // rules are not added here. The inputs are filled later only by a
            // RequestForUpdatingMotionParameters message.
            if (Axis.IsOnline)
            {
                // Each assignment goes through a setter that validates it, so the button enable
                // states reflect the defaults even before any axis event arrives.
                UpdateMotionParameters(); // Called in case command buttons enabled status are not changing

                addValidationRules();
            }

            // The handler only refills the default values; it does not add the validation rules
            // again.
            Messenger.Default.Register<RequestForUpdatingMotionParameters>(this, msg =>
            {
                UpdateMotionParameters();
            });
        }
        #endregion

        #region Actions
        #region Common
        /// <summary>
        /// Resets every motion input to a default taken from the axis configuration, or to a fixed
        /// time in milliseconds. Each assignment raises change notifications and validates that
        /// property. The Distance, Velocity and CurveDwell setters also run ValidateAll. The curve
        /// and constant-speed velocities share one default.
        /// </summary>
        private void UpdateMotionParameters()
        {
            AmplitudeInput = DefaultMotionParameters.GetDefaultStepDistance(_axisConfig).ToPureDigits();
            // The default step dwell of 100 ms lies inside the 0..29000 range that the StepDwell
            // rule accepts.
            StepDwellInput = "100";

            AccelerationInput = DefaultMotionParameters.GetDefaultAcceleration(_axisConfig).ToPureDigits();
            DecelerationInput = DefaultMotionParameters.GetDefaultDeceleration(_axisConfig).ToPureDigits();
            JerkInput = DefaultMotionParameters.GetDefaultJerk(_axisConfig).ToPureDigits();

            VelocityInput = DefaultMotionParameters.GetDefaultVelocity(_axisConfig).ToPureDigits();
            DistanceInput = DefaultMotionParameters.GetDefaultDistance(_axisConfig).ToPureDigits();
            // The three setters that run ValidateAll check the curve time with values that are
            // still partly old or null. ValidateCurveTime reports nothing while any of the three
            // is null.
            CurveDwellInput = "100";

            SpeedVelocityInput = DefaultMotionParameters.GetDefaultVelocity(_axisConfig).ToPureDigits();
            // The default run of 1000 ms sits inside the 0..30000 bounds of the SpeedRunTime rule.
            SpeedRunTimeInput = "1000";
        }

        /// <summary>
        /// Adds one rule per motion input, keyed by property name. The IsXxxButtonEnabled
        /// properties read the results of these rules through Validator.GetResult.
        /// </summary>
        private void addValidationRules()
        {
            // Amplitude must parse, and its magnitude may not exceed the axis's
            // MaximumFollowingError. For example, with a limit of 2, an amplitude of -3 fails
            // because |-3| > 2, while exactly 2 passes because the test is a strict greater-than.
            Validator.AddRule(nameof(AmplitudeInput), () =>
            {
                if (AmplitudeInputVal == null)
                {
                    return RuleResultHelper.AssertNotNull(AmplitudeInputVal);
                }

                var result = new RuleResult();
                if (Math.Abs(AmplitudeInputVal.Value) > Axis.MotionProfile.MaximumFollowingError)
                {
                    result.AddError(string.Format(LAN.ABS_MUST_SMALLER_THAN_LAG_LIMIT, Axis.MotionProfile.MaximumFollowingError));
                }
                return result;
            });

            // The dwell must parse as an int between 0 and 29000, both ends included.
            Validator.AddRule(nameof(StepDwellInput), () => RuleResultHelper.AssertBetween_andNotNull(StepDwellInputVal,
                0, 29000, IncludeLimit.MinAndMax));

            // A null result is returned first, so the curve-time check below never sees a null
            // Distance.
            Validator.AddRule(nameof(DistanceInput), () =>
            {
                var errors = RuleResultHelper.AssertNotNull(DistanceInputVal);
                if (errors.HasError())
                {
                    return errors; // Parameter illegal. Reject when null or not a number
                }

                // Justification... see validate after CurveDwellInput for detail
                return ValidateCurveTime();
            });

            // Same shape as the Distance rule. Both rules end in the same shared total-time check.
            Validator.AddRule(nameof(CurveDwellInput), () =>
            {
                var errors = RuleResultHelper.AssertNotNull(CurveDwellInputVal);
                if (errors.HasError())
                {
                    return errors; // Parameter illegal. Reject when null or not a number
                }
                //BUG26903: Must validate total curve time in both event handlers, because
                // WPF UI would force a property setter to be called when the other gets unfocused (validated).
                // Thus when finish editing in Distance the setter of Curve Dwell is invoked (to validate it), resulting in KMessageBox popping out.
                // This would cause the Distance to validate twice every time, once when itself validates, the other validates itself.
                // Causing a second KMessageBox to pop out.
                // The same also Applies to Velocity.
                return ValidateCurveTime();
            });

            // Zero passes for acceleration, deceleration, velocity and jerk. Only negative or
            // unparsable values fail.
            Validator.AddRule(nameof(AccelerationInput), () => RuleResultHelper.
                AssertEqualOrLarger0(AccelerationInputVal));
            Validator.AddRule(nameof(DecelerationInput), () => RuleResultHelper.
                AssertEqualOrLarger0(DecelerationInputVal));
            Validator.AddRule(nameof(VelocityInput), () => RuleResultHelper.
                AssertEqualOrLarger0(VelocityInputVal));
            Validator.AddRule(nameof(JerkInput), () => RuleResultHelper.
                AssertEqualOrLarger0(JerkInputVal));

            // Only parseability is checked, so negative values pass. RunJog turns a negative value
            // into a move in the negative direction.
            Validator.AddRule(nameof(SpeedVelocityInput), () => RuleResultHelper.
                AssertNotNull(SpeedVelocityInputVal)); // Don't know the limit

            // Unlike the step dwell rule, this one passes IncludeLimit.None instead of MinAndMax,
            // so that flag decides whether 0 and 30000 themselves are accepted.
            Validator.AddRule(nameof(SpeedRunTimeInput), () => RuleResultHelper.AssertBetween_andNotNull(SpeedRunTimeInputVal,
                0, 30000,
                IncludeLimit.None));
        }

        /// BUG26903 KMessageBox pop out twice
        ///
        /// JUSTIFICATION:
        ///
        /// It is clear that the Error message is wrong, it should refer to the correct
        /// dwell time, not just the total time.
        /// Even better to provide only the error message referring to either the changed one.
        ///
        /// I tried all possible method, decided to use this ugly method. BECAUSE:
        ///
        /// 1. Cannot any combination of ExceptionValidationRule and FocusAware. They are completely independent.
        /// BUT.. if you insert value converter in XAML, make the Distance value become the TotalCurveTime value..
        /// and show Distance in TextBlock instead..., it's IMPOSSIBLE to validate explicitly and retrieve the value...
        ///
        /// 2. Cannot be caused by invalid value when setting. Because the WPF's FocusAware would call the setter
        /// of the LOSING Text box, always get Invalid value since not yet corrected
        private RuleResult ValidateCurveTime()
        {
            // An empty result is returned here because the null case is already reported by each
            // field's own rule, so the same fault is not reported twice.
            if (DistanceInputVal == null || VelocityInputVal == null || CurveDwellInputVal == null)
            {
                return new RuleResult();
            }

            var ret = new RuleResult();
            // Example: a distance of 300 at velocity 10 gives 300/10*1.2*1000 = 36000 ms, plus a
            // dwell of 100 gives 36100, which is over 30000 and fails. A distance of 100 gives
            // 12100 and passes. A velocity of 0 with a nonzero distance gives infinity, which also
            // fails.
            var totalCurveTime = GetEstimatedCurveTime(DistanceInputVal.Value, VelocityInputVal.Value)
                + CurveDwellInputVal.Value;
            if (totalCurveTime > 30000)
            {
                ret.AddError(string.Format(LAN.CURVE_TOO_LONG));
            }

            return ret;
        }

        /// <summary>
        /// Only PowerOn and State changes are handled; all other axis properties are ignored.
        /// </summary>
        private void AxisModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Axis.PowerOn):
                case nameof(Axis.State):
                    // The button enable properties read Axis.PowerOn, so they are raised again
                    // whenever power or state changes.
                    RaiseValidationDepedentPropertiesChanged();

                    // Cancelling makes a running test's pending delay throw TaskCanceledException.
                    // Its loop then stops the log and leaves the axis in its cancel path.
                    if (!Axis.PowerOn || Axis.State == AxisState.axisOffline)
                    {
                        StopActions();
                    }
                    break;
            }
        }
        #endregion

        #region Step response
        /// <summary>
        /// All ten PID inputs must pass validation. Every test button uses this method, so one
        /// invalid gain disables all three tests.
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

        #region UI Parameters
        private string _kpInput;
        /// <summary>
        /// The PID inputs only store the value and notify the view. Unlike the motion inputs, they
        /// have no parsed Val property and do not call ValidateCaller here. The ordinal comparison
        /// skips notification when the text is unchanged.
        /// </summary>
        public string KpInput
        {
            get { return _kpInput; }
            set
            {
                if (string.Equals(_kpInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _kpInput = value;
                RaisePropertyChanged(nameof(KpInput));
            }
        }

        private string _kdInput;
        public string KdInput
        {
            get { return _kdInput; }
            set
            {
                if (string.Equals(_kdInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _kdInput = value;
                RaisePropertyChanged(nameof(KdInput));
            }
        }

        private string _kaaInput;
        public string KaaInput
        {
            get { return _kaaInput; }
            set
            {
                if (string.Equals(_kaaInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _kaaInput = value;
                RaisePropertyChanged(nameof(KaaInput));
            }
        }

        private string _kadInput;
        public string KadInput
        {
            get { return _kadInput; }
            set
            {
                if (string.Equals(_kadInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _kadInput = value;
                RaisePropertyChanged(nameof(KadInput));
            }
        }

        private string _kvInput;
        public string KvInput
        {
            get { return _kvInput; }
            set
            {
                if (string.Equals(_kvInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _kvInput = value;
                RaisePropertyChanged(nameof(KvInput));
            }
        }

        private string _kiInput;
        public string KiInput
        {
            get { return _kiInput; }
            set
            {
                if (string.Equals(_kiInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _kiInput = value;
                RaisePropertyChanged(nameof(KiInput));
            }
        }

        private string _reducedGainDelayInput;
        /// <summary>
        /// Same pattern as the gain inputs. The D/M buttons can write here by property name through
        /// SetPropertyValue.
        /// </summary>
        public string ReducedGainDelayInput
        {
            get { return _reducedGainDelayInput; }
            set
            {
                if (string.Equals(_reducedGainDelayInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _reducedGainDelayInput = value;
                RaisePropertyChanged(nameof(ReducedGainDelayInput));
            }
        }

        private string _reducedGainFactorInput;
        public string ReducedGainFactorInput
        {
            get { return _reducedGainFactorInput; }
            set
            {
                if (string.Equals(_reducedGainFactorInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _reducedGainFactorInput = value;
                RaisePropertyChanged(nameof(ReducedGainFactorInput));
            }
        }

        private string _integralErrorLimitInput;
        /// <summary>
        /// Bound at 82 to KILimitPercent. Per the constructor comment, this value is a percentage
        /// of the peak force input.
        /// </summary>
        public string IntegralErrorLimitInput
        {
            get { return _integralErrorLimitInput; }
            set
            {
                if (string.Equals(_integralErrorLimitInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _integralErrorLimitInput = value;
                RaisePropertyChanged(nameof(IntegralErrorLimitInput));
            }
        }

        private string _feedbackDelayInput;
        /// <summary>
        /// Bound to TuningUiForControlMode.FeedbackDelay rather than to a PidSettingsUI member, but
        /// it is still part of IsPidParamsValid.
        /// </summary>
        public string FeedbackDelayInput
        {
            get { return _feedbackDelayInput; }
            set
            {
                if (string.Equals(_feedbackDelayInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _feedbackDelayInput = value;
                RaisePropertyChanged(nameof(FeedbackDelayInput));
            }
        }
        #endregion

        /// <summary>
        /// This full variable list is passed to every LogAxis call, together with the per-test list
        /// that the derived class supplies.
        /// </summary>
        private List<KsLogVariable> LogVariables => ScopeHelper.LogVariables;

        private RelayCommand _stepCommand;
        private string _amplitudeInput;
        /// <summary>
        /// The parsed value is raised before the text, then the rule runs. IsStepButtonEnabled
        /// reads this rule's result but is raised only by RaiseValidationDepedentPropertiesChanged.
        /// </summary>
        public string AmplitudeInput
        {
            get { return _amplitudeInput; }
            set
            {
                if (string.Equals(_amplitudeInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _amplitudeInput = value;
                RaisePropertyChanged(nameof(AmplitudeInputVal));
                RaisePropertyChanged(nameof(AmplitudeInput));
                Validator.ValidateCaller(nameof(AmplitudeInput));
            }
        }
        public double? AmplitudeInputVal => AmplitudeInput.ToDouble();


        private bool _stepRepeat;
        /// <summary>
        /// Read only at the end of each loop pass, so clearing it during a run lets the current
        /// step finish and then ends the run.
        /// </summary>
        public bool StepRepeat
        {
            get { return _stepRepeat; }
            set
            {
                if (_stepRepeat == value)
                {
                    return;
                }
                _stepRepeat = value;
                RaisePropertyChanged(nameof(StepRepeat));
            }
        }

        private bool _stepReciprocate;
        /// <summary>
        /// When set, RunStep flips StepReverse after each step, so repeated steps move back and
        /// forth instead of drifting one way.
        /// </summary>
        public bool StepReciprocate
        {
            get { return _stepReciprocate; }
            set
            {
                if (_stepReciprocate == value)
                {
                    return;
                }
                _stepReciprocate = value;
                RaisePropertyChanged(nameof(StepReciprocate));
            }
        }

        private bool _stepReverse;
        /// <summary>
        /// Negates the amplitude in RunStep. Reciprocation changes it, and the change is shown in
        /// the view.
        /// </summary>
        public bool StepReverse
        {
            get { return _stepReverse; }
            set
            {
                if (_stepReverse == value)
                {
                    return;
                }
                _stepReverse = value;
                RaisePropertyChanged(nameof(StepReverse));
            }
        }

        private string _stepDwellInput;
        public string StepDwellInput
        {
            get { return _stepDwellInput; }
            set
            {
                if (string.Equals(_stepDwellInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _stepDwellInput = value;
                RaisePropertyChanged(nameof(StepDwellInputVal));
                RaisePropertyChanged(nameof(StepDwellInput));
                Validator.ValidateCaller(nameof(StepDwellInput));
            }
        }
        /// <summary>
        /// Used directly as a millisecond delay in RunStep and added to the step log length.
        /// </summary>
        public int? StepDwellInputVal => StepDwellInput.ToInt();

        private bool _isStepping;
        /// <summary>
        /// Requires power, a valid amplitude and dwell, and every PID gain valid. ExecuteLastAction
        /// reads this property by name through reflection.
        /// </summary>
        public bool IsStepButtonEnabled => Axis.PowerOn &&
            Validator.GetResult(nameof(AmplitudeInput)).IsValid &&
            Validator.GetResult(nameof(StepDwellInput)).IsValid &&
            IsPidParamsValid();

        /// <summary>
        /// Also feeds IsPidParametersEnabled, so the gains lock while a step run is active. The
        /// setter is private because only stepCommandImpl changes it.
        /// </summary>
        public bool IsStepping
        {
            get { return _isStepping; }
            private set
            {
                if (_isStepping == value)
                {
                    return;
                }
                _isStepping = value;
                RaisePropertyChanged(nameof(IsPidParametersEnabled));
                RaisePropertyChanged(nameof(PidParametersOpacity));
                RaisePropertyChanged(nameof(IsStepping));
            }
        }

        /// <summary>
        /// Created once and kept. stepCommandImpl stores this same instance in _lastAxisAction so
        /// that ExecuteLastAction can run it again.
        /// </summary>
        public RelayCommand StepCommand
        {
            get
            {
                // The lambda is async void, so nothing can await it. An exception escaping
                // stepCommandImpl is therefore caught here, where it is shown and logged.
                return _stepCommand ?? (_stepCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        await stepCommandImpl();
                    }
                    catch (Exception ex)
                    {
                        // A run that throws has ended, so its button starts a run again.
                        IsStepping = false;
                        KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                        _logger.Error(ex.ToString());
                    }
                }));
            }
        }

        /// <summary>
        /// A press while a run is active cancels it. Otherwise the method configures the axis, then
        /// loops: start the log, step, dwell, wait for the log, and repeat while StepRepeat is set.
        /// After the loop it waits for the log, powers off a still-running axis and clears
        /// IsStepping.
        /// </summary>
        private async Task stepCommandImpl()
        {
            // Recorded on both start and stop presses, so the D/M buttons rerun the test that was
            // used last.
            _lastAxisAction = _stepCommand;
            _lastAxisActionIsEnabledProperty = nameof(IsStepButtonEnabled);

            if (IsStepping)
            {
                _logger.Info("Canceling StepCommand");
                // The running invocation is still awaiting inside its loop; the cancel makes that
                // await throw and sends it to the cancel handler.
                _cancelStep.Cancel();
                await UiHelper.DisableHitTestAfterStopClicked(_mainWindow);
            }
            else
            {
                // Set before the first await, so a second press during configuration takes the
                // cancel branch above.
                IsStepping = true;
                _cancelStep = new CancellationTokenSource(); // Can no longer cancel an already Cancel()-ed _cancelStep

                // Leaving P_TEST_RESPONSE makes IsPidConfigAllowed true, provided tuning actions
                // are enabled.
                ExpanderViewModel.SetCurrentExpanded(P_STEP);
                // False means the control-mode switch was declined; IsStepping is cleared so the
                // button reads as idle again.
                if (!await ConfigureModeAndDownload(StepControlMode))
                {
                    IsStepping = false;
                    return;
                }

                // Cleared by ProjectClosingMessage but checked only at the end of the loop, so a
                // closing project ends the run after the current pass.
                var continueLoop = true;
                // The following line might cause memory leak if not destroyed. But it should be managed
                // explicit because Locator.StateManager should be warned of project go down (Messenger doesn't provide token control)
                Messenger.Default.Register<ProjectClosingMessage>(this, _ =>
                {
                    continueLoop = false;
                });

                do
                {

                    // The log length matches the timing below: a 200 ms delay, 1000 ms of step
                    // time and then the dwell. With the default dwell of 100, the log runs 1300
                    // ms. Logging starts at once instead of on a trigger.
                    ScopeVM.LogAxis(Axis.Index, LogVariables, StepVisibleVariables, 1200 + StepDwellInputVal.Value,
                        KsLogTriggerType.logImmediately, StatisticsValues.RMS_Torque);
                    try
                    {
                        _logger.Info("Wait for LOG_TO_RUN_DELAY (20 milliseconds)");
                        await Task.Delay(200, _cancelStep.Token);

                        // The axis gets 1000 ms to settle before the dwell begins.
                        await RunStep(1000, StepDwellInputVal.Value, _cancelStep.Token);

                        _logger.Info("Wait for REPEAT_INTERVAL (500 milliseconds)");
                        await Task.Delay(500, _cancelStep.Token);

                        // The next pass starts only after this capture finishes, so each repeat
                        // gets its own full log.
                        await ScopeVM.WaitLogDone(_cancelStep.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        _logger.Info("StepCommand canceled");
                        // Moves the target to where the axis is now, so a cancelled step holds
                        // position instead of finishing its move.
                        Axis.Live.TargetPosition = Axis.Live.ActualPosition;
                        await ScopeVM.StopLog();
                        break;
                    }
                    catch (KsException ex)
                    {
                        _logger.Error(ex.ToString());
                        KMessageBox.Show(Locator.MainWindow,
                            LAN.ACTION_FAILED + " " + ex.Error.ToTranslationWithOriginalValue());
                    }
                    catch (Exception ex)
                    {
                        KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                        _logger.Error(ex.ToString());
                    }
                } while (StepRepeat && continueLoop);

                // No token is passed here, because the step token may already be cancelled and
                // would end the wait at once.
                await ScopeVM.WaitLogDone();

                // A still-running axis is powered off instead of left with its current gains.
                if (Axis.IsRunning)
                {
                    _logger.Info("PowerOff to stop unstable axis");
                    await Axis.PowerOffandInvoke(() => { }, true, true, _mainWindow);
                }

                IsStepping = false;
            }
        }

        /// <summary>
        /// Steps relative to the actual position, not the last target. Example: actual 10.0,
        /// amplitude 0.5 and StepReverse set give a target of 9.5. The method waits stepTime and
        /// then dwellTime, and both waits end early on cancel.
        /// </summary>
        private async Task RunStep(int stepTime, int dwellTime, CancellationToken cancelStep)
        {
            // Returns before setting a target, so no step is commanded after a cancel.
            if (cancelStep.IsCancellationRequested)
            {
                return;
            }

            _logger.Info("RunStep start");
            var step = StepReverse ? AmplitudeInputVal.Value * -1 : AmplitudeInputVal.Value;
            Axis.Live.TargetPosition = Axis.Live.ActualPosition + step;

            _logger.Info($"Wait for stepTime ({stepTime} milliseconds)");
            await Task.Delay(stepTime, cancelStep);
            
            // The flip happens after the move time but before the dwell. A cancel during the move
            // time leaves the direction unchanged.
            if (StepReciprocate)
            {
                StepReverse = !StepReverse;
            }

            _logger.Info($"Wait for dwellTime ({dwellTime} milliseconds)");
            await Task.Delay(dwellTime, cancelStep);
        }
        #endregion

        #region Curve Command
        private bool _isTCurveSelected;
        /// <summary>
        /// When set, RunCurve passes a jerk of 0 instead of JerkInputVal.
        /// </summary>
        public bool IsTCurveSelected
        {
            get { return _isTCurveSelected; }
            set
            {
                if (_isTCurveSelected == value)
                {
                    return;
                }
                _isTCurveSelected = value;
                RaisePropertyChanged(nameof(IsTCurveSelected));
            }
        }

        private string _distance;
        /// <summary>
        /// After its own rule, ValidateAll runs, because the total-time rule ties Distance,
        /// Velocity and CurveDwell together. Any of the three can change whether the others are
        /// valid.
        /// </summary>
        public string DistanceInput
        {
            get { return _distance; }
            set
            {
                if (string.Equals(_distance, value, StringComparison.Ordinal))
                {
                    return;
                }
                _distance = value;
                RaisePropertyChanged(nameof(DistanceInputVal));
                RaisePropertyChanged(nameof(DistanceInput));
                Validator.ValidateCaller(nameof(DistanceInput));
                Validator.ValidateAll(); // Add after all validators updated
            }
        }
        public double? DistanceInputVal => DistanceInput.ToDouble();

        private string _acc;
        /// <summary>
        /// Acceleration, deceleration and jerk only run their own rule; none of them enters the
        /// total curve time.
        /// </summary>
        public string AccelerationInput
        {
            get { return _acc; }
            set
            {
                if (string.Equals(_acc, value, StringComparison.Ordinal))
                {
                    return;
                }
                _acc = value;
                RaisePropertyChanged(nameof(AccelerationInputVal));
                RaisePropertyChanged(nameof(AccelerationInput));
                Validator.ValidateCaller(nameof(AccelerationInput));
            }
        }
        public double? AccelerationInputVal => AccelerationInput.ToDouble();
        private string _dec;
        public string DecelerationInput
        {
            get { return _dec; }
            set
            {
                if (string.Equals(_dec, value, StringComparison.Ordinal))
                {
                    return;
                }
                _dec = value;
                RaisePropertyChanged(nameof(DecelerationInputVal));
                RaisePropertyChanged(nameof(DecelerationInput));
                Validator.ValidateCaller(nameof(DecelerationInput));
            }
        }
        public double? DecelerationInputVal => DecelerationInput.ToDouble();


        private string _jerk;
        public string JerkInput
        {
            get { return _jerk; }
            set
            {
                if (string.Equals(_jerk, value, StringComparison.Ordinal))
                {
                    return;
                }
                _jerk = value;
                RaisePropertyChanged(nameof(JerkInputVal));
                RaisePropertyChanged(nameof(JerkInput));
                Validator.ValidateCaller(nameof(JerkInput));
            }
        }
        public double? JerkInputVal => JerkInput.ToDouble();


        private string _vel;
        /// <summary>
        /// Velocity divides the distance in the total-time estimate, so it also triggers
        /// ValidateAll.
        /// </summary>
        public string VelocityInput
        {
            get { return _vel; }
            set
            {
                if (string.Equals(_vel, value, StringComparison.Ordinal))
                {
                    return;
                }
                _vel = value;
                RaisePropertyChanged(nameof(VelocityInputVal));
                RaisePropertyChanged(nameof(VelocityInput));
                Validator.ValidateCaller(nameof(VelocityInput));
                Validator.ValidateAll(); // Add after all validators updated
            }
        }
        public double? VelocityInputVal => VelocityInput.ToDouble();


        private bool _curveRepeat;
        /// <summary>
        /// Checked at the end of each curve pass, like StepRepeat.
        /// </summary>
        public bool CurveRepeat
        {
            get { return _curveRepeat; }
            set
            {
                if (_curveRepeat == value)
                {
                    return;
                }
                _curveRepeat = value;
                RaisePropertyChanged(nameof(CurveRepeat));
            }
        }

        private bool _curveReciprocate;
        /// <summary>
        /// Flips CurveReverse after each completed move, so repeated curves go back and forth.
        /// </summary>
        public bool CurveReciprocate
        {
            get { return _curveReciprocate; }
            set
            {
                if (_curveReciprocate == value)
                {
                    return;
                }
                _curveReciprocate = value;
                RaisePropertyChanged(nameof(CurveReciprocate));
            }
        }

        private bool _curveReverse;
        public bool CurveReverse
        {
            get { return _curveReverse; }
            set
            {
                if (_curveReverse == value)
                {
                    return;
                }
                _curveReverse = value;
                RaisePropertyChanged(nameof(CurveReverse));
            }
        }

        private string _curveDwellInput;
        /// <summary>
        /// The dwell adds to the total curve time, so it also runs ValidateAll.
        /// </summary>
        public string CurveDwellInput
        {
            get { return _curveDwellInput; }
            set
            {
                if (string.Equals(_curveDwellInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _curveDwellInput = value;
                RaisePropertyChanged(nameof(CurveDwellInputVal));
                RaisePropertyChanged(nameof(CurveDwellInput));
                Validator.ValidateCaller(nameof(CurveDwellInput));

                Validator.ValidateAll(); // Add after all validators updated
            }
        }
        public int? CurveDwellInputVal => CurveDwellInput.ToInt();

        private bool _isRunningCurve;
        /// <summary>
        /// Requires power, all six curve inputs valid and every PID gain valid.
        /// </summary>
        public bool IsCurveButtonEnabled => Axis.PowerOn &&
            Validator.GetResult(nameof(DistanceInput)).IsValid &&
            Validator.GetResult(nameof(VelocityInput)).IsValid &&
            Validator.GetResult(nameof(AccelerationInput)).IsValid &&
            Validator.GetResult(nameof(DecelerationInput)).IsValid &&
            Validator.GetResult(nameof(JerkInput)).IsValid &&
            Validator.GetResult(nameof(CurveDwellInput)).IsValid &&
            IsPidParamsValid();

        /// <summary>
        /// Unlike IsStepping, this flag does not enter IsPidParametersEnabled, and its setter is
        /// public.
        /// </summary>
        public bool IsRunningCurve
        {
            get { return _isRunningCurve; }
            set
            {
                if (_isRunningCurve == value)
                {
                    return;
                }
                _isRunningCurve = value;
                RaisePropertyChanged(nameof(IsRunningCurve));
            }
        }

        private RelayCommand _curveCommand;
        /// <summary>
        /// Built once; the toggle and the error handling follow the same pattern as StepCommand.
        /// </summary>
        public RelayCommand CurveCommand
        {
            get
            {
                return _curveCommand ?? (_curveCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        await curveCommandImpl();
                    }
                    catch (Exception ex)
                    {
                        // A run that throws has ended, so its button starts a run again.
                        IsRunningCurve = false;
                        // Show error to user to let them know that something is wrong
                        KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                        _logger.Error(ex.ToString());
                    }
                }));
            }
        }

        /// <summary>
        /// Same toggle as stepCommandImpl, but each pass moves with MoveRelative and the log waits
        /// for a position trigger. On cancel the axis is halted. After the loop the log is stopped
        /// and then awaited.
        /// </summary>
        private async Task curveCommandImpl()
        {
            _lastAxisAction = _curveCommand;
            _lastAxisActionIsEnabledProperty = nameof(IsCurveButtonEnabled);

            if (IsRunningCurve)
            {
                _logger.Info("Canceling CurveCommand");
                _cancelCurve.Cancel();
                await UiHelper.DisableHitTestAfterStopClicked(_mainWindow);
            }
            else
            {
                // Set before any await, so a second press during configuration cancels instead of
                // starting another run.
                IsRunningCurve = true;
                _cancelCurve = new CancellationTokenSource(); // Can no longer cancel an already Cancel()-ed _cancelCurve

                ExpanderViewModel.SetCurrentExpanded(P_CURVE);
                if (!await ConfigureModeAndDownload(CurveAndJogControlMode))
                {
                    IsRunningCurve = false;
                    return;
                }

                var continueLoop = true;
                // The following line might cause memory leak if not destroyed. But it should be managed
                // explicit because Locator.StateManager should be warned of project go down (Messenger doesn't provide token control)
                Messenger.Default.Register<ProjectClosingMessage>(this, _ =>
                {
                    continueLoop = false;
                });

                do
                {
                    try
                    {
                        // The trigger direction follows the sign of the move. Example: a distance
                        // of -5 gives logBelowLimit with its trigger at target - 0.0001, so
                        // logging starts as the interpolated position leaves the start point.
                        var dir = GetCurveDistance() > 0 ? KsLogTriggerType.logAboveLimit: KsLogTriggerType.logBelowLimit;
                        var posTriggerOffset = dir == KsLogTriggerType.logAboveLimit ? 0.0001 : -0.0001;
                        // The log length is the estimated move time plus the dwell. Example: 100
                        // at velocity 10 with a dwell of 100 gives 12000 + 100 = 12100 ms.
                        ScopeVM.LogAxis(Axis.Index, LogVariables, CurveAndJogVisibleVariables,
                            GetEstimatedCurveTime(DistanceInputVal.Value, VelocityInputVal.Value) + CurveDwellInputVal.Value,
                            dir, StatisticsValues.RMS_Torque, KsLogVariable.logInterpolationPosition,
                            Axis.Live.TargetPosition + posTriggerOffset);
                       
                        _logger.Info("Wait for LOG_TO_RUN_DELAY (20 milliseconds)");
                        await Task.Delay(20, _cancelCurve.Token);
                        // Returns once the move has finished or the wait inside it ends.
                        await RunCurve(_cancelCurve.Token);

                        _logger.Info($"Wait for CurveDwellInputVal ({CurveDwellInputVal.Value} milliseconds)");
                        await Task.Delay(CurveDwellInputVal.Value, _cancelCurve.Token);

                        _logger.Info("Wait for REPEAT_INTERVAL (500 milliseconds)");
                        await Task.Delay(500, _cancelCurve.Token);

                        await ScopeVM.WaitLogDone(_cancelCurve.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        _logger.Info("CurveCommand canceled");
                        await ScopeVM.StopLog();
                        // Unlike the step test, a cancelled curve halts the axis instead of
                        // resetting its target.
                        await Axis.Halt(_mainWindow);
                        break;
                    }
                    catch (KsException ex)
                    {
                        _logger.Error(ex.ToString());
                        KMessageBox.Show(Locator.MainWindow,
                            LAN.ACTION_FAILED + " " + ex.Error.ToTranslationWithOriginalValue());
                    }
                    catch (Exception ex)
                    {
                        KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                        _logger.Error(ex.ToString());
                    }
                } while (CurveRepeat && continueLoop);

                // The log is stopped before the wait, so a trigger that never fired cannot keep
                // WaitLogDone waiting.
                await ScopeVM.StopLog();
                await ScopeVM.WaitLogDone(); // BUG26936

                if (Axis.IsRunning)
                {
                    _logger.Info("PowerOff to stop unstable axis");
                    await Axis.PowerOffandInvoke(() => { }, true, true, _mainWindow);
                }

                IsRunningCurve = false;
            }
        }

        /// <summary>
        /// Moves by the signed curve distance. mcAborting lets this move replace any motion in
        /// progress. The method waits on the move, with 10 * 1000 and the cancel token, before
        /// flipping the direction when reciprocating.
        /// </summary>
        private async Task RunCurve(CancellationToken token)
        {
            _logger.Info("RunCurve start");

            // No repeat, repeat is responsibility of command
            await ((IAxis)Axis).MoveRelative(GetCurveDistance(),
                VelocityInputVal.Value, AccelerationInputVal.Value,
                DecelerationInputVal.Value, IsTCurveSelected ? 0: JerkInputVal.Value, McBufferMode.mcAborting).WaitUntilDoneErrorOrAborted(10 * 1000, token);

            if (CurveReciprocate)
            {
                CurveReverse = !CurveReverse;
            }
        }

        /// <summary>
        /// Returns the signed distance: the input as entered, or negated when CurveReverse is set.
        /// </summary>
        private double GetCurveDistance()
        {
            if (!CurveReverse)
            {
                return DistanceInputVal.Value;
            }

            return DistanceInputVal.Value * -1;
        }

        /// We know that when running T curve, the acc time and dec time are the same. So we have
        /// T time = acc stage + const vel stage + dec stage = 2* acc stage + const vel stage
        ///        = 2 * clamp(pi/2 * vel/acc,Tv/2) + (D - S-shape stage)/vel
        ///        <= pi*vel/acc + (D - clamp(pi/2 * vel/acc,Tv/2)* vel )/vel
        ///        <=  pi*vel/acc + D/vel // upper bound designed for safety
        ///
        /// The real time is smaller because some acc will not reach t acc
        /// We take 1.2 times the estimated curve time to make sure the log contains the complete curve
        public static double GetEstimatedCurveTime(double distance, double velocity)
        {
            // Distance over velocity gives seconds; times 1.2 for margin and 1000 for
            // milliseconds. Abs covers reverse moves. Example: 50 at 25 gives 2 s, so 2400 ms.
            return Math.Abs(distance / velocity * 1.2 * 1000);
        }
        #endregion
        #region Constant Speed Command
        private string _speedVel;
        /// <summary>
        /// The sign of this value picks the jog direction and the log trigger direction; RunJog
        /// uses its magnitude as the speed.
        /// </summary>
        public string SpeedVelocityInput
        {
            get { return _speedVel; }
            set
            {
                if (string.Equals(_speedVel, value, StringComparison.Ordinal))
                {
                    return;
                }
                _speedVel = value;
                RaisePropertyChanged(nameof(SpeedVelocityInputVal));
                RaisePropertyChanged(nameof(SpeedVelocityInput));
                Validator.ValidateCaller(nameof(SpeedVelocityInput));

            }
        }
        public double? SpeedVelocityInputVal => SpeedVelocityInput.ToDouble();
        private string _speedTime;
        /// <summary>
        /// Sets both the jog duration and the log length, in milliseconds.
        /// </summary>
        public string SpeedRunTimeInput
        {
            get { return _speedTime; }
            set
            {
                if (string.Equals(_speedTime, value, StringComparison.Ordinal))
                {
                    return;
                }
                _speedTime = value;
                RaisePropertyChanged(nameof(SpeedRunTimeInputVal));
                RaisePropertyChanged(nameof(SpeedRunTimeInput));
                Validator.ValidateCaller(nameof(SpeedRunTimeInput));
            }
        }
        public int? SpeedRunTimeInputVal => SpeedRunTimeInput.ToInt();

        private bool _isRunningConstantSpeed;

        /// <summary>
        /// Requires power, both constant-speed inputs valid and every PID gain valid.
        /// </summary>
        public bool IsConstantSpeedButtonEnabled => Axis.PowerOn &&
            Validator.GetResult(nameof(SpeedVelocityInput)).IsValid &&
            Validator.GetResult(nameof(SpeedRunTimeInput)).IsValid &&
            IsPidParamsValid();

        public bool IsRunningConstantSpeed
        {
            get { return _isRunningConstantSpeed; }
            set
            {
                if (_isRunningConstantSpeed == value)
                {
                    return;
                }
                _isRunningConstantSpeed = value;
                RaisePropertyChanged(nameof(IsRunningConstantSpeed));
            }
        }

        private RelayCommand _constantSpeedCommand;
        /// <summary>
        /// Built once; same toggle and error-handling pattern as the other two commands.
        /// </summary>
        public RelayCommand ConstantSpeedCommand
        {
            get
            {
                return _constantSpeedCommand ?? (_constantSpeedCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        await constantSpeedCommandImpl();
                    }
                    catch (Exception ex)
                    {
                        // A run that throws has ended, so its button starts a run again.
                        IsRunningConstantSpeed = false;
                        // Show error to user to let them know that something is wrong
                        KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                        _logger.Error(ex.ToString());
                    }
                }));
            }
        }

        /// <summary>
        /// A single run with no repeat loop. The method configures the axis, arms a
        /// position-triggered log, jogs for the run time and waits 500 ms. Every outcome then
        /// reaches the halt, the log stop and the power-off check below.
        /// </summary>
        private async Task constantSpeedCommandImpl()
        {
            _lastAxisAction = _constantSpeedCommand;
            _lastAxisActionIsEnabledProperty = nameof(IsConstantSpeedButtonEnabled);

            if (IsRunningConstantSpeed)
            {
                _logger.Info("Canceling ConstantSpeedCommand");
                _cancelConstSpeed.Cancel();
                await UiHelper.DisableHitTestAfterStopClicked(_mainWindow);
            }
            else
            {
                IsRunningConstantSpeed = true;
                _cancelConstSpeed = new CancellationTokenSource(); // Can no longer cancel an already Cancel()-ed _cancelConstSpeed

                ExpanderViewModel.SetCurrentExpanded(P_CONSTANT_SPEED);
                if (!await ConfigureModeAndDownload(CurveAndJogControlMode))
                {
                    IsRunningConstantSpeed = false;
                    return;
                }

                // Same trigger rule as the curve test. A velocity of 0 selects logBelowLimit and
                // an offset of -0.0001.
                var dir = SpeedVelocityInputVal.Value > 0 ? KsLogTriggerType.logAboveLimit: KsLogTriggerType.logBelowLimit;
                var posTriggerOffset = dir == KsLogTriggerType.logAboveLimit ? 0.0001 : -0.0001;
                // The log lasts exactly the run time. Example: 1000 gives a 1000 ms log with no
                // margin.
                ScopeVM.LogAxis(Axis.Index, LogVariables, CurveAndJogVisibleVariables,
                    SpeedRunTimeInputVal.Value, dir, StatisticsValues.RMS_Torque, KsLogVariable.logInterpolationPosition,
                    Axis.Live.TargetPosition + posTriggerOffset);

                try
                {
                    _logger.Info("Wait for LOG_TO_RUN_DELAY (20 milliseconds)");
                    await Task.Delay(20, _cancelConstSpeed.Token);
                    await RunJog(_cancelConstSpeed.Token);

                    _logger.Info("Wait for CONST_SPEED_DWELL_TIME (500 milliseconds)");
                    await Task.Delay(500, _cancelConstSpeed.Token);
                }
                catch (TaskCanceledException)
                {
                    // No break or return follows, so a cancelled run still falls through to the
                    // halt.
                    await ScopeVM.StopLog();
                }
                catch (KsException ex)
                {
                    _logger.Error(ex.ToString());
                    KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED + " " + ex.Error.ToTranslationWithOriginalValue());
                }
                catch (Exception ex)
                {
                    KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                    _logger.Error(ex.ToString());
                }

                // The jog keeps going after RunJog returns, so this halt is what ends the motion
                // in every case.
                await Axis.Halt(_mainWindow); // Time may pass when stopping axis
                await ScopeVM.StopLog();

                if (Axis.IsRunning)
                {
                    _logger.Info("PowerOff to stop unstable axis");
                    await Axis.PowerOffandInvoke(() => { }, true, true, _mainWindow);
                }

                IsRunningConstantSpeed = false;
            }
        }

        /// <summary>
        /// Jog is called without await. The motion continues through the delay and stops only when
        /// the caller halts it. Acceleration, deceleration and jerk are the defaults for the
        /// speed's magnitude. Example: -20 gives a speed of 20 in mcNegativeDirection, and 0 also
        /// selects the negative direction.
        /// </summary>
        private async Task RunJog(CancellationToken token)
        {
            _logger.Info("RunJog start");
            var speed = Math.Abs(SpeedVelocityInputVal.Value);
            Axis.Jog(speed, (DefaultMotionParameters.GetDefaultAcceleration(Axis, speed)), DefaultMotionParameters.GetDefaultDeceleration(Axis, speed),
                DefaultMotionParameters.GetDefaultJerk(Axis, speed),
                SpeedVelocityInputVal.Value > 0 ? McDirection.mcPositiveDirection : McDirection.mcNegativeDirection);

            _logger.Info($"Wait for SpeedRunTimeInputVal ({SpeedRunTimeInputVal.Value} milliseconds)");
            await Task.Delay(SpeedRunTimeInputVal.Value, token);
        }

        #endregion
        #region Command Common
        private string _otherPidDiffOrErrorMessage;
        /// <summary>
        /// Only derived classes set this; this class never reads it.
        /// </summary>
        public string OtherPidDiffOrErrorMessage
        {
            get { return _otherPidDiffOrErrorMessage; }
            protected set
            {
                if (string.Equals(_otherPidDiffOrErrorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _otherPidDiffOrErrorMessage = value;
                RaisePropertyChanged(nameof(OtherPidDiffOrErrorMessage));
            }
        }

        private string _controlModeNotSupportedMessage;
        public string ControlModeNotSupportedMessage
        {
            get { return _controlModeNotSupportedMessage; }
            protected set
            {
                if (string.Equals(_controlModeNotSupportedMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _controlModeNotSupportedMessage = value;
                RaisePropertyChanged(nameof(ControlModeNotSupportedMessage));
            }
        }

        /// <summary>
        /// Passed by ref to AskForDownload, so the answer it stores lasts for this view model's
        /// lifetime. It starts as null.
        /// </summary>
        private bool? _isAutoDownloadEnabled;

        /// <summary>
        /// Lets StopActions ignore the power and state changes that ConfigureModeAndDownload itself
        /// causes.
        /// </summary>
        private bool _isConfiguring;

        // It would blink between sending commands, so that user have to press command button all the time.
        // So request that CONFIG button will never disable for command buttons.
        private async Task<bool> ConfigureModeAndDownload(McControlMode mode)
        {
            // While this flag is set, StopActions does nothing. Powering on here changes PowerOn
            // and State, which would otherwise cancel the token this run just created. It is
            // cleared however this method ends, also when the download or the power-on throws.
            _isConfiguring = true;
            // Returns false only when the control-mode switch is declined. A failing download or
            // power-on throws through the finally block to the command's catch, which clears the
            // running flag.
            try
            {
                if (!await _controlModeSwitcher.AskToSwitchControlModeIfNecessary(Axis, mode))
                {
                    return false;
                }

                // A download happens only when the settings differ and the user, or the stored
                // choice, agrees. When the download is declined, the test still runs with the
                // current settings.
                if (_axisDownloader.IsDiff && AxisDownloader.AskForDownload(ref _isAutoDownloadEnabled, _askForDownloadForActionService))
                {
                    await _axisDownloader.DownloadSettings(DialogueOption.PopupErrors);
                }

                // When Wait for moment needed before actions on certain illegal statues, return. The commands will be missed and user would have to hit command again
                await Axis.PowerAsyncWithHitTestDisabled(true, true, true, _mainWindow);
                return true;
            }
            finally
            {
                _isConfiguring = false;
            }
        }
        #endregion


        #region IsExecutePreviousActionAfterValueChanged
        /// <summary>
        /// user/application setting, returns true if the user wants the previous command action to be automatically executed after a parameter value has been changed
        /// </summary>
        public bool IsExecutePreviousAction
        {
            // Reads and writes the application setting directly, so the choice is shared by every
            // instance that uses these settings.
            get { return Settings.Default.executePreviousActionAfterValueChanged; }
            set
            {
                if (IsExecutePreviousAction == value)
                {
                    return;
                }

                Settings.Default.executePreviousActionAfterValueChanged = value;

                RaisePropertyChanged(nameof(IsExecutePreviousAction));
            }
        }

        #region LastAction
        /// <summary>
        /// Set at the start of each test method to that command, whether the press starts or stops
        /// it. It stays null until a test button is first used.
        /// </summary>
        private RelayCommand _lastAxisAction;

        //1. _lastAxisAction should never be null, so we Execute it
        //2. if _lastAxisAction's CanExecute is false, we should not Execute it, which is not possible with code
        //3. if IsExecutePreviousAction is false, we should not Execute it
        //4. the IsXXXButtonEnabled is enough to distinguish situation 2 & 3
        private string _lastAxisActionIsEnabledProperty;

        /// <summary>
        /// Does nothing before any test has run, when the stored enable property reads false, or
        /// when the setting is off. Execute goes through the toggle, so a value change during a run
        /// stops that run instead of starting another.
        /// </summary>
        private void ExecuteLastAction()
        {
            // The enable property is looked up by name through reflection, so its name must match
            // one of the IsXxxButtonEnabled properties.
            if (_lastAxisAction == null || !this.GetBoolPropertyValue(_lastAxisActionIsEnabledProperty))
            {
                return;
            }

            if (Settings.Default.executePreviousActionAfterValueChanged)
            {
                _lastAxisAction.Execute(null);
            }
        }

        #endregion
        #endregion

        #region d-m-button

        private RelayCommand<string> _d2Command;
        /// <summary>
        /// The parameter is the name of a string property; its value is halved and written back as
        /// text. Example: "4" becomes 2, and "0" becomes 0.1 / 2 = 0.05.
        /// </summary>
        public RelayCommand<string> D2Command
        {
            get
            {
                return _d2Command ?? (_d2Command = new RelayCommand<string>(propertyName =>
                {
                    this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) / 2).ToFixedPointString());
                    ExecuteLastAction();
                }));
            }
        }

        private RelayCommand<string> _d11Command;
        /// <summary>
        /// Divides by 1.1. Example: "11" becomes 10 before ToFixedPointString formats it.
        /// </summary>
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

        private RelayCommand<string> _d101Command;
        /// <summary>
        /// Divides by 1.01 for a fine step down. Example: "101" becomes 100.
        /// </summary>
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

        private RelayCommand<string> _m101Command;
        /// <summary>
        /// Multiplies by 1.01 for a fine step up. Example: "100" becomes 101.
        /// </summary>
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

        private RelayCommand<string> _m11Command;
        /// <summary>
        /// Multiplies by 1.1. Example: "10" becomes 11.
        /// </summary>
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

        private RelayCommand<string> _m2Command;
        /// <summary>
        /// Doubles the value. Example: "0" becomes 0.1 * 2 = 0.2, since a zero is replaced first.
        /// </summary>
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
        /// Zero is replaced by 0.1 so that multiplying can move a value off zero. Without it, every
        /// multiply button would leave 0 unchanged.
        /// </summary>
        private double GetValueOrDefault(string propertyName)
        {
            var value = this.GetDoublePropertyValue(propertyName);
            if (value != 0)
            {
                return value;
            }

            // return a small value by default
            return 0.1;
        }
        #endregion

        #region Various
        /// <summary>
        /// The enable properties read validator results and PowerOn but raise nothing themselves,
        /// so every one of them is raised here.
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
        /// Queues an empty action, so hiding the view does no work and does not stop a running
        /// test.
        /// </summary>
        public override Task OnHidden()
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// Cancels every token, including those of tests that are not running. A cancelled idle
        /// source does not affect later runs, because each start creates a new one.
        /// </summary>
        private void StopActions()
        {
            // ConfigureModeAndDownload powers the axis on, which raises PowerOn and State. Without
            // this check, that event would cancel the token the run has just created.
            if (_isConfiguring)
            {
                return;
            }

            _cancelStep.Cancel();
            _cancelCurve.Cancel();
            _cancelConstSpeed.Cancel();
        }
        #endregion
        #endregion

        #region Properties - Local
        #region Special Appearance Restrictions
        /// <summary>
        /// Derived classes may return false to disable the test actions and the PID fields.
        /// </summary>
        public virtual bool IsPidTuningActionsEnabled => true;

        /// <summary>
        /// 0.3 when actions are disabled, matching the low opacity used by PidParametersOpacity.
        /// </summary>
        public double PidTuningActionsOpacity => IsPidTuningActionsEnabled ? 1 : 0.3;
        #endregion
        #region IsCurrentControlModeSupported

        /// <summary>
        /// When false, IsPidParametersEnabled is true whatever the expander or the run state.
        /// </summary>
        public bool IsCurrentControlModeSupported
        {
            get { return _isCurrentControlModeSupported; }
            protected set
            {
                if (_isCurrentControlModeSupported == value)
                {
                    return;
                }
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
                {
                    return;
                }
                _isActionsPanelEnabled = value;
                RaisePropertyChanged(nameof(IsActionsPanelEnabled));
            }
        }

        /// <summary>
        /// PID editing needs actions enabled and a section other than P_TEST_RESPONSE open.
        /// IsPidParametersEnabled then also needs the axis idle and no step run, unless the control
        /// mode is unsupported. Example: P_STEP open while stepping gives false.
        /// </summary>
        private bool IsPidConfigAllowed => IsPidTuningActionsEnabled && (ExpanderViewModel.CurrentExpandedForXamlBinding != P_TEST_RESPONSE);
        /// <summary>
        /// Pid parameters should be both allowed and available to enable
        /// </summary>
        public bool IsPidParametersEnabled => (IsPidConfigAllowed && !Axis.IsRunning && !IsStepping) || !IsCurrentControlModeSupported;

        /// <summary>
        /// 1 when editable, 0.6 when allowed but locked by a running axis or step run, and 0.3 when
        /// not allowed at all.
        /// </summary>
        public double PidParametersOpacity
        {
            get
            {
                if (IsPidParametersEnabled)
                {
                    return 1;
                }

                return IsPidConfigAllowed ? 0.6 : 0.3;
            }
        }
        #endregion
        #region ExpanderViewModel
        private ExpanderVM _expanderViewModel;
        /// <summary>
        /// The setter raises IsPidConfigAllowed and the PID enable properties, because they read
        /// this instance's current section.
        /// </summary>
        public ExpanderVM ExpanderViewModel
        {
            get
            {
                return _expanderViewModel;
            }
            set
            {
                if (Equals(_expanderViewModel, value))
                {
                    return;
                }

                _expanderViewModel = value;
                RaisePropertyChanged(nameof(IsPidConfigAllowed));
                RaisePropertyChanged(nameof(IsPidParametersEnabled));
                RaisePropertyChanged(nameof(PidParametersOpacity));
                RaisePropertyChanged(nameof(ExpanderViewModel));
            }
        }
        #endregion
        #region Response Testing

        /// <summary>
        /// Set only by derived classes; this class only notifies the view of the change.
        /// </summary>
        public ResponseTestingVM ResponseTestingVM
        {
            get
            {
                return _responseTestingVM;
            }
            protected set
            {
                if (Equals(_responseTestingVM, value))
                {
                    return;
                }

                _responseTestingVM = value;
                RaisePropertyChanged(nameof(ResponseTestingVM));
            }
        }
        #endregion
        #endregion

        #region Properties - In Project
        #region TuningUiForControlMode
        public TuningUiForControlMode TuningUiForControlMode { get; }
        #endregion
        #region Axis
        public IAxisModel Axis { get; }
        #endregion
        #region ScopeVM
        public ScopeVM ScopeVM { get; }
        #endregion
        #region SubsystemInfo
        public ISubsystemModel SubsystemInfo { get; }
        #endregion
        #region AxisDownloadUploadVM
        public IAxisDownloadUploadVM AxisDownloadUploadVM { get; }
        #endregion
        #region AxisUiControlModeManager
        public IAxisUiControlModeManager AxisUiControlModeManager { get; }
        #endregion
        #region Pid
        /// <summary>
        /// The PID settings object of the derived class; this class does not read it.
        /// </summary>
        protected abstract McPidSettings Pid { get; }
        #endregion
        #endregion

        #region Pure virtual
        /// <summary>
        /// Implemented by derived classes; nothing in this class calls it.
        /// </summary>
        public abstract void ResetAllPidParams();

        /// <summary>
        /// Passed to LogAxis for the step test, alongside the full LogVariables list.
        /// </summary>
        protected abstract List<KsLogVariable> StepVisibleVariables { get; }

        protected abstract List<KsLogVariable> CurveAndJogVisibleVariables { get; }
        #endregion
        #region Tune curve & step

        /// <summary>
        /// The mode ConfigureModeAndDownload switches to before a step run.
        /// </summary>
        public abstract McControlMode StepControlMode { get; }

        /// <summary>
        /// Used by both the curve test and the constant-speed test.
        /// </summary>
        public abstract McControlMode CurveAndJogControlMode { get; }
        #endregion
        #region Pid parameters
        /// <summary>
        /// Section keys for ExpanderVM. Each test opens its own section, and P_TEST_RESPONSE being
        /// open locks the PID fields.
        /// </summary>
        public const string P_CONSTANT_SPEED = "P_CONSTANT_SPEED";
        public const string P_TEST_RESPONSE = "P_TEST_RESPONSE";
        public const string P_STEP = "P_STEP";
        public const string P_CURVE = "P_CURVE";
        #endregion
    }
}
