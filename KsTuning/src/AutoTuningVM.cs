/*
 * View model that runs automatic PID tuning of one axis's velocity or torque loop and records each
 * tuning pass in the scope. The user enters text fields, which are parsed to nullable doubles and
 * checked by validator rules; those results also enable the auto-tune button. The command refuses
 * to start while the axis is moving, may download changed axis settings, then checks velocity,
 * acceleration and deceleration against the motion profile limits. It builds an
 * AutoTuningParameters and loops on a background task: each pass asks the tuner for the next
 * result, writes the new PID into the axis config and logs scope data, until both tests pass, an
 * error occurs, the user cancels or the pass limit is exceeded. The tuner is created on the first
 * run and reused, and the cancel flag is shared between the progress dialog's abort event, the
 * loop and the end-of-run cleanup.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.LogicLabx64LibsWrapper;
using RennoLix.KINGSTAR.TuningCore;
using KScope;
using KsLanguage;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace KsTuning {
	/// <summary>
	/// Auto tuning view model
	/// </summary>
	public class AutoTuningVM : TuningMoveVmBase {
		// Fields
		private readonly IScopeVM _scopeVM;
		/// <summary>
		/// Chooses between the velocity and torque loops; it decides the tuner loop type, which PID
		/// is written back, the target-time label and whether interpolation position is added to
		/// the logging.
		/// </summary>
		private readonly AutoTuneControlMode _controlMode;

		#region Dependency
		private readonly ITuningProgressDialogService _progressWindow;
		private readonly IWindow _mainWindow;
		private readonly IAutoTunerFactory _autoTunerFactory;
		private readonly IKMessageBoxService _kMessageBoxService;
		private readonly IAxisDownloader _axisDownloader;
		private readonly IAskForDownloadForActionService _askForDownloadForActionService;
		#endregion

		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Full set of variables recorded on every tuning pass; the visible subset is picked
		/// separately from the two lists below.
		/// </summary>
		private static readonly IEnumerable<KsLogVariable> LOG_VARS_USED_BY_AUTO_TUNER = new List<KsLogVariable>() {
			KsLogVariable.logInterpolationVelocity,
			KsLogVariable.logInterpolationTorque,
			KsLogVariable.logInterpolationPosition,
			KsLogVariable.logFollowingError,
			KsLogVariable.logActualVelocity,
			KsLogVariable.logActualTorque
		};

		#region Settings
		/// <summary>
		/// Created lazily by CreateTunerIfNecessary and kept for later runs, so each run must Reset
		/// it and set its parameters again.
		/// </summary>
		private IAutoTuner _tuner;
		/// <summary>
		/// Passed by ref to AxisDownloader.AskForDownload, so the value that call leaves here is
		/// kept for the next auto-tune run.
		/// </summary>
		private bool? _isAutoDownloadEnabled;
		private string _autoTuneDistance;
		private string _autoTuneacc;
		private string _autoTunedec;
		private string _autoTuneVel;
		private string _targetOvershoot;
		private string _targetTimeMillisecond;
		private string _selectedDirection;
		/// <summary>
		/// Set by CancelTuning from the progress dialog, read by the background loop and
		/// RunAutoTune, and cleared only at the end of AutoTuneCommandImpl.
		/// </summary>
		private bool _isCancelingAutoTune;

		#region initial value
		/// <summary>
		/// Traces shown while the step test has not passed yet.
		/// </summary>
		private readonly List<KsLogVariable> _stepDefaultVisibleLogVars = new List<KsLogVariable>() {
			KsLogVariable.logInterpolationVelocity,
			KsLogVariable.logActualVelocity,
			KsLogVariable.logFollowingError
		};
		/// <summary>
		/// Traces shown once the step test has passed, during the torque-curve stage.
		/// </summary>
		public List<KsLogVariable> _curveDefaultVisibleLogVars = new List<KsLogVariable>() {
			KsLogVariable.logInterpolationTorque,
			KsLogVariable.logActualTorque,
			KsLogVariable.logFollowingError
		};
		#endregion

		#endregion

		// Constructor
		public AutoTuningVM(AutoTuneControlMode controlMode,
			IAxisModel axis,
			IAxisConfig axisConfig,
			ITuningProgressDialogService progressWindow,
			IAutoTunerFactory autoTunerFactory,
			IScopeVM scopeVM,
			IWindow mainWindow,
			IKMessageBoxService kMessageBoxService,
			IAxisDownloader axisDownloader,
			IAskForDownloadForActionService askForDownloadForActionService) : base(
			axis,
			axisConfig,
			new AlwaysValidPidParametersValidationState()) {
			// The base receives an AlwaysValidPidParametersValidationState, so PID parameter
			// validity never blocks this view model.
			_controlMode = controlMode;
			_progressWindow = progressWindow;
			_mainWindow = mainWindow;
			_scopeVM = scopeVM;
			_autoTunerFactory = autoTunerFactory;
			_kMessageBoxService = kMessageBoxService;
			_axisDownloader = axisDownloader;
			_askForDownloadForActionService = askForDownloadForActionService;
		}

		protected override void UpdateMotionParameters() {
			// Distance defaults to twice the axis default distance; for example, a default of 10
			// gives "20". The overshoot and time defaults of 20 fall inside their rules (0–50 and
			// 10–500), and the direction defaults to the last entry, reciprocate.
			AutoTuneDistanceInput = RennoLix.KINGSTAR.AppCore.DoubleExtensions.ToPureDigits(DefaultMotionParameters.GetDefaultDistance(AxisConfig) * 2);
			AutoTuneAccelerationInput = RennoLix.KINGSTAR.AppCore.DoubleExtensions.ToPureDigits(DefaultMotionParameters.GetDefaultAcceleration(AxisConfig));
			AutoTuneDecelerationInput = RennoLix.KINGSTAR.AppCore.DoubleExtensions.ToPureDigits(DefaultMotionParameters.GetDefaultDeceleration(AxisConfig));
			AutoTuneVelocityInput = RennoLix.KINGSTAR.AppCore.DoubleExtensions.ToPureDigits(DefaultMotionParameters.GetDefaultVelocity(AxisConfig));
			TargetOvershootInput = 20.ToString();
			TargetTimeMillisecondInput = 20.ToString();
			SelectedDirection = DirectionValues.Last();
		}

		protected override void AddValidationRules() {
			// A negative distance passes this rule, because GetTuningParameters turns its sign
			// into the direction flag. The overshoot and time limits are inclusive at both ends.
			Validator.AddRule("AutoTuneDistanceInput", () => RuleResultHelper.AssertNotNullAndNot0(AutoTuneDistanceInputVal));
			Validator.AddRule("AutoTuneAccelerationInput", () => RuleResultHelper.AssertEqualOrLarger0(AutoTuneAccelerationInputVal));
			Validator.AddRule("AutoTuneDecelerationInput", () => RuleResultHelper.AssertEqualOrLarger0(AutoTuneDecelerationInputVal));
			Validator.AddRule("AutoTuneVelocityInput", () => RuleResultHelper.AssertEqualOrLarger0(AutoTuneVelocityInputVal));
			Validator.AddRule("TargetOvershootInput", () => RuleResultHelper.AssertBetween_andNotNull(TargetOvershootInputVal, 0, 50, IncludeLimit.MinAndMax));
			Validator.AddRule("TargetTimeMillisecondInput", () => RuleResultHelper.AssertBetween_andNotNull(TargetTimeMillisecondInputVal, 10, 500, IncludeLimit.MinAndMax));
		}

		/// <summary>
		/// The button's enabled state is computed from validator results, so bindings must be told
		/// to re-read it whenever validation changes.
		/// </summary>
		public override void RaiseValidationDepedentPropertiesChanged() {
			RaisePropertyChanged(nameof(IsAutoTuneButtonEnabled));
		}

		// RaiseValidationDepedentPropertiesChanged is not enough for auto tune. This complements it.
		protected override void RaiseIsCommandButtonEnabledChanged() {
			RaisePropertyChanged(nameof(IsAutoTuneButtonEnabled));
		}

		// Not belong to Settings region
		public string AutoTuneDistanceInput {
			get => _autoTuneDistance;
			set {
				// The ordinal comparison skips notification and validation when the text is
				// unchanged. Both the text and the parsed value are raised because either may be
				// bound.
				if (string.Equals(_autoTuneDistance, value, StringComparison.Ordinal)) {
					return;
				}
				_autoTuneDistance = value;
				RaisePropertyChanged(nameof(AutoTuneDistanceInputVal));
				RaisePropertyChanged(nameof(AutoTuneDistanceInput));
				Validator.ValidateCaller(nameof(AutoTuneDistanceInput));
				Validator.ValidateAll(); // Changing this must trigger Velocity validation
			}
		}

		/// <summary>
		/// Parsed form of the text; the validation rules, the button state and GetTuningParameters
		/// read this rather than the raw string.
		/// </summary>
		public double? AutoTuneDistanceInputVal => AutoTuneDistanceInput.ToDouble();

		public string AutoTuneAccelerationInput {
			get => _autoTuneacc;
			set {
				if (string.Equals(_autoTuneacc, value, StringComparison.Ordinal)) {
					return;
				}
				_autoTuneacc = value;
				RaisePropertyChanged(nameof(AutoTuneAccelerationInputVal));
				RaisePropertyChanged(nameof(AutoTuneAccelerationInput));
				Validator.ValidateCaller(nameof(AutoTuneAccelerationInput));
			}
		}

		public double? AutoTuneAccelerationInputVal => AutoTuneAccelerationInput.ToDouble();

		public string AutoTuneDecelerationInput {
			get => _autoTunedec;
			set {
				if (string.Equals(_autoTunedec, value, StringComparison.Ordinal)) {
					return;
				}
				_autoTunedec = value;
				RaisePropertyChanged(nameof(AutoTuneDecelerationInputVal));
				RaisePropertyChanged(nameof(AutoTuneDecelerationInput));
				Validator.ValidateCaller(nameof(AutoTuneDecelerationInput));
			}
		}

		public double? AutoTuneDecelerationInputVal => AutoTuneDecelerationInput.ToDouble();

		public string AutoTuneVelocityInput {
			get => _autoTuneVel;
			set {
				if (string.Equals(_autoTuneVel, value, StringComparison.Ordinal)) {
					return;
				}
				_autoTuneVel = value;
				RaisePropertyChanged(nameof(AutoTuneVelocityInputVal));
				RaisePropertyChanged(nameof(AutoTuneVelocityInput));
				Validator.ValidateCaller(nameof(AutoTuneVelocityInput));
				Validator.ValidateAll(); // Changing this must trigger Distance validation
			}
		}

		public double? AutoTuneVelocityInputVal => AutoTuneVelocityInput.ToDouble();

		public IEnumerable<double> TargetOvershootValues {
			// A new array on every read; the steps of 5 from 0 to 50 match the overshoot rule's
			// inclusive range.
			get => new double[] { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
		}

		public string TargetOvershootInput {
			get => _targetOvershoot;
			set {
				if (string.Equals(_targetOvershoot, value, StringComparison.Ordinal)) {
					return;
				}
				_targetOvershoot = value;
				RaisePropertyChanged(nameof(TargetOvershootInputVal));
				RaisePropertyChanged(nameof(TargetOvershootInput));
				Validator.ValidateCaller(nameof(TargetOvershootInput));
			}
		}

		public double? TargetOvershootInputVal => TargetOvershootInput.ToDouble();

		public string TargetTimeMillisecondInput {
			get => _targetTimeMillisecond;
			set {
				if (string.Equals(_targetTimeMillisecond, value, StringComparison.Ordinal)) {
					return;
				}
				_targetTimeMillisecond = value;
				RaisePropertyChanged(nameof(TargetTimeMillisecondInputVal));
				RaisePropertyChanged(nameof(TargetTimeMillisecondInput));
				Validator.ValidateCaller(nameof(TargetTimeMillisecondInput));
			}
		}

		public double? TargetTimeMillisecondInputVal => TargetTimeMillisecondInput.ToDouble();

		public string TargetTimeText {
			// Velocity mode labels the time target as a maximum rise time; torque mode labels it
			// as a maximum peak time.
			get => IsVelocityMode ? LAN.MAX_RISE_TIME : LAN.MAX_PEAK_TIME;
		}

		public List<string> DirectionValues {
			// The localized strings themselves serve as the values, and IsOneWay compares
			// SelectedDirection against LAN.ONE_WAY by string equality.
			get => new List<string>() { LAN.ONE_WAY, LAN.RECIPROCATE };
		}

		public string SelectedDirection {
			get => _selectedDirection;
			set {
				if (string.Equals(_selectedDirection, value, StringComparison.Ordinal)) {
					return;
				}
				_selectedDirection = value;
				RaisePropertyChanged(nameof(IsOneWay));
				RaisePropertyChanged(nameof(SelectedDirection));
			}
		}

		private bool IsOneWay => SelectedDirection == LAN.ONE_WAY;

		public bool IsAutoTuneButtonEnabled {
			// Requires power on and no alarm, plus a passing result for all six field rules; it
			// does not check the motion-profile limits, which ValidateInput checks at click time.
			get => Axis.PowerOn &&
				   !Axis.IsAlarming &&
				   Validator.GetResult(nameof(AutoTuneDistanceInput)).IsValid &&
				   Validator.GetResult(nameof(AutoTuneVelocityInput)).IsValid &&
				   Validator.GetResult(nameof(AutoTuneAccelerationInput)).IsValid &&
				   Validator.GetResult(nameof(AutoTuneDecelerationInput)).IsValid &&
				   Validator.GetResult(nameof(TargetOvershootInput)).IsValid &&
				   Validator.GetResult(nameof(TargetTimeMillisecondInput)).IsValid;
		}

		private bool _isRunningAutoTune;
		public bool IsRunningAutoTune {
			get => _isRunningAutoTune;
			private set {
				if (_isRunningAutoTune == value) {
					return;
				}
				_isRunningAutoTune = value;
				RaisePropertyChanged(nameof(IsRunningAutoTune));
			}
		}

		#region Commands
		private RelayCommand _autoTuneCommand;
		public RelayCommand AutoTuneCommand {
			// Created once on first access. Order matters: reject a moving axis, optionally
			// download changed settings, check the profile limits, then run.
			get =>
				_autoTuneCommand ?? (
				_autoTuneCommand = new RelayCommand(async () => {
					// If axis is running, inform and abort this command
					if (Axis.IsRunning) {
						_kMessageBoxService.ShowDialogue(LAN.STOP_AXIS_FIRST);
						return;
					}

					// If there is change in axis settings
					if (_axisDownloader.IsDiff
						&& AxisDownloader.AskForDownload(ref _isAutoDownloadEnabled, _askForDownloadForActionService)) {
						await _axisDownloader.DownloadSettings(DialogueOption.DoNotPopupErrors);
					}

					//Check input and show dialog if wrong input
					if(!ValidateInput(AutoTuneVelocityInputVal, AutoTuneAccelerationInputVal, AutoTuneDecelerationInputVal)) {
						return;
					}

					await AutoTuneCommandImpl(GetTuningParameters());
				}));
		}

		/// <summary>
		/// If the Input is not in the valid range, show the warning dialog
		/// </summary>
		public bool ValidateInput(double? velocityInputVal, double? accelerationInputVal, double? decelerationInputVal) {
			// Collects one line per violated limit, so a single dialog can list every problem.
			StringBuilder sb = new StringBuilder();

			// Velocity
			string velocity = RuleResultHelper.AssertBetween_andNotNull(velocityInputVal, 0, AxisConfig.MotionProfileMaximumVelocity.ActualValue, IncludeLimit.None).Errors.FirstOrDefault();
			if (!string.IsNullOrEmpty(velocity)) {
				sb.AppendLine(LAN.VELOCITY_HEADER + " " + velocity);
			};

			// Acceleration
			string acceleration = AxisConfig.MotionProfileType.ActualValue.Value == McProfileType.profileUnitPerSecond ? RuleResultHelper.AssertBetween_andNotNull(accelerationInputVal, 0, AxisConfig.MotionProfileAcceleration.ActualValue).Errors.FirstOrDefault()
										: RuleResultHelper.AssertBetween_andNotNull(accelerationInputVal, AxisConfig.MotionProfileAcceleration.ActualValue, null).Errors.FirstOrDefault();
			// In a unit-per-second profile, acceleration must lie between 0 and the configured
			// acceleration; in other profiles the configured value is only a lower bound.
			if (!string.IsNullOrEmpty(acceleration)) {
				sb.AppendLine(LAN.ACCELERATION + " " + acceleration);
			}

			// Deceleration
			string deceleration = AxisConfig.MotionProfileType.ActualValue.Value == McProfileType.profileUnitPerSecond ? RuleResultHelper.AssertBetween_andNotNull(decelerationInputVal, 0, AxisConfig.MotionProfileDeceleration.ActualValue).Errors.FirstOrDefault()
										: RuleResultHelper.AssertBetween_andNotNull(decelerationInputVal, AxisConfig.MotionProfileDeceleration.ActualValue, null).Errors.FirstOrDefault();
			// Deceleration follows the same profile-dependent bounds as acceleration, using the
			// configured deceleration.
			if (!string.IsNullOrEmpty(deceleration)) {
				sb.AppendLine(LAN.DECELERATION + " " + deceleration);
			}

			// An empty builder means no limit was violated.
			if (string.IsNullOrEmpty(sb.ToString())) {
				return true;
			}

			// If there is an input that breaks the limit
			_kMessageBoxService.ShowDialogue(LAN.INPUT_VIOLATE_MOTION_SETTINGS
			+ Environment.NewLine
			+ Environment.NewLine
			+ sb.ToString()
			);
			// The dialog has already been shown, so the command just stops.
			return false;
		}

		/// <summary>
		/// The sign of the distance becomes the reverse flag, and milliseconds become seconds. For
		/// example, distance "-20" and time "20" give distance 20, reverse true and time 0.02.
		/// </summary>
		private AutoTuningParameters GetTuningParameters() =>
		new AutoTuningParameters(
			IsOneWay,
			Math.Abs(AutoTuneDistanceInputVal.Value),
			AutoTuneDistanceInputVal.Value < 0,
			AutoTuneVelocityInputVal.Value,
			AutoTuneAccelerationInputVal.Value,
			AutoTuneDecelerationInputVal.Value,
			TargetTimeMillisecondInputVal.Value / 1000d,
			TargetOvershootInputVal.Value);

		public async Task AutoTuneCommandImpl(AutoTuningParameters autoTuningParameters) {
			// Marks the run as active; it is cleared after the executor returns, whatever the
			// outcome.
			IsRunningAutoTune = true;

			// Show progress bar
			// Aborting when clicking "Cancel" button
			_progressWindow.Show();
			// The dialog's abort routes to CancelTuning, which stops the tuner and sets the flag
			// polled by the loop.
			_progressWindow.OnAborted += (s, e) => CancelTuning();

			// Exceptions from the run, including the KsException thrown inside the loop, go to
			// ExecuteAndShowException; errUserCancelled is handed to it in its error list.
			await MotionExecutor.ExecuteAndShowException(async () => {
				// The tuner may switch the control mode, so the user's mode is saved here to
				// restore afterwards.
				McControlMode controlModeBackup = Axis.ControlMode;

				AutoTunerError error = await RunAutoTune(autoTuningParameters);

				// AT is possible in only Velocity/Torque mode.
				// If axis has other mode, control mode need to comeback to previous mode(the one selected by user).
				if (Axis.ControlMode != controlModeBackup) {
					// The mode is switched with power off and the earlier power state restored,
					// blocking the UI while this happens.
					await Axis.PowerOffandInvoke(
						async () => await Axis.SetControlMode(controlModeBackup).WaitAsync(AppConfig.SwitchControlModeTimeoutInMillisecond, true)
						, restorePowerStatus: true
						, bockUIWhenInvoking: true
						, _mainWindow);
				}

				// An axis that is still moving, or one the tuner reported as unstable, is halted
				// by cycling its power off and back to the earlier state.
				if (Axis.IsRunning || error == AutoTunerError.Unstable) {
					_logger.Info("PowerOff to stop unstable axis");
					await Axis.PowerOffandInvoke(() => { }, restorePowerStatus: true, bockUIWhenInvoking: true, _mainWindow);
				}
				return true;

			}, new List<KsError>() { KsError.errUserCancelled }, _kMessageBoxService);

			// Resetting the flag here lets a cancelled run be followed by a fresh one.
			_isCancelingAutoTune = false;
			IsRunningAutoTune = false;
			_progressWindow.Close(); // Close progress bar
		}

		private void CancelTuning() {
			// The null check covers a cancel that arrives before the tuner exists; the flag still
			// stops the run at its next check.
			_tuner?.Cancel();
			_isCancelingAutoTune = true;
		}

		/// <summary>
		/// Run auto tuning algorithm. cancellation is possible by calling Cancel() of _autoTunerFactory.Create() in it,
		/// or setting _isCancelingAutoTune true from ouside. Progress can be listened to via OnProgessChanged event of _autoTunerFactory.Create().
		/// </summary>
		/// <returns>error state of autotuner</returns>
		private async Task<AutoTunerError> RunAutoTune(AutoTuningParameters autoTuningParameters) {
			// Tuner creation can take time, so a cancel pressed meanwhile is caught by the check
			// below.
			await CreateTunerIfNecessary();

			// Having this check here makes CancelTuning functionality most effective in most cases
			if (_isCancelingAutoTune) {
				return AutoTunerError.NoError;
			}

			// The tuner is reused across runs, so it is reset and given this run's parameters
			// first.
			_tuner.Reset();
			_tuner.SetParameters(autoTuningParameters);

			// Both test flags start false, so the loop runs at least once unless cancelled.
			AutoTunerResult result = GetDefaultTestResult();
			int cnt = 0;

			// Stops any runtime log before each pass starts its own scope logging.
			_scopeVM.StopKsRuntimeLog();

			await Task.Run(() => {
				// Because cnt is compared with <=, the loop allows limit + 1 passes; with a limit
				// of 10, passes run for cnt 0 to 10 and stop once cnt reaches 11.
				while (!_isCancelingAutoTune && !(result.StepOK && result.TCurveOK) &&
				(result.Error == KsError.errNoError && result.TError == AutoTunerError.NoError) // If RUN-TIME error occured.(in most cases, user did sth wrong)
				&& cnt <= AppConfig.AutoTuningExecutionCountLimit
				) {
					TuneAndLog(ref result);

					if (result.Error != KsError.errNoError
					&& result.TError == AutoTunerError.NoError) {
						// Thrown inside Task.Run, so awaiting the task rethrows it into
						// MotionExecutor. A tuner error ends the loop without a throw and is
						// reported below instead.
						throw new RennoLix.KINGSTAR.Base.Class.KsException(result.Error);
					}

					cnt++;
				}
			});

			//Error process
			if (cnt > AppConfig.AutoTuningExecutionCountLimit
				&& !(result.StepOK && result.TCurveOK)
				&& result.TError == AutoTunerError.NoError) {
				// Reached only when the pass limit was exceeded without both tests passing and
				// without a tuner error, so success on the final allowed pass shows no warning.
				_tuner?.Cancel();
				_kMessageBoxService.ShowDialogue(LAN.AUTO_TUNE_OVER_UPPER_LIMIT);
			}
			else if (result.TError == AutoTunerError.Unstable) {
				_kMessageBoxService.ShowDialogue(LAN.VIBRATION_DETECTED);
			}
			else if (result.TError == AutoTunerError.Stale) {
				_kMessageBoxService.ShowDialogue(LAN.CANNOT_MEET_CRITERIA);
			}

			// AutoTuneCommandImpl checks for Unstable in this value to decide whether to power off
			// the axis.
			return result.TError;
		}

		private void TuneAndLog(ref AutoTunerResult result) {
			// The flag holds the negation of StepOK from before the test, so it is true while the
			// step test has not yet passed and selects the step trace set below.
			bool wasStepOK = !result.StepOK;

			// Each test receives the previous result and returns the next one, carrying StepOK and
			// TCurveOK forward between passes.
			result = _tuner.RunTest(result);

			//Update PID setting
			Axis.UpdateConfiguration();
			// Writes the PID of the loop being tuned into both the config input and the actual
			// values after every pass.
			AxisConfig.UpdatePidSettings(
				_controlMode == AutoTuneControlMode.Velocity,
				(_controlMode == AutoTuneControlMode.Velocity) ? Axis.VelocityPid : Axis.TorquePid,
				UpdateTarget.ConfigInputAndActual);

			// After a cancel, the PID is still saved but no scope capture is started.
			if (_isCancelingAutoTune) {
				return;
			}

			// Logs immediately for the number of cycles the test reports; velocity mode passes
			// interpolation position as an extra variable.
			_scopeVM.LogAxis(
				Axis.Index, LOG_VARS_USED_BY_AUTO_TUNER,
				wasStepOK ? _stepDefaultVisibleLogVars : _curveDefaultVisibleLogVars,
				logMilliseconds: 0,
				KsLogTriggerType.logImmediately, StatisticsValues.None,
				null, null, null, true,
				result.loggedCycles,
				_controlMode == AutoTuneControlMode.Velocity ? new[] { KsLogVariable.logInterpolationPosition } : null
				);
		}

		private async Task CreateTunerIfNecessary() {
			if (_tuner != null) {
				return;
			}

			// Creation runs on a worker thread; the tuner's loop type follows the velocity or
			// torque mode.
			await Task.Run(() => {
				_tuner = _autoTunerFactory.Create(
						   Axis,
						   _controlMode == AutoTuneControlMode.Velocity ? AutoTunerLoopType.Vel : AutoTunerLoopType.Tor);
			});
		}
		#endregion

		// Helper methods
		private static AutoTunerResult GetDefaultTestResult() {
			// Every field is set explicitly so the loop's start conditions are clear: no errors
			// and neither test passed.
			var result = default(AutoTunerResult);

			result.Error = KsError.errNoError;
			result.TError = AutoTunerError.NoError;
			result.StepOK = false;
			result.TCurveOK = false;
			result.loggedCycles = 0;

			return result;
		}

		public override bool IsExecutable() {
			// A tuning move may be executed exactly when the auto-tune button would be enabled.
			return IsAutoTuneButtonEnabled;
		}

		/// <summary>
		/// For Velocity mode, return true.
		/// For Torque mode, return false.
		/// *See TuningMode enum ,also AutoTuneControlMode enum
		/// </summary>
		public bool IsVelocityMode {
			get => _controlMode == AutoTuneControlMode.Velocity;
		}
	}

	/// <summary>
	/// Validation state whose PID check always passes; it is given to the base constructor above.
	/// </summary>
	public class AlwaysValidPidParametersValidationState : PropertyChangedBase, IPidParametersValidationState {
		public bool IsPidParamsValid => true;
	}
}
