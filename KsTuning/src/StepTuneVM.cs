/*
 * Holds the step-tune inputs: amplitude and dwell as text, plus repeat, reciprocate and reverse
 * flags. It validates the inputs and exposes their parsed values through IStepParametersProvider.
 * The base constructor calls UpdateMotionParameters and then AddValidationRules when the axis is
 * online, and a RequestForUpdatingMotionParameters message reruns UpdateMotionParameters. Each
 * text setter raises notifications for the raw, parsed and interface properties and then
 * revalidates. IsStepButtonEnabled combines power, alarm, both validation results and PID
 * validity, and IsExecutable returns it.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using MvvmValidation;
using System;

namespace KsTuning
{
	public class StepTuneVM : TuningMoveVmBase, IStepParametersProvider
	{
		public StepTuneVM(IAxisConfig axisConfig, IAxisModel axis, IPidParametersValidationState pidParametersValidationState)
			: base(axis, axisConfig, pidParametersValidationState)
		{ }

		protected override void UpdateMotionParameters()
		{
			// Assigning through the properties rather than the fields makes the defaults raise
			// change notifications and run validation like user input.
			AmplitudeInput = DefaultMotionParameters.GetDefaultStepDistance(AxisConfig).ToPureDigits();
			StepDwellInput = "100";
		}


		/// <summary>
		/// Monitors validity and enables/disables buttons accordingly
		/// </summary>
		protected override void AddValidationRules()
		{
			Validator.AddRule(nameof(AmplitudeInput), () =>
			{
				// A null parsed value means the text did not convert to a number, so the rule
				// reports a not-null failure instead of checking magnitude.
				if (!AmplitudeInputVal.HasValue)
					return RuleResultHelper.AssertNotNull(AmplitudeInputVal);
				RuleResult result = new RuleResult();
				// Only the magnitude is checked, so negative steps are allowed. With a limit of
				// 10, an amplitude of -8 passes and -12 fails.
				if (Math.Abs(AmplitudeInputVal.Value) > Axis.MotionProfile.MaximumFollowingError)
					result.AddError(string.Format(LAN.ABS_MUST_SMALLER_THAN_LAG_LIMIT, Axis.MotionProfile.MaximumFollowingError));
				return result;
			});

			// Dwell must parse as an integer and fall within 0 to 29000, with only the minimum
			// bound passed as inclusive.
			Validator.AddRule(nameof(StepDwellInput), () =>
			   RuleResultHelper.AssertBetween_andNotNull((double?)StepDwellInputVal,
				0, 29000,
				IncludeLimit.Min)
			);
		}

		public override void RaiseValidationDepedentPropertiesChanged()
		{
			RaisePropertyChanged(nameof(IsStepButtonEnabled));
		}

		protected override void RaiseIsCommandButtonEnabledChanged()
		{
			RaisePropertyChanged(nameof(IsStepButtonEnabled));
		}

		public string AmplitudeInput
		{
			get => _amplitudeInput;
			set
			{
				// Unchanged text returns early, which avoids redundant notifications and
				// revalidation.
				if (string.Equals(_amplitudeInput, value, StringComparison.Ordinal))
					return;
				_amplitudeInput = value;
				RaisePropertyChanged(nameof(AmplitudeInputVal));
				// Uses the explicit interface member's full name so bindings through
				// IStepParametersProvider also refresh.
				RaisePropertyChanged("KsTuning.IStepParametersProvider.AmplitudeInputValue");
				RaisePropertyChanged(nameof(AmplitudeInput));
				Validator.ValidateCaller(nameof(AmplitudeInput));
			}
		}
		private string _amplitudeInput;
		public double? AmplitudeInputVal => AmplitudeInput.ToDouble();
		/// <summary>
		/// Reads .Value, so it assumes the text parsed; unparsable text makes this throw
		/// InvalidOperationException.
		/// </summary>
		double IStepParametersProvider.AmplitudeInputValue => AmplitudeInputVal.Value;


		public bool StepRepeat
		{
			get => _stepRepeat;
			set
			{
				if (_stepRepeat == value)
					return;
				_stepRepeat = value;
				RaisePropertyChanged(nameof(StepRepeat));
			}
		}
		private bool _stepRepeat = false;

		public bool StepReciprocate
		{
			get => _stepReciprocate;
			set
			{
				if (_stepReciprocate == value)
					return;
				_stepReciprocate = value;
				RaisePropertyChanged(nameof(StepReciprocate));
			}
		}
		private bool _stepReciprocate = false;

		public bool StepReverse
		{
			get => _stepReverse;
			set
			{
				if (_stepReverse == value)
					return;
				_stepReverse = value;
				RaisePropertyChanged(nameof(StepReverse));
			}
		}
		private bool _stepReverse = false;

		public string StepDwellInput
		{
			get => _stepDwellInput;
			set
			{
				if (string.Equals(_stepDwellInput, value, StringComparison.Ordinal))
					return;
				_stepDwellInput = value;
				RaisePropertyChanged(nameof(StepDwellInputVal));
				RaisePropertyChanged("KsTuning.IStepParametersProvider.StepDwellInputValue");
				RaisePropertyChanged(nameof(StepDwellInput));
				Validator.ValidateCaller(nameof(StepDwellInput));
			}
		}
		private string _stepDwellInput;
		public int? StepDwellInputVal => StepDwellInput.ToInt();
		int IStepParametersProvider.StepDwellInputValue => StepDwellInputVal.Value;

		/// <summary>
		/// Gates the step command: the axis must be powered and not alarming, both inputs must be
		/// valid, and the PID parameters must be valid.
		/// </summary>
		public bool IsStepButtonEnabled
			=> Axis.PowerOn
				&& !Axis.IsAlarming
				&& Validator.GetResult(nameof(AmplitudeInput)).IsValid
				&& Validator.GetResult(nameof(StepDwellInput)).IsValid
				&& IsPidParamsValid();

		public override bool IsExecutable() => IsStepButtonEnabled;
	}
}
