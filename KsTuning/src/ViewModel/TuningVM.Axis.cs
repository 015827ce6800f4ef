/*
 * Drives a one-shot response test on a single axis and records it on the scope. ResponseTestingVM
 * holds the amplitude and extra-velocity inputs and their validation. Its TestCommand runs the
 * sequence: download pending settings, switch control mode, start scope logging, wait 20 ms, run
 * the motion, then halt, and power off if the axis still runs. Subclasses choose the control mode,
 * delay type, PID and plotted variables. The position variant does a relative move, while the
 * torque and velocity variants issue a CommandTest for a fixed time. A shared
 * CancellationTokenSource is cancelled by the same command, by hiding the view or by losing power.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using log4net;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using KsLanguage;
using KScope;

namespace KsTuning.ViewModel
{
    /// <summary>
    /// Base for the response-test panel owned by a TuningVM; the constructor wires validation and
    /// axis events only when the axis is online.
    /// </summary>
    public abstract class ResponseTestingVM : ValidatableViewModelBase
    {
        #region Fields

        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Injected services, assigned only in the constructor.
        /// </summary>
        private ISubsystemInfo _subsystemInfo;
        private IAxisDownloader _axisDownloader;
        private TuningVM _tuningVM;

        private IAxisModel _axis;

        /// <summary>
        /// Gets/sets the Axis object for tuning.
        /// </summary>
        public IAxisModel Axis
        {
            get { return _axis; }
            private set
            {
                if (Equals(_axis, value))
                    return;

                _axis = value;
                // IsTestButtonEnabled and EstimatedCurveTime both read Axis, so they are re-raised
                // whenever it changes.
                RaisePropertyChanged(() => IsTestButtonEnabled);
                RaisePropertyChanged(() => EstimatedCurveTime);
                RaisePropertyChanged(() => Axis);
            }
        }

        private ScopeVM _scopeVM;

        /// <summary>
        /// Gets/sets the <see cref="ScopeVM"/> object to view the real-time log data.
        /// </summary>
        public ScopeVM ScopeVM
        {
            get { return _scopeVM; }
            set
            {
                if (Equals(_scopeVM, value))
                    return;

                _scopeVM = value;
                RaisePropertyChanged(() => ScopeVM);
            }
        }

        private string _amplitudeInput = "1";

        /// <summary>
        /// Gets/sets the input amplitude for either position or velocity test.
        /// </summary>
        public string AmplitudeInput
        {
            get { return _amplitudeInput; }
            set
            {
                if (string.Equals(_amplitudeInput, value))
                    return;

                _amplitudeInput = value;
                // Both derived values read this string, so they are re-raised with it, and then
                // the amplitude rule is re-run by name.
                RaisePropertyChanged(() => AmplitudeInputVal);
                RaisePropertyChanged(() => EstimatedCurveTime);
                RaisePropertyChanged(() => AmplitudeInput);
                this.Validator.ValidateCaller("AmplitudeInput");
            }
        }

        /// <summary> Gets the value of the <see cref="AmplitudeInput"/> using double format. </summary> 
        public double? AmplitudeInputVal
        {
            get { return AmplitudeInput.ToDouble(); }
        }

        /// <summary>
        /// Stays null when the axis is offline at construction, because the constructor seeds it
        /// from the profile's maximum velocity only after the online check.
        /// </summary>
        private string _additionalVelocityInput;

        /// <summary>
        /// The maximum velocity the will use for position chirp (position mode only).
        /// </summary>
        public string AdditionalVelocityInput
        {
            get { return _additionalVelocityInput; }
            set
            {
                if (string.Equals(_additionalVelocityInput, value))
                    return;

                _additionalVelocityInput = value;
                RaisePropertyChanged(() => AdditionalVelocityInputVal);
                RaisePropertyChanged(() => AdditionalVelocityInput);

                this.Validator.ValidateCaller("AdditionalVelocityInput");
            }
        }

        /// <summary> Gets the value of the <see cref="AdditionalVelocityInput"/> using double format. </summary> 
        public double? AdditionalVelocityInputVal
        {
            get { return AdditionalVelocityInput.ToDouble(); }
        }

        /// <summary>
        /// Indicates that the Test button is enabled.
        /// </summary>
        public bool IsTestButtonEnabled
        {
            get
            {
                // Needs power, a valid amplitude and no error on the owning TuningVM's
                // FeedbackDelayInput; the constructor re-raises this property whenever that input
                // changes. The extra-velocity rule counts only where the subclass shows that
                // input.
                var result = Axis.PowerOn && Validator.GetResult("AmplitudeInput").IsValid && !_tuningVM.HasError("FeedbackDelayInput");
                if (IsAdditionalVelocityInputVisible)
                    return result && Validator.GetResult("AdditionalVelocityInput").IsValid;
                else
                    return result;
            }
        }

        /// <summary>
        /// Indicates whether is running position synchronization test.
        /// </summary>
        public bool IsRunningTest
        {
            get { return _isRunningTest; }
            set
            {
                if (_isRunningTest == value)
                    return;

                _isRunningTest = value;
                RaisePropertyChanged(() => IsRunningTest);
            }
        }

        private bool _isRunningTest;

        /// <summary>
        /// Holds the last CommandTest started by RunTest for the torque and velocity tests.
        /// </summary>
        private CommandTest _testCmd;

        /// <summary>
        /// Shared by TestCommand, RunTest's waits and StopActions; cancelling it cuts short the 20
        /// ms pre-delay or the running test wait.
        /// </summary>
        private CancellationTokenSource _cancelTest = new CancellationTokenSource();

        /// <summary>
        /// Remembered answer passed by ref to AxisDownloader.AskForDownload, so a choice can carry
        /// over between runs.
        /// </summary>
        private bool? _isAutoDownloadEnabled;

        /// <summary>
        /// True while DownloadSettingsAndConfigureMode runs; StopActions does nothing then, so
        /// hiding the view or a power change during download or mode switch does not cancel.
        /// </summary>
        private bool _isConfiguring;

        private RelayCommand _testCommand;

        /// <summary>  
        /// Gets the TestCommand which starts the Test test
        /// </summary> 
        public RelayCommand TestCommand
        {
            get
            {
                return _testCommand
                    ?? (_testCommand = new RelayCommand(async () =>
                    {
                        // The same command stops a running test: it cancels the token and returns,
                        // leaving the run that is still awaiting to do the cleanup below.
                        if (IsRunningTest)
                        {
                            _logger.Info("Canceling TestCommand");
                            _cancelTest.Cancel();
                            await UiHelper.DisableHitTestAfterStopClicked();

                            return;
                        }

                        // Set before any await, so a click during setup takes the cancel branch
                        // and cancels the new token; the 20 ms delay then throws and the run goes
                        // straight to cleanup.
                        IsRunningTest = true;
                        _cancelTest = new CancellationTokenSource(); // recreate it for retry or hitting restart

                        #region controlmode

                        // Aborts before any logging when the download, the mode switch or the user
                        // prompt fails.
                        var isSwitchControlModeSuccess = await DownloadSettingsAndConfigureMode(ControlMode);
                        if (!isSwitchControlModeSuccess)
                        {
                            IsRunningTest = false;
                            return;
                        }

                        #endregion

                        #region log

                        // Log window is the 20 ms pre-delay plus the fixed test time; for example,
                        // a 1000 µs cycle gives 20 + 480 = 500 ms. The position branch uses the
                        // estimated curve time instead.
                        var measureTime = 20 + GetTestTimeInMilliSeconds();
                        // Logging starts before the motion, using each subclass's visible
                        // variables. The position log triggers on the position command at the
                        // current target position plus 0.0001.
                        if (this is TorResponseTestingVM)
                            ScopeVM.LogOnCommandTorqueChanged(Axis.Index, LogVariables, VisibleVariables, measureTime,
                                 KScope.StatisticsValues.PeakToPeak, DelayType);
                        else if (this is PosResponseTestingVM)
                            ScopeVM.LogAxis(Axis.Index, LogVariables, VisibleVariables, 20 + EstimatedCurveTime,
                                MC_LogTriggerType.OnCommand, KScope.StatisticsValues.Overshoot,
                                MC_LogVariable.MC_LOG_POSITION_COMMAND,
                                Axis.Live.TargetPosition + 0.0001);
                        else
                            ScopeVM.LogOnCommandVelocityChanged(Axis.Index, LogVariables, VisibleVariables, measureTime,
                                KScope.StatisticsValues.PeakToPeak, DelayType);

                        // need time to update VisibleVariables in InternalSubscriber.UpdateLoggingVariablesListenerIfNecessary;
                        // otherwise ChartVM.ListenAxisChanged will lost some events.

                        #endregion

                        #region run

                        try
                        {
                            _logger.Info("Wait for LOG_TO_RUN_DELAY (20 milliseconds)");
                            await Task.Delay(20, _cancelTest.Token); // LOG_TO_RUN_DELAY

                            await RunTest(_cancelTest.Token);
                        }
                        catch (TaskCanceledException)
                        {
                            // On cancellation the log is stopped and awaited with no time limit
                            // before the shared cleanup.
                            ScopeVM.StopLog();
                            await ScopeVM.WaitLogDone(int.MaxValue);
                        }
                        catch (Exception e)
                        {
                            // Any other failure shows a generic message and still falls through to
                            // halt and power-off.
                            KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED);
                            _logger.Error(e.ToString());
                        }

                        #endregion

                        #region poweroff if axis running

                        // Cleanup runs after success, cancellation or error alike: halt first,
                        // then power off only if the axis still reports running.
                        await AxisExtensions.Halt(Axis);

                        ScopeVM.StopLog(); // tell ScopeVM to stop logging if it has not done so.

                        if (Axis.IsRunning)
                        {
                            _logger.Info("PowerOff to stop unstable axis");
                            await Axis.PowerOffandInvoke(delegate { }, isKmessageBoxEnabled: true, isPreActionsEnabled: true);
                        }


                        #endregion

                        #region restoreui/selectcontrolmode/log

                        // Cleared only after cleanup, so a click during halt or power-off takes
                        // the cancel branch instead of starting a new run.
                        IsRunningTest = false;

                        #endregion

                    }));
            }
        }

        /// <summary>
        /// Fixed test length of 480 controller cycles, in milliseconds: a 500 µs cycle gives 0.5 ×
        /// 480 = 240 ms.
        /// </summary>
        private double GetTestTimeInMilliSeconds()
        {
            return _subsystemInfo.Cycle.ToMicroseconds() / 1000d * 480d;
        }

        /// <summary> Gets estimated time of the curve. </summary>
        public double EstimatedCurveTime
        {
            get
            {
                // Needs a parsed amplitude, since .Value on an empty nullable throws. The result
                // is distance over maximum profile velocity, times 1.2, in ms: amplitude 10 at
                // maximum velocity 100 gives 10 / 100 × 1.2 × 1000 = 120 ms; the sign is dropped.
                var amplitude = AmplitudeInputVal.Value;
                var maxVel = Axis.MotionProfile.MaximumVelocity;

                return Math.Abs(amplitude / maxVel * 1.2 * 1000d);
            }
        }

        async Task RunTest(CancellationToken token)
        {
            _logger.Info("RunTest start");

            if (this is PosResponseTestingVM)
            {
                // Position test: a relative move of the amplitude using the profile's
                // acceleration, deceleration and jerk, but with the entered extra velocity.
                var mRelative = new MotionMoveRelative(Axis.InternalOnlineAxis);
                mRelative.Acceleration = Axis.MotionProfile.Acceleration;
                mRelative.Deceleration = Axis.MotionProfile.Deceleration;
                mRelative.Velocity = AdditionalVelocityInputVal.Value;
                mRelative.Jerk = Axis.MotionProfile.Jerk;
                mRelative.Distance = AmplitudeInputVal.Value;
                // Started without awaiting; WaitUntilInactive tracks the move and honours the
                // token, then the log is awaited.
                mRelative.RunCommandAsync();

                await mRelative.WaitUntilInactive(token);
                await ScopeVM.WaitLogDone(token, int.MaxValue);
            }
            else
            {
                // Torque and velocity tests: a CommandTest with the amplitude, then a fixed wait
                // of GetTestTimeInMilliSeconds that the token can cut short.
                _testCmd = new CommandTest(Axis.InternalOnlineAxis);
                _testCmd.Amplitude = AmplitudeInputVal.Value;
                _testCmd.RunCommandAsync();

                _logger.Info($"Wait for TEST_TIME ({GetTestTimeInMilliSeconds()} milliseconds)");
                await Task.Delay(TimeSpan.FromMilliseconds(GetTestTimeInMilliSeconds()), token);
            }

            // Poweroff is done outside this method
        }

        async Task<bool> DownloadSettingsAndConfigureMode(ControlMode mode)
        {
            _isConfiguring = true;

            // Settings are downloaded only when they differ and the user agrees; download errors
            // show as popups but do not stop the sequence here.
            if (_axisDownloader.IsDiff && AxisDownloader.AskForDownload(ref _isAutoDownloadEnabled))
                await _axisDownloader.DownlaodSettings(DownloadOption.PopupErrors);

            var isSwitchControlModeSuccess = await ControlModeSwitcher.AskToSwitchControlModeIfNecessary(Axis, mode);
            if (!isSwitchControlModeSuccess) // download may fail (no error popup) so we check and abort when neccesary
                return false;

            // Powers on the axis when it is off before reporting success.
            if (!Axis.PowerOn)
                await Axis.PowerAsyncWithHitTestDisabled(true, isKmessageBoxEnabled: true);

            _isConfiguring = false;
            return true;
        }

        /// <summary>
        /// Logged variable set taken from ScopeHelper; the subclass's VisibleVariables picks which
        /// of them are shown.
        /// </summary>
        List<MC_LogVariable> LogVariables
        {
            get { return ScopeHelper.LogVariables; }
        }

        #region override from TuningVMBase

        /// <summary>
        /// Hiding cancels a running test unless setup is in progress, and returns a task that
        /// finishes almost at once.
        /// </summary>
        public override Task OnHidden()
        {
            StopActions();
            return Task.Run(() => { });
        }

        void StopActions()
        {
            if (_isConfiguring)
                return;
            _cancelTest.Cancel();
        }

        /// <summary>
        /// Validation changes affect only the Test button here.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(() => IsTestButtonEnabled);
        }

        #endregion
        #endregion

        #region constructor

        /// <summary>
        /// Always listens to the owning TuningVM so feedback-delay errors update the button. With
        /// the axis offline it stops there: no axis events, no validation rules and no default
        /// extra velocity.
        /// </summary>
        public ResponseTestingVM(TuningVM tuningVM, IAxisModel axis, ScopeVM scopeVM, ISubsystemInfo subsystemInfo, IAxisDownloader axisDownloader)
        {
            this.Axis = axis;
            this.ScopeVM = scopeVM;
            _subsystemInfo = subsystemInfo;
            _axisDownloader = axisDownloader;
            _tuningVM = tuningVM;
            _tuningVM.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(TuningVM.FeedbackDelayInput))
                    RaisePropertyChanged(() => IsTestButtonEnabled); // error state change
            };

            if (!Axis.IsOnline)
                return;

            Axis.PropertyChanged += AxisModel_PropertyChanged;

            // Extra velocity defaults to the profile's maximum, which is the top of its allowed
            // range.
            _additionalVelocityInput = Axis.MotionProfile.MaximumVelocity.ToString();

            #region validate

            Validator.AddRule(nameof(AmplitudeInput), () => ValidateAmplitude());
            // Extra velocity must be present and between 0 and the maximum profile velocity, with
            // the limits set by IncludeLimit.UpperOnly.
            Validator.AddRule(nameof(AdditionalVelocityInput), () => RuleResultHelper.AssertBetween_andNotNull(
                AdditionalVelocityInputVal, 0, Axis.MotionProfile.MaximumVelocity, IncludeLimit.UpperOnly));

            #endregion
        }

        #region validate

        /// <summary>
        /// Position tests accept any parsed amplitude, negative ones included, as long as the
        /// estimated curve stays within 10000 ms; for example, amplitude 100 at maximum velocity 10
        /// gives 12000 ms and fails. Torque and velocity tests need an amplitude above zero.
        /// </summary>
        RuleResult ValidateAmplitude()
        {
            if (this is PosResponseTestingVM)
            {
                if (!AmplitudeInputVal.HasValue)
                    return RuleResultHelper.AssertNotNull(AmplitudeInputVal);

                var ret = new RuleResult();
                if (EstimatedCurveTime > 10000d)
                    ret.AddError(string.Format(LAN.CURVE_TOO_LONG_FOR_TESTING));

                return ret;
            }

            return RuleResultHelper.AssertLarger0(AmplitudeInputVal);
        }

        #endregion

        #region axismodel propertychanged

        /// <summary>
        /// Power or state changes refresh the button and cancel a running test when the axis is off
        /// or disabled; a unit change refreshes the tooltip text.
        /// </summary>
        void AxisModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Axis.PowerOn):
                case nameof(Axis.State):
                    RaiseValidationDepedentPropertiesChanged();
                    if (!Axis.PowerOn || Axis.State == MC_AxisStatus.MC_AS_DISABLED)
                        StopActions();
                    break;
                case nameof(Axis.Unit):
                    RaisePropertyChanged(() => RecommendedValueTooltip);
                    break;
            }
        }

        #endregion

        #endregion

        public abstract string RecommendedValueTooltip { get; }

        public abstract string AmplitudeUnit { get; }
        public abstract bool IsPositionDelayVisible { get; } // true for position pid only
        public abstract bool IsAdditionalVelocityInputVisible { get; } // false for other than position pid

        #region abstracts for ControlModeSwitcher

        protected abstract ControlMode ControlMode { get; }

        #endregion

        /// <summary>
        /// Passed to the torque and velocity logs only; the position log does not use it.
        /// </summary>
        protected abstract DelayType DelayType { get; }

        public abstract string TestButtonTooltip { get; }

        protected abstract Pid Pid { get; }

        #region log axis

        protected abstract List<MC_LogVariable> VisibleVariables { get; }

        #endregion
    }

    /// <summary> Contains axis index and corresponding log variables. </summary>
    public class AxisLogInfo
    {
        public AxisLogInfo(int index, IEnumerable<MC_LogVariable> variables)
        {
            this.AxisIndex = index;
            this.Variables = variables;
        }

        /// <summary> Gets the index of the axis, zero-based. </summary>
        public int AxisIndex { get; set; }
        /// <summary> Gets the log variables. </summary>
        public IEnumerable<MC_LogVariable> Variables { get; private set; }
    }

    /// <summary>
    /// Torque variant: runs in torque control mode, plots torque command and feedback, and takes
    /// its amplitude in percent.
    /// </summary>
    public class TorResponseTestingVM : ResponseTestingVM
    {
        #region constructor

        public TorResponseTestingVM(TuningVM tuningVM, IAxisModel axis, ScopeVM scopeVM, ISubsystemInfo subsystemInfo, IAxisDownloader axisDownloader)
            : base(tuningVM, axis, scopeVM, subsystemInfo, axisDownloader) { }

        #endregion

        public override string AmplitudeUnit { get { return "%"; } }

        public override bool IsPositionDelayVisible { get { return true; } }

        public override bool IsAdditionalVelocityInputVisible { get { return false; } }

        public override string TestButtonTooltip { get { return LAN.TOR_TEST_BTN_TOOLTIP; } }

        protected override ControlMode ControlMode { get { return ControlMode.MC_CM_TORQUE; } }

        protected override DelayType DelayType { get { return DelayType.TORQUE; } }

        protected override Pid Pid { get { return Axis.TorquePid; } }

        public override string RecommendedValueTooltip
        {
            get
            {
                // Suggested amplitude is a fixed 30.
                return string.Format("{0} {1}", LAN.RECOMMENDED_VALUE, 30.ToString());
            }
        }

        protected override List<MC_LogVariable> VisibleVariables { get { return _visibleVariables; } }
        private static readonly List<MC_LogVariable> _visibleVariables = new List<MC_LogVariable>
        {
            MC_LogVariable.MC_LOG_TORQUE_COMMAND, MC_LogVariable.MC_LOG_TORQUE_FEEDBACK
        };
    }

    /// <summary>
    /// Velocity variant: switches to open-loop control mode before testing and plots velocity
    /// command and feedback.
    /// </summary>
    public class VelResponseTestingVM : ResponseTestingVM
    {
        IAxisConfig _axisConfig;

        #region constructor

        public VelResponseTestingVM(TuningVM tuningVM, IAxisModel axis, ScopeVM scopeVM, ISubsystemInfo subsystemInfo, IAxisDownloader axisDownloader, IAxisConfig axisConfig)
            : base(tuningVM, axis, scopeVM, subsystemInfo, axisDownloader)
        {
            _axisConfig = axisConfig;
        }

        #endregion

        public override string AmplitudeUnit { get { return LAN.USER_UNIT_SECOND; } }

        public override bool IsPositionDelayVisible { get { return true; } }

        public override bool IsAdditionalVelocityInputVisible { get { return false; } }

        public override string TestButtonTooltip { get { return LAN.VEL_TEST_BTN_TOOLTIP; } }

        protected override ControlMode ControlMode { get { return ControlMode.MC_CM_OPENLOOP; } }

        protected override DelayType DelayType { get { return DelayType.VELOCITY; } }

        protected override Pid Pid { get { return Axis.VelocityPid; } }

        public override string RecommendedValueTooltip
        {
            get
            {
                // Suggested value comes from the unit's Denominator config value;
                // AxisModel_PropertyChanged re-raises this tooltip on unit changes.
                return string.Format("{0} {1}", LAN.RECOMMENDED_VALUE, _axisConfig.Unit.Denominator.ConfigValue);
            }
        }

        protected override List<MC_LogVariable> VisibleVariables { get { return _visibleVariables; } }
        private static readonly List<MC_LogVariable> _visibleVariables = new List<MC_LogVariable>
        {
            MC_LogVariable.MC_LOG_VELOCITY_COMMAND, MC_LogVariable.MC_LOG_VELOCITY_FEEDBACK
        };
    }
}
