/*
 * Holds the velocity and run-time inputs of a constant-speed test move as text, parses them into
 * nullable numbers, validates them and reports whether the move may run. Each setter raises change
 * notices for the text, its parsed value and the matching explicit interface property, then
 * revalidates that field. The enable flag combines those results with axis power, alarm state and
 * PID validity.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.Base.Class;
using MvvmValidation;

namespace KsTuning
{
    public class ConstantSpeedTuneVM : TuningMoveVmBase,IConstantSpeedParametersProvider
    {
        private string _speedVel;
        private string _speedTime;

        public ConstantSpeedTuneVM(IAxisConfig axisConfig, IAxisModel axis, IPidParametersValidationState pidParametersValidationState)
            : base(axis, axisConfig, pidParametersValidationState)
        {
        }

        protected override void UpdateMotionParameters()
        {
            // Velocity defaults to the axis configuration's value, and run time defaults to a
            // fixed 1000.
            SpeedVelocityInput = DefaultMotionParameters.GetDefaultVelocity(AxisConfig).ToPureDigits();
            SpeedRunTimeInput = "1000";
        }

        protected override void AddValidationRules()
        {
            Validator.AddRule(nameof(SpeedVelocityInput), () => RuleResultHelper.AssertNotNull(SpeedVelocityInputVal));
            // Run time must parse and lie between 0 and 30000, with IncludeLimit.None applied to
            // the bounds; velocity only needs to parse.
            Validator.AddRule(nameof(SpeedRunTimeInput), () => RuleResultHelper.AssertBetween_andNotNull(SpeedRunTimeInputVal, 0, 30000, IncludeLimit.None));
        }

        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsConstantSpeedButtonEnabled));
        }

        protected override void RaiseIsCommandButtonEnabledChanged()
        {
            RaisePropertyChanged(nameof(IsConstantSpeedButtonEnabled));
        }

        public string SpeedVelocityInput
        {
            get => _speedVel;
            set
            {
                if (string.Equals(_speedVel, value, StringComparison.Ordinal))
                    return;
                _speedVel = value;
                RaisePropertyChanged(nameof(SpeedVelocityInputVal));
                // Listeners of the explicit interface property are notified under its
                // interface-qualified name.
                RaisePropertyChanged("KsTuning.IConstantSpeedParametersProvider.SpeedVelocityInputValue");
                RaisePropertyChanged(nameof(SpeedVelocityInput));
                Validator.ValidateCaller(nameof(SpeedVelocityInput));
            }
        }

        public double? SpeedVelocityInputVal => SpeedVelocityInput.ToDouble();
        /// <summary>
        /// Unwraps with .Value, so this throws InvalidOperationException when the text does not
        /// parse. Read it only after IsExecutable reports true.
        /// </summary>
        double IConstantSpeedParametersProvider.SpeedVelocityInputValue => SpeedVelocityInputVal.Value;

        public string SpeedRunTimeInput
        {
            get => _speedTime;
            set
            {
                if (string.Equals(_speedTime, value, StringComparison.Ordinal))
                    return;

                _speedTime = value;
                RaisePropertyChanged(nameof(SpeedRunTimeInputVal));
                RaisePropertyChanged("KsTuning.IConstantSpeedParametersProvider.SpeedRunTimeInputValue");
                RaisePropertyChanged(nameof(SpeedRunTimeInput));

                Validator.ValidateCaller(nameof(SpeedRunTimeInput));
            }
        }

        public int? SpeedRunTimeInputVal => SpeedRunTimeInput.ToInt();
        int IConstantSpeedParametersProvider.SpeedRunTimeInputValue => SpeedRunTimeInputVal.Value;

        public bool IsConstantSpeedButtonEnabled
        {
            get
            {
                // Reads the validator's stored results rather than revalidating, so it reflects
                // the last validation run for each field.
                return Axis.PowerOn &&
                       !Axis.IsAlarming &&
                       Validator.GetResult(nameof(SpeedVelocityInput)).IsValid &&
                       Validator.GetResult(nameof(SpeedRunTimeInput)).IsValid &&
                       IsPidParamsValid();
            }
        }

        public override bool IsExecutable()
        {
            return IsConstantSpeedButtonEnabled;
        }
    }
}
