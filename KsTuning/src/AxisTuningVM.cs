/*
 * Abstract view model behind one control loop's tuning screen. It holds the PID settings as
 * editable text, builds the step, curve and constant-speed test moves, and decides when the PID
 * fields may be edited. The constructor wires everything from the dependency bundle and calls
 * abstract members that each loop's subclass supplies, such as the control modes and logged
 * variables. Scaling commands change one field by a fixed factor and, when the app-wide setting
 * allows, rerun the last move started from this screen. Editability is recomputed through
 * property-change notifications raised from the expander, the step executor, the validation hook
 * and the control-mode flag.
 */
using System;
using System.Collections.Generic;
using Ookii.Dialogs.Wpf;
using KScope;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using MvvmValidation;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
	/// <summary>
	/// Subclasses supply the loop-specific PID block, control modes, logged variables, auto-tune
	/// mode and reset logic through the abstract members below.
	/// </summary>
	public abstract class AxisTuningVM : ValidatableViewModel, IPidParametersValidationState
	{
		/// <summary>
		/// Section keys shared by the expander and the move executors; P_TEST_RESPONSE is the
		/// section the constructor opens first and the one IsPidConfigAllowed treats as locking the
		/// PID fields.
		/// </summary>
		public const string P_AUTO_TUNE = "P_AUTO_TUNE";
		public const string P_CONSTANT_SPEED = "P_CONSTANT_SPEED";
		public const string P_TEST_RESPONSE = "P_TEST_RESPONSE";
		public const string P_STEP = "P_STEP";
		public const string P_CURVE = "P_CURVE";

		private ResponseTestingVM ys;
		private readonly IWindow _mainWindow;
		private readonly IAxisConfig _axisConfig;

		/// <summary>
		/// The overrides read here (IsPidTuningActionsEnabled, AutoTuneControlMode,
		/// StepVisibleVariables, CurveAndJogVisibleVariables and the control modes) run before the
		/// subclass constructor body, so they must not depend on fields the subclass sets in its
		/// own constructor.
		/// </summary>
		protected AxisTuningVM(TuningUiForControlMode pidUI, AxisTuningVmDependencies dependencies)
		{
			TuningUiForControlMode = pidUI;
			SubsystemInfo = dependencies.SubsystemInfo;
			Axis = dependencies.Axis;
			_axisConfig = dependencies.AxisConfig;
			ScopeVM = dependencies.ScopeVM;
			AxisUiControlModeManager = dependencies.AxisUiControlModeMgr;
			AxisDownloadUploadVM = dependencies.AxisDownloadUploadVM;
			_mainWindow = dependencies.MainWindow;
			ExpanderViewModel = new ExpanderVM();
			ExpanderViewModel.SetCurrentExpanded(P_TEST_RESPONSE);
			// Section changes alter IsPidConfigAllowed, so the enabled flag and opacity that
			// depend on it are re-announced.
			ExpanderViewModel.PropertyChanged += (s,e) => 
			{	
				if (e.PropertyName == nameof(ExpanderViewModel.CurrentExpandedForXamlBinding))
				{
					RaisePropertyChanged(nameof(IsPidParametersEnabled));
					RaisePropertyChanged(nameof(PidParametersOpacity));
				}
			};

			// When the subclass disables tuning actions, no tune VMs or executors are built and
			// those properties stay null; IsPidParametersEnabled then never reaches
			// StepMoveExecutor because IsPidConfigAllowed is false and && short-circuits.
			if (IsPidTuningActionsEnabled)
			{
				// An auto-tune VM exists only for loops that report an auto-tune mode; otherwise
				// AutoTuningVM stays null.
				if(AutoTuneControlMode.HasValue)
				{
					AutoTuningVM = dependencies.AutoTuningVmFactory.Create(AutoTuneControlMode.Value);
				}

				StepTuneVM = new StepTuneVM(_axisConfig, Axis, this);
				CurveTuneVM = new CurveTuneVM(_axisConfig, Axis, this);
				ConstantSpeedTuneVM = new ConstantSpeedTuneVM(_axisConfig, Axis, this);

				// Each move gets the shared log list, the loop-specific visible variables and its
				// own tune VM.
				var step = new StepMove(Axis, LogVariables, StepVisibleVariables,
					StepTuneVM, ScopeVM, _mainWindow);
				var curve = new CurveMove(Axis, LogVariables, CurveAndJogVisibleVariables,
					CurveTuneVM, ScopeVM, _mainWindow);
				var constantSpeed = new ConstantSpeedMove(Axis, LogVariables, CurveAndJogVisibleVariables,
					ConstantSpeedTuneVM, ScopeVM, _mainWindow);
				// Step uses StepControlMode while curve and constant speed share
				// CurveAndJogControlMode; each executor also gets its own section key.
				StepMoveExecutor = dependencies.ManualTuneExecutorFactory.Create(step, ExpanderViewModel, StepControlMode, P_STEP);
				CurveMoveExecutor = dependencies.ManualTuneExecutorFactory.Create(curve, ExpanderViewModel, CurveAndJogControlMode, P_CURVE);
				ConstantSpeedMoveExecutor = dependencies.ManualTuneExecutorFactory.Create(constantSpeed, 
					ExpanderViewModel, CurveAndJogControlMode, P_CONSTANT_SPEED);

				// Only the step executor is watched because IsPidParametersEnabled reads
				// StepMoveExecutor.IsRunning and no other executor state.
				StepMoveExecutor.PropertyChanged += (s, e) =>
				{
					RaisePropertyChanged(nameof(IsPidParametersEnabled));
					RaisePropertyChanged(nameof(PidParametersOpacity));
				};
			}

			// Pairs each setting with the name of its text property; these ten names match the
			// strings IsPidParamsValid queries, so adding a setting needs both places updated.
			BindSetting(TuningUiForControlMode.PidSettingsUI.KP, nameof(KpInput));
			BindSetting(TuningUiForControlMode.PidSettingsUI.KD, nameof(KdInput));
			BindSetting(TuningUiForControlMode.PidSettingsUI.KAA, nameof(KaaInput));
			BindSetting(TuningUiForControlMode.PidSettingsUI.KAD, nameof(KadInput));
			BindSetting(TuningUiForControlMode.PidSettingsUI.KV, nameof(KvInput));
			BindSetting(TuningUiForControlMode.PidSettingsUI.KI, nameof(KiInput));
			BindSetting(TuningUiForControlMode.PidSettingsUI.ReducedGainsDelay, nameof(ReducedGainDelayInput));
			BindSetting(TuningUiForControlMode.PidSettingsUI.RgFactor, nameof(ReducedGainFactorInput));
			BindSetting(TuningUiForControlMode.PidSettingsUI.KILimitPercent, nameof(IntegralErrorLimitInput));
			BindSetting(TuningUiForControlMode.FeedbackDelay, nameof(FeedbackDelayInput));
		}

		protected abstract McPidSettings Pid { get; }
		public abstract AutoTuneControlMode? AutoTuneControlMode { get; }
		public abstract void ResetAllPidParams();
		protected abstract List<KsLogVariable> StepVisibleVariables { get; }
		protected abstract List<KsLogVariable> CurveAndJogVisibleVariables { get; }
		public abstract McControlMode CurveAndJogControlMode { get; }
		public abstract McControlMode StepControlMode { get; }

		public TuningUiForControlMode TuningUiForControlMode { get; }

		/// <summary>
		/// The subclass assigns this after the base constructor; a notification is raised only when
		/// the instance actually changes.
		/// </summary>
		public ResponseTestingVM ResponseTestingVM
		{
			get { return ys; }

			protected set
			{
				if (Equals(ys, value)) return;
				ys = value;
				RaisePropertyChanged(nameof(ResponseTestingVM));
			}
		}

		public IAxisModel Axis { get; }
		public IScopeVM ScopeVM { get; }
		public ISubsystemModel SubsystemInfo { get; }
		public IAxisDownloadUploadVM AxisDownloadUploadVM { get; }
		public IAxisUiControlModeManager AxisUiControlModeManager { get; }
		public AutoTuningVM AutoTuningVM { get; }
		public StepTuneVM StepTuneVM { get; }
		public CurveTuneVM CurveTuneVM { get; }
		public ConstantSpeedTuneVM ConstantSpeedTuneVM { get; }
		public ITuningMoveExecutor StepMoveExecutor { get; }
		public ITuningMoveExecutor CurveMoveExecutor { get; }
		public ITuningMoveExecutor ConstantSpeedMoveExecutor { get; }

		#region PID validation

		/// <summary>
		/// True only when every one of the ten inputs passes validation; the names are plain
		/// strings, so renaming an input property needs the matching string changed here.
		/// </summary>
		public bool IsPidParamsValid => Validator.GetResult("KpInput").IsValid &&
												Validator.GetResult("KdInput").IsValid &&
												Validator.GetResult("KaaInput").IsValid &&
												Validator.GetResult("KadInput").IsValid &&
												Validator.GetResult("KvInput").IsValid &&
												Validator.GetResult("KiInput").IsValid &&
												Validator.GetResult("ReducedGainDelayInput").IsValid &&
												Validator.GetResult("ReducedGainFactorInput").IsValid &&
												Validator.GetResult("IntegralErrorLimitInput").IsValid &&
												Validator.GetResult("FeedbackDelayInput").IsValid;

		private string yt;
		/// <summary>
		/// Text inputs compare ordinally, so any change in characters, even one that parses to the
		/// same number, stores the new text and raises a notification.
		/// </summary>
		public string KpInput
		{
			get { return yt; }
			set
			{
				if (string.Equals(yt, value, StringComparison.Ordinal)) return;
				yt = value;
				RaisePropertyChanged(nameof(KpInput));
			}
		}

		private string yu;
		public string KdInput
		{
			get { return yu; }
			set
			{
				if (string.Equals(yu, value, StringComparison.Ordinal)) return;
				yu = value;
				RaisePropertyChanged(nameof(KdInput));
			}
		}

		private string yv;
		public string KaaInput
		{
			get { return yv; }
			set
			{
				if (string.Equals(yv, value, StringComparison.Ordinal)) return;
				yv = value;
				RaisePropertyChanged(nameof(KaaInput));
			}
		}

		private string yw;
		public string KadInput
		{
			get { return yw; }
			set
			{
				if (string.Equals(yw, value, StringComparison.Ordinal)) return;
				yw = value;
				RaisePropertyChanged(nameof(KadInput));
			}
		}

		private string yx;
		public string KvInput
		{
			get { return yx; }
			set
			{
				if (string.Equals(yx, value, StringComparison.Ordinal)) return;
				yx = value;
				RaisePropertyChanged(nameof(KvInput));
			}
		}

		private string yy;
		public string KiInput
		{
			get { return yy; }
			set
			{
				if (string.Equals(yy, value, StringComparison.Ordinal)) return;
				yy = value;
				RaisePropertyChanged(nameof(KiInput));
			}
		}

		private string yz;
		public string ReducedGainDelayInput
		{
			get { return yz; }
			set
			{
				if (string.Equals(yz, value, StringComparison.Ordinal)) return;
				yz = value;
				RaisePropertyChanged(nameof(ReducedGainDelayInput));
			}
		}

		private string za;
		public string ReducedGainFactorInput
		{
			get { return za; }
			set
			{
				if (string.Equals(za, value, StringComparison.Ordinal)) return;
				za = value;
				RaisePropertyChanged(nameof(ReducedGainFactorInput));
			}
		}

		private string zb;
		public string IntegralErrorLimitInput
		{
			get { return zb; }
			set
			{
				if (string.Equals(zb, value, StringComparison.Ordinal)) return;
				zb = value;
				RaisePropertyChanged(nameof(IntegralErrorLimitInput));
			}
		}

		private string zc;
		public string FeedbackDelayInput
		{
			get { return zc; }
			set
			{
				if (string.Equals(zc, value, StringComparison.Ordinal)) return;
				zc = value;
				RaisePropertyChanged(nameof(FeedbackDelayInput));
			}
		}

		private RelayCommand<string> _d2Command;
		/// <summary>
		/// Each scaling command is created once on first access and takes the target property name
		/// as its parameter; it scales the current number, writes it back as fixed-point text, then
		/// may rerun the last move. Example: KpInput at 0 with M2Command becomes 0.1 × 2 = 0.2,
		/// because GetValueOrDefault turns zero into 0.1.
		/// </summary>
		public RelayCommand<string> D2Command => _d2Command ?? (_d2Command = new RelayCommand<string>(propertyName =>
		{
			this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) / 2).ToFixedPointString());
			ExecuteLastAction();
		}));

		private RelayCommand<string> _d11Command;
		public RelayCommand<string> D11Command => _d11Command ?? (_d11Command = new RelayCommand<string>(propertyName => 
		{
			this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) / 1.1).ToFixedPointString());
			ExecuteLastAction();
		}));

		private RelayCommand<string> _d101Command;
		public RelayCommand<string> D101Command => _d101Command ?? (_d101Command = new RelayCommand<string>(propertyName =>
		{
			// Factors 1.01, 1.1 and 2 give fine, medium and coarse steps in each direction; for
			// example 5 / 1.01 gives about 4.9505 before formatting.
			this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) / 1.01).ToFixedPointString());
			ExecuteLastAction();
		}));

		private RelayCommand<string> _m101Command;
		public RelayCommand<string> M101Command => _m101Command ?? (_m101Command = new RelayCommand<string>(propertyName =>
		{
			this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) * 1.01).ToFixedPointString());
			ExecuteLastAction();
		}));

		private RelayCommand<string> _m11Command;
		public RelayCommand<string> M11Command => _m11Command ?? (_m11Command = new RelayCommand<string>(propertyName =>
		{
			this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) * 1.1).ToFixedPointString());
			ExecuteLastAction();
		}));

		private RelayCommand<string> _m2Command;
		public RelayCommand<string> M2Command => _m2Command ?? (_m2Command = new RelayCommand<string>(propertyName =>
		{
			this.SetPropertyValue(propertyName, (GetValueOrDefault(propertyName) * 2).ToFixedPointString());
			ExecuteLastAction();
		}));

		#endregion

		#region Motion commands
		/// <summary>Last run axis action.</summary>
		private ITuningMoveExecutor _lastAxisAction;
		/// <summary>
		/// Always assigned together with _lastAxisAction in the move commands, so checking only
		/// _lastAxisAction for null is enough before using both.
		/// </summary>
		private IExecutable _lastAxisActionExecutable;

		/// <summary>
		/// Taken from ScopeHelper and passed to all three moves built in the constructor.
		/// </summary>
		private List<KsLogVariable> LogVariables => ScopeHelper.LogVariables;

		private RelayCommand _stepCommand;
		/// <summary>
		/// The executor and its tune VM are recorded before the move is awaited, so a later value
		/// change can replay this move even while it is still running.
		/// </summary>
		public RelayCommand StepCommand => _stepCommand ?? (_stepCommand = new RelayCommand(async () =>
		{
			_lastAxisAction = StepMoveExecutor;
			_lastAxisActionExecutable = StepTuneVM;
			await StepMoveExecutor.Execute();
		}));

		private RelayCommand _curveCommand;
		public RelayCommand CurveCommand => _curveCommand ?? (_curveCommand = new RelayCommand(async () =>
		{
			_lastAxisAction = CurveMoveExecutor;
			_lastAxisActionExecutable = CurveTuneVM;
			await CurveMoveExecutor.Execute();
		}));

		private RelayCommand _constantSpeedCommand;
		public RelayCommand ConstantSpeedCommand => _constantSpeedCommand ?? (_constantSpeedCommand = new RelayCommand(async () =>
		{
			_lastAxisAction = ConstantSpeedMoveExecutor;
			_lastAxisActionExecutable = ConstantSpeedTuneVM;
			await ConstantSpeedMoveExecutor.Execute();
		}));

		#endregion

		#region Extra UI Properties

		private string zd;
		public string OtherPidDiffOrErrorMessage
		{
			get { return zd; }
			protected set
			{
				if (string.Equals(zd, value, StringComparison.Ordinal)) return;
				zd = value;
				RaisePropertyChanged(nameof(OtherPidDiffOrErrorMessage));
			}
		}

		private string ze;
		public string ControlModeNotSupportedMessage
		{
			get { return ze; }
			protected set
			{
				if (string.Equals(ze, value, StringComparison.Ordinal)) return;
				ze = value;
				RaisePropertyChanged(nameof(ControlModeNotSupportedMessage));
			}
		}

		private string zf;
		public string MessageForCurrentControlMode
		{
			get { return zf; }
			protected set
			{
				if (string.Equals(zf, value, StringComparison.Ordinal)) return;
				zf = value;
				RaisePropertyChanged(nameof(MessageForCurrentControlMode));
			}
		}

		private bool zg;
		public bool IsMessageForCurrentControlModeVisible
		{
			get { return zg; }
			protected set
			{
				if (zg == value) return;
				zg = value;
				RaisePropertyChanged(nameof(IsMessageForCurrentControlModeVisible));
			}
		}
		/// <summary>
		/// Defaults to true, so auto-tune settings show until a subclass hides them.
		/// </summary>
		private bool zh = true;
		public bool IsAutoTuneSettingVisible
		{
			get { return zh; }
			protected set
			{
				if (zh == value) return;
				zh = value;
				RaisePropertyChanged(nameof(IsAutoTuneSettingVisible));
			}
		}

		private string zi;
		public string AutoTuneHiddenMessage
		{
			get { return zi; }
			protected set
			{
				if (string.Equals(zi, value, StringComparison.Ordinal)) return;
				zi = value;
				RaisePropertyChanged(nameof(AutoTuneHiddenMessage));
			}
		}

		/// <summary>
		/// Reads and writes the application-wide setting, so toggling it here affects every tuning
		/// screen and is the same flag ExecuteLastAction checks.
		/// </summary>
		public bool IsExecutePreviousAction
		{
			get { return App.SettingsManager.Settings.ExecutePreviousActionAfterValueChanged; }
			set
			{
				if (IsExecutePreviousAction == value) return;
				App.SettingsManager.Settings.ExecutePreviousActionAfterValueChanged = value;
				RaisePropertyChanged(nameof(IsExecutePreviousAction));
			}
		}

		#endregion

		/// <summary>
		/// Does nothing until a move command has run, when the last tune VM reports it cannot
		/// execute, or when the setting is off; otherwise it starts the move without awaiting it,
		/// so the scaling command returns before the move ends.
		/// </summary>
		private void ExecuteLastAction()
		{
			if (_lastAxisAction == null || !_lastAxisActionExecutable.IsExecutable()) return;
			if (App.SettingsManager.Settings.ExecutePreviousActionAfterValueChanged) _lastAxisAction.Execute();
		}

		/// <summary>
		/// Maps exactly zero to 0.1 so that scaling a zero field yields a non-zero value; any other
		/// value, negatives included, passes through unchanged.
		/// </summary>
		private double GetValueOrDefault(string propertyName)
		{
			var result = this.GetDoublePropertyValue(propertyName);

			return result != 0 ? result : 0.1;
		}

		/// <summary>
		/// Refreshes the enabled flag, opacity and overall validity together, since all three
		/// depend on validation results.
		/// </summary>
		public override void RaiseValidationDepedentPropertiesChanged()
		{
			RaisePropertyChanged(nameof(IsPidParametersEnabled));
			RaisePropertyChanged(nameof(PidParametersOpacity));
			RaisePropertyChanged(nameof(IsPidParamsValid));
		}

		public virtual bool IsPidTuningActionsEnabled => true;

		/// <summary>
		/// Full opacity when tuning actions are allowed, 0.3 otherwise.
		/// </summary>
		public double PidTuningActionsOpacity => IsPidTuningActionsEnabled ? 1.0 : 0.3;

		/// <summary>
		/// Defaults to true, so a subclass only needs to set it when its mode is unsupported.
		/// </summary>
		private bool zj = true;

		public bool IsCurrentControlModeSupported
		{
			get { return zj; }
			protected set
			{
				if (zj == value) return;
				zj = value;
				// An unsupported mode forces IsPidParametersEnabled to true, so both dependents
				// are raised along with the flag itself.
				RaisePropertyChanged(nameof(IsPidParametersEnabled));
				RaisePropertyChanged(nameof(PidParametersOpacity));
				RaisePropertyChanged(nameof(IsCurrentControlModeSupported));
			}
		}

		private bool zk = true;

		public bool IsActionsPanelEnabled
		{
			get { return zk; }
			protected set
			{
				if (zk == value) return;
				zk = value;
				RaisePropertyChanged(nameof(IsActionsPanelEnabled));
			}
		}

		/// <summary>
		/// False while the test-response section is open or when tuning actions are disabled.
		/// </summary>
		private bool IsPidConfigAllowed =>
			IsPidTuningActionsEnabled && ExpanderViewModel.CurrentExpandedForXamlBinding != P_TEST_RESPONSE;

		/// <summary>Indicates whether PID parameters can be changed.</summary>
		public bool IsPidParametersEnabled =>
			IsPidConfigAllowed &&
			!Axis.IsRunning && !StepMoveExecutor.IsRunning ||
			!IsCurrentControlModeSupported;

		/// <summary>
		/// IsPidParametersEnabled parses as (allowed &amp;&amp; axis idle &amp;&amp; step idle) ||
		/// mode unsupported, so an unsupported mode always enables the fields. Opacity is 1.0 when
		/// enabled, 0.6 when config is allowed but the axis or step move is running, and 0.3
		/// otherwise, for example with the test-response section open.
		/// </summary>
		public double PidParametersOpacity => IsPidParametersEnabled ? 1.0 : (IsPidConfigAllowed ? 0.6 : 0.3);

		private ExpanderVM zl;

		/// <summary>
		/// Replacing the expander changes the section IsPidConfigAllowed reads, so that property
		/// and its dependents are raised with the expander itself.
		/// </summary>
		public ExpanderVM ExpanderViewModel
		{
			get { return zl; }
			set
			{
				if (Equals(zl, value)) return;
				zl = value;
				RaisePropertyChanged(nameof(IsPidConfigAllowed));
				RaisePropertyChanged(nameof(IsPidParametersEnabled));
				RaisePropertyChanged(nameof(PidParametersOpacity));
				RaisePropertyChanged(nameof(ExpanderViewModel));
			}
		}
	}
}
