/*
 * Holds the inputs of a curve test move (distance, velocity, acceleration, deceleration, jerk and
 * dwell) as text, parses them into nullable numbers and validates them for the move-enable flag.
 * Each numeric setter raises change notices for its text, its parsed value and its explicit
 * interface property, then revalidates its own field. Distance, velocity and dwell also revalidate
 * every field, because the cross-field curve-time rule depends on all three. The boolean options
 * carry no validation and only notify on change.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using KsTuning;
using MvvmValidation;

namespace KsTuning
{
    public class CurveTuneVM : TuningMoveVmBase ,ICurveParametersProvider
    {
        private bool _tCurveSelected;
        private string _distance;
        private string _acc;
        private string _dec;
        private string _jerk;
        private string _vel;
        private bool _repeat;
        private bool _reciprocate;
        private bool _reverse;
        private string _curveDwellInput;

        public CurveTuneVM(IAxisConfig axisConfig, IAxisModel axis, IPidParametersValidationState pidParametersValidationState) :
            base(axis, axisConfig, pidParametersValidationState)
        { }

        /// <summary>
        /// Seeds every motion value from the axis configuration's defaults and sets the dwell to a
        /// fixed 100. Each assignment runs its setter, so validation runs as the defaults arrive,
        /// and a changed dwell finally calls ValidateAll over the full set.
        /// </summary>
        protected override void UpdateMotionParameters()
        {
            AccelerationInput = DefaultMotionParameters.GetDefaultAcceleration(AxisConfig).ToPureDigits();
            DecelerationInput = DefaultMotionParameters.GetDefaultDeceleration(AxisConfig).ToPureDigits();
            JerkInput = DefaultMotionParameters.GetDefaultJerk(AxisConfig).ToPureDigits();
            VelocityInput = DefaultMotionParameters.GetDefaultVelocity(AxisConfig).ToPureDigits();
            DistanceInput = DefaultMotionParameters.GetDefaultDistance(AxisConfig).ToPureDigits();
            CurveDwellInput = "100";
        }

        protected override void AddValidationRules()
        {
            // Distance and dwell must parse first. Only then is the combined curve-time limit
            // checked, so the too-long error appears on these two fields.
            Validator.AddRule(nameof(DistanceInput), () =>
            {
                var result = RuleResultHelper.AssertNotNull(DistanceInputVal);
                return result.HasError() ? result : ValidateCurveTime();
            });
            Validator.AddRule(nameof(CurveDwellInput), () =>
            {
                var result = RuleResultHelper.AssertNotNull(CurveDwellInputVal);
                return result.HasError() ? result : ValidateCurveTime();
            });
            // Velocity feeds the curve-time check, but its own rule only asks for zero or more. A
            // curve made too long by a low velocity is therefore reported on distance and dwell
            // rather than here.
            Validator.AddRule(nameof(AccelerationInput), () => RuleResultHelper.AssertEqualOrLarger0(AccelerationInputVal));
            Validator.AddRule(nameof(DecelerationInput), () => RuleResultHelper.AssertEqualOrLarger0(DecelerationInputVal));
            Validator.AddRule(nameof(VelocityInput), () => RuleResultHelper.AssertEqualOrLarger0(VelocityInputVal));
            Validator.AddRule(nameof(JerkInput), () => RuleResultHelper.AssertEqualOrLarger0(JerkInputVal));
        }

        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsCurveButtonEnabled));
        }

        protected override void RaiseIsCommandButtonEnabledChanged()
        {
            RaisePropertyChanged(nameof(IsCurveButtonEnabled));
        }

        /// <summary>
        /// Plain selection flag with no validation rule; it does not affect the enable flag.
        /// </summary>
        public bool IsTCurveSelected
        {
            get => _tCurveSelected;
            set
            {
                if (_tCurveSelected == value)
                    return;
                _tCurveSelected = value;
                RaisePropertyChanged(nameof(IsTCurveSelected));
            }
        }

        public string DistanceInput
        {
            get => _distance;
            set
            {
                if (string.Equals(_distance, value, StringComparison.Ordinal))
                    return;
                _distance = value;
                RaisePropertyChanged(nameof(DistanceInputVal));
                RaisePropertyChanged("KsTuning.ICurveParametersProvider.DistanceInputValue");
                RaisePropertyChanged(nameof(DistanceInput));

                Validator.ValidateCaller(nameof(DistanceInput));
                // Revalidates all fields so the curve-time result stored for dwell follows the new
                // distance.
                Validator.ValidateAll();
            }
        }

        public double? DistanceInputVal => DistanceInput.ToDouble();
        /// <summary>
        /// Throws InvalidOperationException if the text does not parse, so read the interface
        /// values only when IsExecutable is true.
        /// </summary>
        double ICurveParametersProvider.DistanceInputValue => DistanceInputVal.Value;

        public string AccelerationInput
        {
            get => _acc;
            set
            {
                if (string.Equals(_acc, value, StringComparison.Ordinal))
                    return;
                _acc = value;
                RaisePropertyChanged(nameof(AccelerationInputVal));
                RaisePropertyChanged("KsTuning.ICurveParametersProvider.AccelerationInputValue");
                RaisePropertyChanged(nameof(AccelerationInput));

                // Acceleration is outside the curve-time check, so only its own rule is rerun.
                Validator.ValidateCaller(nameof(AccelerationInput));
            }
        }

        public double? AccelerationInputVal => AccelerationInput.ToDouble();
        double ICurveParametersProvider.AccelerationInputValue => AccelerationInputVal.Value;

        public string DecelerationInput
        {
            get => _dec;
            set
            {
                if (string.Equals(_dec, value, StringComparison.Ordinal))
                    return;
                _dec = value;
                RaisePropertyChanged(nameof(DecelerationInputVal));
                RaisePropertyChanged("KsTuning.ICurveParametersProvider.DecelerationInputValue");
                RaisePropertyChanged(nameof(DecelerationInput));

                Validator.ValidateCaller(nameof(DecelerationInput));
            }
        }

        public double? DecelerationInputVal => DecelerationInput.ToDouble();
        double ICurveParametersProvider.DecelerationInputValue => DecelerationInputVal.Value;

        public string JerkInput
        {
            get => _jerk;
            set
            {
                if (string.Equals(_jerk, value, StringComparison.Ordinal))
                    return;
                _jerk = value;
                RaisePropertyChanged(nameof(JerkInputVal));
                RaisePropertyChanged("KsTuning.ICurveParametersProvider.JerkInputValue");
                RaisePropertyChanged(nameof(JerkInput));

                Validator.ValidateCaller(nameof(JerkInput));
            }
        }

        public double? JerkInputVal => JerkInput.ToDouble();
        double ICurveParametersProvider.JerkInputValue => JerkInputVal.Value;

        public string VelocityInput
        {
            get => _vel;
            set
            {
                if (string.Equals(_vel, value, StringComparison.Ordinal))
                    return;
                _vel = value;
                RaisePropertyChanged(nameof(VelocityInputVal));
                RaisePropertyChanged("KsTuning.ICurveParametersProvider.VelocityInputValue");
                RaisePropertyChanged(nameof(VelocityInput));

                Validator.ValidateCaller(nameof(VelocityInput));
                // Velocity changes the estimated curve time, so the distance and dwell rules are
                // rerun here as well.
                Validator.ValidateAll();
            }
        }

        public double? VelocityInputVal => VelocityInput.ToDouble();
        double ICurveParametersProvider.VelocityInputValue => VelocityInputVal.Value;

        /// <summary>
        /// Repeat, reciprocate and reverse are plain options with no validation, and changing them
        /// does not alter the enable flag.
        /// </summary>
        public bool CurveRepeat
        {
            get => _repeat;
            set
            {
                if (_repeat == value)
                    return;
                _repeat = value;
                RaisePropertyChanged(nameof(CurveRepeat));
            }
        }

        public bool CurveReciprocate
        {
            get => _reciprocate;
            set
            {
                if (_reciprocate == value)
                    return;
                _reciprocate = value;
                RaisePropertyChanged(nameof(CurveReciprocate));
            }
        }

        public bool CurveReverse
        {
            get => _reverse;
            set
            {
                if (_reverse == value)
                    return;
                _reverse = value;
                RaisePropertyChanged(nameof(CurveReverse));
            }
        }

        public string CurveDwellInput
        {
            get => _curveDwellInput;
            set
            {
                if (string.Equals(_curveDwellInput, value, StringComparison.Ordinal))
                    return;
                _curveDwellInput = value;
                RaisePropertyChanged(nameof(CurveDwellInputVal));
                RaisePropertyChanged("KsTuning.ICurveParametersProvider.CurveDwellInputValue");
                RaisePropertyChanged(nameof(CurveDwellInput));

                Validator.ValidateCaller(nameof(CurveDwellInput));
                // Dwell is added to the estimated curve time, so the distance rule is rerun
                // together with its own.
                Validator.ValidateAll();
            }
        }

        /// <summary>
        /// Dwell is parsed as an integer, unlike the other motion inputs.
        /// </summary>
        public int? CurveDwellInputVal => CurveDwellInput.ToInt();
        int ICurveParametersProvider.CurveDwellInputValue => CurveDwellInputVal.Value;

        public bool IsCurveButtonEnabled
        {
            get
            {
                // Every input must hold a valid stored result, so a curve-time error on distance
                // or dwell disables the move even though the velocity field shows none.
                return Axis.PowerOn &&
                       !Axis.IsAlarming &&
                       Validator.GetResult(nameof(DistanceInput)).IsValid &&
                       Validator.GetResult(nameof(VelocityInput)).IsValid &&
                       Validator.GetResult(nameof(AccelerationInput)).IsValid &&
                       Validator.GetResult(nameof(DecelerationInput)).IsValid &&
                       Validator.GetResult(nameof(JerkInput)).IsValid &&
                       Validator.GetResult(nameof(CurveDwellInput)).IsValid &&
                       IsPidParamsValid();
            }
        }

        /// <summary>
        /// Uses the same test as the button's enable flag.
        /// </summary>
        public override bool IsExecutable()
        {
            return IsCurveButtonEnabled;
        }

        /// <summary>
        /// Returns an empty result, meaning no error, when any of the three values is missing, and
        /// leaves missing values to the field rules.
        /// </summary>
        private RuleResult ValidateCurveTime()
        {
            if (DistanceInputVal == null || VelocityInputVal == null || CurveDwellInputVal == null)
                return new RuleResult();
            var rr = new RuleResult();

            // The estimated move time plus dwell must not exceed 30000. An estimate of 29950 with
            // a dwell of 100 gives 30050 and fails, while a total of exactly 30000 passes.
            if (CurveMove.GetEstimatedCurveTime(DistanceInputVal.Value, VelocityInputVal.Value) + CurveDwellInputVal.Value >
                30000d)
            {
                rr.AddError(string.Format(LAN.CURVE_TOO_LONG));
            }

            return rr;
        }
    }
}
