/*
 * Runs step-response tests on one axis: a short torque or velocity excitation, or, for the
 * position variant, a relative move, with a scope recording the response. Pressing the test
 * command first downloads changed settings if the user agrees, then switches the axis to the
 * subclass's control mode and powers it on. It then arms a triggered recording, starts the motion
 * and waits either for a fixed time or for the move to end, and afterwards halts the axis, stops
 * recording and powers off an axis that is still moving. One CancellationTokenSource is shared by
 * a second press of the command and by the axis handler that reacts to a loss of power. Validation
 * rules on the input strings decide whether the test button is enabled.
 */
using KsLanguage;
using RennoLix.KINGSTAR.Base.Class;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using KScope;
using log4net;

namespace KsTuning
{
    public abstract class ResponseTestingVM : ValidatableViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly AxisTuningVM _tuningVM;
        private readonly IAxisConfig _axisConfig;
        private readonly IAxisDownloader _axisDownloader;
        private readonly IWindow _mainWindow;
        private readonly IAskForDownloadForActionService _askForDownloadForActionService;
        private readonly IControlModeSwitcher _controlModeSwitcher;
        private readonly ISubsystemModel _subsystemModel;
        private IAxisModel _axis;
        private IScopeVM _scopeVM;
        private string _additionalVelocityInput;
        private bool _isRunningTest;
        private RelayCommand _testCommand;
        /// <summary>
        /// Remembers the user's answer to the download prompt across test runs; it is passed by ref
        /// so that AxisDownloader.AskForDownload can store a choice.
        /// </summary>
        private bool? _isAutoDownloadEnabled;
        /// <summary>
        /// True while settings are downloaded and the mode and power are being set up, so that the
        /// power changes this causes do not cancel the test through StopActions.
        /// </summary>
        private bool _isConfiguring;
        public abstract string RecommendedValueTooltip { get; }
        public abstract string AmplitudeHeader { get; }
        public abstract string AmplitudeUnit { get; }
        public abstract bool IsPositionDelayVisible { get; }
        public abstract bool IsAdditionalVelocityInputVisible { get; }
        protected abstract McControlMode ControlMode { get; }
        protected abstract DelayType DelayType { get; }
        public abstract string TestButtonTooltip { get; }

        protected abstract List<KsLogVariable> VisibleVariables { get; }
        protected abstract McPidSettings Pid { get; }

        /// <summary>
        /// Default amplitude as text; the torque subclass replaces it with "5" in its constructor.
        /// </summary>
        private string _amplitudeInput = "1";
        /// <summary>
        /// Created up front so that StopActions can cancel before any test has run; each new test
        /// replaces it with a fresh source.
        /// </summary>
        private CancellationTokenSource _cancelTest = new CancellationTokenSource();
        [SuppressMessage("ReSharper", "TemplateIsNotCompileTimeConstantProblem")]
        protected ResponseTestingVM(AxisTuningVM tuningVM, ResponseTestingVMDependencies dependencies)
        {

            _subsystemModel = dependencies.SubsystemInfo;
            Axis = dependencies.Axis;
            _axisConfig = dependencies.AxisConfig;
            ScopeVM = dependencies.ScopeVM;
            _axisDownloader = dependencies.AxisDownloader;
            _tuningVM = tuningVM;
            _mainWindow = dependencies.MainWindow;
            _askForDownloadForActionService = dependencies.AskForDownloadForActionService;
            _controlModeSwitcher = dependencies.ControlModeSwitcher;
            // The button state also depends on the tuning view model's feedback delay error, so a
            // change to that input must refresh IsTestButtonEnabled.
            _tuningVM.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_tuningVM.FeedbackDelayInput))
                {
                    RaisePropertyChanged(nameof(IsTestButtonEnabled));
                }
            };

            // The property handler, the initial velocity text and both validation rules are set up
            // only for an axis that is online; offline, AdditionalVelocityInput starts as null.
            if (Axis.IsOnline)
            {
                Axis.PropertyChanged += AxisModel_PropertyChanged;
                _additionalVelocityInput = Axis.MotionProfile.MaximumVelocity.ToPureDigits();

                Validator.AddRule(nameof(AmplitudeInput), () =>
                {
                    return ValidateAmplitude();
                });

                Validator.AddRule(nameof(AdditionalVelocityInput), () =>
                {
                    return RuleResultHelper.AssertBetween_andNotNull(AdditionalVelocityInputVal, 0,
                        Axis.MotionProfile.MaximumVelocity);
                });
            }

            // Other parts of the program can ask for the velocity limit to be reloaded; the reload
            // reads the configured value, not the live motion profile that the constructor reads.
            Messenger.Default.Register<RequestForUpdatingMotionParameters>(this, (RequestForUpdatingMotionParameters msg) =>
            {
                UpdateMotionParameters();
            });
        }

        private void UpdateMotionParameters()
        {
            AdditionalVelocityInput = _axisConfig.MotionProfileMaximumVelocity.ConfigValue.ToPureDigits();
            RaisePropertyChanged(nameof(RecommendedValueTooltip));
        }

        /// <summary>
        /// Position tests accept any sign, since a negative amplitude moves backwards, but they
        /// reject moves whose estimated duration exceeds 30000 ms; the other tests need an
        /// amplitude greater than 0. Example: amplitude 3000 with maximum velocity 100 gives 36000
        /// ms, which is rejected.
        /// </summary>
        private RuleResult ValidateAmplitude()
        {
            if (this is PosResponseTestingVM) //不需要验证，验证通过才能启动PosResponseTesting
            {
                // Checked before EstimatedCurveTime, which reads AmplitudeInputVal.Value and would
                // throw on null.
                if (!AmplitudeInputVal.HasValue)
                {
                    return RuleResultHelper.AssertNotNull(AmplitudeInputVal);
                }
                var amplitudeRuleResult = new RuleResult();
                if (EstimatedCurveTime > 30000)
                {
                    amplitudeRuleResult.AddError(String.Format(LAN.CURVE_TOO_LONG_FOR_TESTING));   
                }
                return amplitudeRuleResult;
            }
            return RuleResultHelper.AssertLarger0(AmplitudeInputVal);
        }
        
        /// <summary>
        /// Power and state changes refresh the button, and turning power off or disabling the axis
        /// cancels a running test. Unit changes refresh the tooltip because the velocity variant
        /// builds it from Axis.Unit.
        /// </summary>
        private void AxisModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Axis.PowerOn):
                case nameof(Axis.State):
                    //Validator.GetResult(nameof(AmplitudeInput)).IsValid 供UI使用, 判断GetResult有效性之前要先验证
                    RaiseValidationDepedentPropertiesChanged();
                    if (!Axis.PowerOn || Axis.State == AxisState.axisDisabled)
                    {
                        StopActions();
                    }
                    break;

                case nameof(Axis.Unit):
                    RaisePropertyChanged(nameof(RecommendedValueTooltip));
                    break;
            }
        }
        /// <summary>
        /// Setting the axis refreshes the dependent button state and curve time, since both read
        /// the axis.
        /// </summary>
        public IAxisModel Axis
        {
            get { return _axis; }
            private set
            {
                if (Equals(_axis, value))
                {
                    return;
                }
                _axis = value;
                RaisePropertyChanged(nameof(IsTestButtonEnabled));
                RaisePropertyChanged(nameof(EstimatedCurveTime));
                RaisePropertyChanged(nameof(Axis));
            }
        }

        public IScopeVM ScopeVM
        {
            get { return _scopeVM; }
            set
            {
                if (Equals(_scopeVM, value))
                {
                    return;
                }
                _scopeVM = value;
                RaisePropertyChanged(nameof(ScopeVM));
            }
        }

        /// <summary>
        /// Ordinal comparison skips identical text. Otherwise the parsed value and the estimated
        /// time are announced as changed, and then the amplitude rule runs again.
        /// </summary>
        public string AmplitudeInput
        {
            get => _amplitudeInput;
            set
            {
                if (string.Equals(_amplitudeInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _amplitudeInput = value;
                RaisePropertyChanged(nameof(AmplitudeInputVal));
                RaisePropertyChanged(nameof(EstimatedCurveTime));
                RaisePropertyChanged(nameof(AmplitudeInput));
                Validator.ValidateCaller(nameof(AmplitudeInput));
            }
        }

        public double? AmplitudeInputVal => AmplitudeInput.ToDouble();
        
        
        /// <summary>
        /// Velocity used for the position move; its rule keeps the value between 0 and the axis's
        /// maximum profile velocity.
        /// </summary>
        public string AdditionalVelocityInput
        {
            get => _additionalVelocityInput;
            set
            {
                if (string.Equals(_additionalVelocityInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _additionalVelocityInput = value;
                RaisePropertyChanged(nameof(AdditionalVelocityInputVal));
                RaisePropertyChanged(nameof(AdditionalVelocityInput));
                Validator.ValidateCaller(nameof(AdditionalVelocityInput));
            }
        }

        public double? AdditionalVelocityInputVal => AdditionalVelocityInput.ToDouble();

        /// <summary>
        /// Test length as 480 controller cycles scaled by 1000; with a Cycle of 0.001 this is 480.
        /// The cast truncates any fraction.
        /// </summary>
        private int TestExecutionTime => (int)(_subsystemModel.Cycle * 1000 * 480);
        
        /// <summary>
        /// Enabled only when the axis has power, the amplitude rule passes and the feedback delay
        /// has no error. The velocity rule is added to these only for subclasses that show that
        /// input.
        /// </summary>
        public bool IsTestButtonEnabled
        {
            get
            {
                var result = Axis.PowerOn && Validator.GetResult(nameof(AmplitudeInput)).IsValid && !_tuningVM.HasError(nameof(_tuningVM.FeedbackDelayInput));
                if (IsAdditionalVelocityInputVisible)
                {
                    return result && Validator.GetResult(nameof(AdditionalVelocityInput)).IsValid;
                }
                return result;               
            }
        }
        
        public bool IsRunningTest
        {
            get { return _isRunningTest; }
            set
            {
                if (_isRunningTest == value)
                {
                    return;
                }
                _isRunningTest = value;
                RaisePropertyChanged(nameof(IsRunningTest));
            }
        }

        /// <summary>
        /// Created on first use. Exceptions that escape TestCommandImpl, such as a failed download
        /// or power-on, are shown and logged here after its finally block has run.
        /// </summary>
        [SuppressMessage("ReSharper", "AsyncVoidLambda")]
        public RelayCommand TestCommand => _testCommand ?? (_testCommand = new RelayCommand(async () =>
        {
            try
            {
                await TestCommandImpl();
            }
            catch (Exception ex)
            {
                KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED + " " + ex.Message);
                _logger.Error(ex.ToString());
            }
        }));

        /// <summary>
        /// The same command starts and stops a test. A press during a run only cancels the shared
        /// token, and the first invocation, still awaiting, then does the cleanup in its finally
        /// block.
        /// </summary>
        private async Task TestCommandImpl()
        {
            if (IsRunningTest)
            {
                _cancelTest.Cancel();
                await UiHelper.DisableHitTestAfterStopClicked(_mainWindow);
            }
            else
            {
                IsRunningTest = true;
                _cancelTest = new CancellationTokenSource();

                try
                {
                    // A refused mode switch clears IsRunningTest before returning, so the finally
                    // block skips halting an axis that was never started.
                    if (!await DownloadSettingsAndConfigureMode(ControlMode))
                    {
                        IsRunningTest = false;
                        return;
                    }

                    // Recording is armed before motion starts so that the trigger can catch the
                    // first command change; the 20 ms pause gives it time to start.
                    StartLogWithTrigger();
                    await Task.Delay(20, _cancelTest.Token);
                    // RunTestCommand starts at once, and its task is awaited inside the handler,
                    // so test failures are reported there and never reach the finally block as
                    // exceptions.
                    await ExecuteWithExceptionHandling(RunTestCommand(_cancelTest.Token));
                }
                finally
                {
                    // Halt, stop recording and power-off run after every outcome but a refused
                    // switch, also when the download, the power-on or the short delay throws.
                    if (IsRunningTest)
                    {
                        await HaltAxis();
                        await ScopeVM.StopLog();
                        if (Axis.IsRunning)
                        {
                            _logger.Info("PowerOff to stop unstable axis");
                            await Axis.PowerOffandInvoke(() => { }, true, true, _mainWindow);
                        }
                        IsRunningTest = false;
                    }
                }
            }
        }

        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        private void StartLogWithTrigger()
        {
             // The recording runs 20 longer than the test itself; torque and velocity tests
             // trigger on a change of the commanded value.
             var extention = 20;
            if (this is TorResponseTestingVM)
            {
                ScopeVM.LogOnCommandTorqueChanged(Axis.Index, LogVariables, VisibleVariables,
                    extention + TestExecutionTime,
                    StatisticsValues.RMS_Torque,
                    DelayType);
            }
            else if (this is VelResponseTestingVM)
            {
                ScopeVM.LogOnCommandVelocityChanged(Axis.Index, LogVariables, VisibleVariables,
                    extention + TestExecutionTime,
                    StatisticsValues.RMS_Torque,
                    DelayType);
            }
            else
            {
                // A position test records for up to 30 s, the same limit the move waits for and
                // the amplitude rule allows, and triggers when the position command moves just
                // past the current target in the direction of the amplitude's sign.
                var dir = AmplitudeInputVal.Value < 0 ? KsLogTriggerType.logBelowLimit : KsLogTriggerType.logAboveLimit;
                ScopeVM.LogAxis(Axis.Index, LogVariables, VisibleVariables,
                    30000,
                    dir,
                    StatisticsValues.MaxFollowingError,
                    KsLogVariable.logInterpolationPosition,
                    Axis.Live.TargetPosition + (dir == KsLogTriggerType.logAboveLimit ? 0.0001 : -0.0001));
            }
        }

        /// <summary>
        /// Swallows every exception so the caller's cleanup always proceeds. Cancellation only
        /// stops the recording, KsException shows its translated error, and anything else shows its
        /// message.
        /// </summary>
        private async Task ExecuteWithExceptionHandling(Task task)
        {
            try
            {
                await task;//不管待测的轴Tor, Vel Pos 模式，都然后执行
            }
            catch (TaskCanceledException)
            {
                await ScopeVM.StopLog();
            }
            catch (KsException ex)
            {
                _logger.Error(ex.ToString());
                KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED + " " + ex.Error.ToTranslationWithOriginalValue());
            }
            catch (Exception ex)
            {
                KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED + " " + ex.Message);
                _logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Halts only an enabled axis in a master interpolation mode. If halting throws, the error
        /// is logged and the axis is powered off instead.
        /// </summary>
        private async Task HaltAxis()
        {
            try
            {
                // 先Halt待测轴，然后安全特性会Halt从轴
                if (Axis.State != AxisState.axisDisabled && Axis.ControlMode.IsMasterInterpolationMode())
                {
                    await Axis.Halt(_mainWindow);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                await Axis.PowerOffandInvoke(() => { }, true, true, _mainWindow);
            }
        }

        /// <summary>
        /// Estimated move time in ms: distance over maximum velocity with a 1.2 margin. Example:
        /// amplitude 10 and maximum velocity 100 give 10 / 100 × 1.2 × 1000 = 120 ms.
        /// </summary>
        public double EstimatedCurveTime
        {
            get
            {
                double amplitude = AmplitudeInputVal.Value;
                double maxVel = Axis.MotionProfile.MaximumVelocity;
                var time = Math.Abs(amplitude / maxVel * 1.2 * 1000);//ms
                return time;
            }
        }
        /// <summary>
        /// A position test moves by the amplitude at the entered velocity with the profile's
        /// acceleration, deceleration and jerk, aborting any current move. It waits up to 30000 ms
        /// or until cancelled and then stops the recording. Other tests start the axis's test
        /// excitation and wait for TestExecutionTime; cancelling that wait throws
        /// TaskCanceledException, which the handler turns into stopping the recording.
        /// </summary>
        private async Task RunTestCommand(CancellationToken token)
        {
            if (this is PosResponseTestingVM)
            {
                await Axis.MoveRelative(AmplitudeInputVal.Value, AdditionalVelocityInputVal.Value,
                    Axis.MotionProfile.Acceleration, Axis.MotionProfile.Deceleration, Axis.MotionProfile.Jerk,
                    McBufferMode.mcAborting).WaitUntilDoneErrorOrAborted(30000, token);//里面已经捕获异常，这里不要再捕获异常
                await ScopeVM.StopLog();
            }
            else
            {
                Axis.Test(AmplitudeInputVal.Value);
                await Task.Delay(TimeSpan.FromMilliseconds(TestExecutionTime), token);
            }
        }
        
        /// <summary>
        /// Returns false only when the mode switch is refused. Download or power-on errors
        /// propagate to the caller.
        /// </summary>
        private async Task<bool> DownloadSettingsAndConfigureMode(McControlMode mode)
        {
            _isConfiguring = true;

            // The user is asked only when the settings differ from the axis, because the &&
            // operator skips the prompt otherwise.
            if (_axisDownloader.IsDiff && AxisDownloader.AskForDownload(ref _isAutoDownloadEnabled, _askForDownloadForActionService))
            {
                await _axisDownloader.DownloadSettings(DialogueOption.PopupErrors);
            }

            if (!await _controlModeSwitcher.AskToSwitchControlModeIfNecessary(Axis, mode))
            {
                return false;
            }

            // Power-on is needed because the button is enabled only with power, but the mode
            // switch or the download may have changed it.
            if (!Axis.PowerOn)
            {
                await Axis.PowerAsyncWithHitTestDisabled(true, true, true, _mainWindow);
            }

            _isConfiguring = false;
            return true;
        }

        private List<KsLogVariable> LogVariables => ScopeHelper.LogVariables;

        public override Task OnHidden()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Cancels a running test unless setup is in progress, when power changes are expected.
        /// </summary>
        private void StopActions()
        {
            if (_isConfiguring)
            {
                return;
            }
            _cancelTest.Cancel();
        }

        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsTestButtonEnabled));
        }
    }

    /// <summary>
    /// Pairs an axis index with the variables recorded for it; only the index can be reassigned.
    /// </summary>
    public class AxisLogInfo
    {
        public AxisLogInfo(int index, IEnumerable<KsLogVariable> variables)
        {
            AxisIndex = index;
            Variables = variables;
        }
        public int AxisIndex { get; set; }
        public IEnumerable<KsLogVariable> Variables { get; }
    }

    /// <summary>
    /// Torque step test: the amplitude is a percentage sent in direct torque mode, and commanded
    /// and actual torque are plotted.
    /// </summary>
    public class TorResponseTestingVM : ResponseTestingVM
    {
        public TorResponseTestingVM(AxisTuningVM tuningVM, ResponseTestingVMDependencies dependencies) : base(tuningVM, dependencies)
        {
            // Overrides the base default of "1"; this passes through the setter, so the amplitude
            // rule runs when it exists.
            AmplitudeInput = "5";
        }

        public override string AmplitudeHeader => LAN.TORQUE_AMPLITUDE;
        public override string AmplitudeUnit => "%";

        public override bool IsPositionDelayVisible => true;

        public override bool IsAdditionalVelocityInputVisible => false;

        public override string TestButtonTooltip => LAN.TOR_TEST_BTN_TOOLTIP;

        protected override McControlMode ControlMode => McControlMode.modeDirectTor;
        protected override DelayType DelayType => DelayType.Torque;

        protected override McPidSettings Pid => Axis.TorquePid;

        /// <summary>
        /// Suggests an amplitude of 30.
        /// </summary>
        public override string RecommendedValueTooltip => LAN.RECOMMENDED_VALUE + " " + 30;

        
        /// <summary>
        /// Shared by all instances because it is static.
        /// </summary>
        private static readonly List<KsLogVariable> _visibleVariables = new List<KsLogVariable>
        {
            KsLogVariable.logInterpolationTorque, KsLogVariable.logActualTorque
        };

        protected override List<KsLogVariable> VisibleVariables => _visibleVariables;
    }

    /// <summary>
    /// Velocity step test: the amplitude is in the axis's velocity unit, sent in direct velocity
    /// mode, and commanded and actual velocity are plotted.
    /// </summary>
    public class VelResponseTestingVM : ResponseTestingVM
    {
        public VelResponseTestingVM(AxisTuningVM tuningVM, ResponseTestingVMDependencies dependencies) : base(tuningVM, dependencies)
        {
            // Relays changes of the axis's VelocityUnit as changes of AmplitudeUnit, because the
            // unit label reads it.
            this.RaiseNotificationWhenValueChanged(Axis, nameof(IAxisModel.VelocityUnit), nameof(AmplitudeUnit));
        }

        public override string AmplitudeHeader => LAN.AMPLITUDE;
        public override string AmplitudeUnit => Axis.VelocityUnit;

        public override bool IsPositionDelayVisible => true;

        public override bool IsAdditionalVelocityInputVisible => false;

        public override string TestButtonTooltip => LAN.VEL_TEST_BTN_TOOLTIP;

        protected override McControlMode ControlMode => McControlMode.modeDirectVel;
        protected override DelayType DelayType => DelayType.Velocity;

        protected override McPidSettings Pid => Axis.VelocityPid;

        /// <summary>
        /// The suggested amplitude comes from the axis unit's denominator, which is why the base
        /// class refreshes this tooltip when Axis.Unit changes.
        /// </summary>
        public override string RecommendedValueTooltip => LAN.RECOMMENDED_VALUE + " " + Axis.Unit.Denominator;

        private static readonly List<KsLogVariable> _visibleVariables = new List<KsLogVariable>
        {
            KsLogVariable.logInterpolationVelocity, KsLogVariable.logActualVelocity
        };

        protected override List<KsLogVariable> VisibleVariables => _visibleVariables;
    }
}
