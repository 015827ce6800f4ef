/*
 * Checks the text-input values of an axis configuration and returns an error message, or null when
 * the value passes. Each Validate_ method reads the current TextInputValue from the shared
 * IAxisConfig, converts it to a nullable double and hands it to RuleResultHelper assertions,
 * returning the first error found. Several rules compare one field against another: the two soft
 * limits, the velocity limits and the torque PID outputs. The TriggerValidations_ methods
 * therefore re-run ValidateInputAndSetToConfig on each field of such a group, so every field is
 * checked again against the current values of the others.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisConfigValidator : IAxisConfigValidator
    {
        /// <summary>
        /// Supplies every value checked here; all validators and all trigger methods read this one
        /// instance.
        /// </summary>
        private readonly IAxisConfig _axisConfig;

        public AxisConfigValidator(IAxisConfig axisConfig)
        {
            _axisConfig = axisConfig;
        }

        /// <summary>
        /// Like most validators here, this ignores textInput and reads Resolution from the config.
        /// Resolution is a KNullable&lt;uint&gt; widened to double, and the range passed is 0 to
        /// int.MaxValue with IncludeLimit.Max, so a uint such as 3000000000 lies outside it.
        /// </summary>
        public string Validate_Resolution(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableUInt(_axisConfig.Resolution.TextInputValue), 0, int.MaxValue, IncludeLimit.Max));
        }

        /// <summary>
        /// Only a lower bound of 0 is passed. Numerator and denominator are checked separately, so
        /// neither sees the other's value.
        /// </summary>
        public string Validate_UnitNumerator(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.Unit.Numerator.TextInputValue), 0));
        }

        public string Validate_UnitDenominator(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.Unit.Denominator.TextInputValue), 0));
        }

        /// <summary>
        /// The lower bound is 0, the upper bound is null (none), and IncludeLimit.MinAndMax is
        /// passed.
        /// </summary>
        public string Validate_PosToVelRatio(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.PosToVelRatio.TextInputValue), 0, null, IncludeLimit.MinAndMax));
        }

        /// <summary>
        /// An enabled positive limit must be present. When the negative limit is also enabled and
        /// holds a value, the positive limit must also be strictly greater than it.
        /// </summary>
        public string Validate_PositiveSoftLimit(string textInput)
        {
            double? doubleInput = ToNullableDouble(_axisConfig.PositiveSoftLimit.TextInputValue);

            // When the positive limit is disabled the field is not checked at all, so an empty
            // value passes.
            if (_axisConfig.EnablePositiveSoftLimit.ConfigValue)
            {
                // The ordering rule applies only when the enabled negative limit has a value;
                // otherwise only presence is checked at the end.
                if (_axisConfig.EnableNegativeSoftLimit.ConfigValue && _axisConfig.NegativeSoftLimit.TextInputValue.HasValue)
                {
                    if (!doubleInput.HasValue)
                        return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertNotNull(doubleInput));

                    // The comparison is strict. With a negative limit of -10, a positive limit of
                    // -10 returns VAL_MUST_LARGER_THAN_MIN_LIMIT, while -9.5 passes.
                    if (doubleInput <= _axisConfig.NegativeSoftLimit.TextInputValue.Value)
                        return LAN.VAL_MUST_LARGER_THAN_MIN_LIMIT;

                    return null;
                }

                return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertNotNull(doubleInput));
            }

            return null;
        }

        /// <summary>
        /// Mirrors Validate_PositiveSoftLimit. An enabled negative limit must be present, and it
        /// must be strictly below an enabled positive limit that has a value.
        /// </summary>
        public string Validate_NegativeSoftLimit(string textInput)
        {
            double? doubleInput = ToNullableDouble(_axisConfig.NegativeSoftLimit.TextInputValue);

            if (_axisConfig.EnableNegativeSoftLimit.ConfigValue)
            {
                if (_axisConfig.EnablePositiveSoftLimit.ConfigValue && _axisConfig.PositiveSoftLimit.TextInputValue.HasValue)
                {
                    if (!doubleInput.HasValue)
                        return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertNotNull(doubleInput));

                    // Using >= makes equality an error. With a positive limit of 50, a negative
                    // limit of 50 fails and 49 passes.
                    if (doubleInput >= _axisConfig.PositiveSoftLimit.TextInputValue.Value)
                        return LAN.VAL_MUST_SMALLER_THAN_MAX_LIMIT;

                    return null;
                }

                return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertNotNull(doubleInput));
            }

            return null;
        }

        /// <summary>
        /// The range is 0 to double.MaxValue with IncludeLimit.Max.
        /// </summary>
        public string Validate_ModuloValue(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.ModuloValue.TextInputValue), 0, double.MaxValue, IncludeLimit.Max));
        }

        /// <summary>
        /// The int homing mode is widened to double to fit the nullable-double assertions. Only
        /// presence is checked, with no range.
        /// </summary>
        public string Validate_Homing_SlaveHomingMode(string textInput)
        {
            return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertNotNull(ToNullableInt(_axisConfig.SlaveHomingMode.TextInputValue)));
        }

        public string Validate_Homing_SlaveHomeOffset(string textInput)
        {
            return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertNotNull(ToNullableDouble(_axisConfig.SlaveHomeOffset.TextInputValue)));
        }

        /// <summary>
        /// Runs in two stages. The value must first pass AssertLarger0, and only then is it
        /// compared with a lower bound derived from the other two velocity fields.
        /// </summary>
        public string Validate_MaxVelocityPid(string textInput)
        {
            double? inputDouble = ToNullableDouble(_axisConfig.VelocityPidMaximumOutput.TextInputValue);

            var errorResult = RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertLarger0(inputDouble));
            if (errorResult != null)
                return errorResult;

            // The lower bound is the larger of the maximum velocity and the PID minimum output.
            // With 500 and 100, the PID maximum must be at least 500 under IncludeLimit.Min.
            double? max = KMath.Max(
                ToNullableDouble(_axisConfig.MotionProfileMaximumVelocity.TextInputValue),
                ToNullableDouble(_axisConfig.VelocityPidMinimumOutput.TextInputValue));

            return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertBetween_andNotNull(inputDouble, max, null, IncludeLimit.Min));
        }

        public string Validate_MaxVelocity(string textInput)
        {
            double? inputDouble = ToNullableDouble(_axisConfig.MotionProfileMaximumVelocity.TextInputValue);

            // Positivity is checked first and returned on its own, so the range check below never
            // runs on a zero or negative value.
            var errorResult = RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertLarger0(inputDouble));
            if (errorResult != null)
                return errorResult;

            // The maximum velocity must lie between the PID minimum and maximum outputs. With 100
            // and 800, a value of 900 fails.
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(inputDouble,
                        ToNullableDouble(_axisConfig.VelocityPidMinimumOutput.TextInputValue),
                        ToNullableDouble(_axisConfig.VelocityPidMaximumOutput.TextInputValue),
                        IncludeLimit.MinAndMax));
        }

        public string Validate_MinVelocityPid(string textInput)
        {
            double? inputDouble = ToNullableDouble(_axisConfig.VelocityPidMinimumOutput.TextInputValue);
            // The upper bound is the smaller of the maximum velocity and the PID maximum output.
            // With 500 and 800, the PID minimum must lie within 0 to 500.
            double? min = KMath.Min(
                ToNullableDouble(_axisConfig.MotionProfileMaximumVelocity.TextInputValue),
                ToNullableDouble(_axisConfig.VelocityPidMaximumOutput.TextInputValue));

            return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertBetween_andNotNull(inputDouble, 0, min, IncludeLimit.MinAndMax));
        }

        /// <summary>
        /// The torque maximum is first checked against 0 to 100 with IncludeLimit.Max. Only if that
        /// yields no message is it checked against the torque minimum as a lower bound.
        /// </summary>
        public string Validate_MaxTorquePid(string textInput)
        {
            string message = RuleResultHelper.FirstErrorOrNull(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.TorquePidMaximumOutput.TextInputValue), 0, 100, IncludeLimit.Max));
            if (!string.IsNullOrEmpty(message))
                return message;

            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.TorquePidMaximumOutput.TextInputValue),
                        ToNullableDouble(_axisConfig.TorquePidMinimumOutput.TextInputValue), null, IncludeLimit.Min));
        }

        /// <summary>
        /// The torque minimum is first checked against 0 to 100 with IncludeLimit.Min, and then
        /// against 0 up to the torque maximum with IncludeLimit.MinAndMax.
        /// </summary>
        public string Validate_MinTorquePid(string textInput)
        {
            string message = RuleResultHelper.FirstErrorOrNull(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.TorquePidMinimumOutput.TextInputValue), 0, 100, IncludeLimit.Min));
            if (!string.IsNullOrEmpty(message))
                return message;

            return RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(
                        ToNullableDouble(_axisConfig.TorquePidMinimumOutput.TextInputValue), 0, ToNullableDouble(_axisConfig.TorquePidMaximumOutput.TextInputValue), IncludeLimit.MinAndMax));
        }

        /// <summary>
        /// Acceleration, deceleration, jerk, jolt, following errors and feedback delay all follow
        /// the same rule: a lower bound of 0, no upper bound, and IncludeLimit.Min.
        /// </summary>
        public string Validate_MaxAcceleration(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MotionProfileAcceleration.TextInputValue), 0, null, IncludeLimit.Min));
        }

        public string Validate_MaxDeceleration(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MotionProfileDeceleration.TextInputValue), 0, null, IncludeLimit.Min));
        }

        public string Validate_MaxJerk(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MotionProfileJerk.TextInputValue), 0, null, IncludeLimit.Min));
        }

        public string Validate_MaxJolt(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MotionProfileJolt.TextInputValue), 0, null, IncludeLimit.Min));
        }

        public string Validate_MaxPositionLag(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MotionProfileMaximumFollowingError.TextInputValue), 0, null, IncludeLimit.Min));
        }

        public string Validate_IntargetRange(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MotionProfileMinimumFollowingError.TextInputValue), 0, null, IncludeLimit.Min));
        }

        public string Validate_FeedbackDelay(string textInput)
        {
            return
                    RuleResultHelper.FirstErrorOrNull(
                        RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.FeedbackDelay.TextInputValue), 0, null, IncludeLimit.Min));
        }

        public string Validate_PidInputValue(string textInput)
        {
            return RuleResultHelper.FirstErrorOrNull(RuleResultHelper.AssertEqualOrLarger0(textInput.ToDouble()));
        }

        /// <summary>
        /// Only the value is passed, with no bounds arguments.
        /// </summary>
        public string Validate_ActualPositionOffsetForRestore(string textInput)
        {
            return
                RuleResultHelper.FirstErrorOrNull(
                    RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.ActualPositionOffsetForRestore.TextInputValue)));
        }

        /// <summary>
        /// Each soft-limit rule reads the other limit, so changing one can change the other's
        /// result. Both are therefore re-run together.
        /// </summary>
        public void TriggerValidations_PositiveAndNegativeSoftLimit()
        {
            _axisConfig.PositiveSoftLimit.ValidateInputAndSetToConfig();
            _axisConfig.NegativeSoftLimit.ValidateInputAndSetToConfig();
        }

        /// <summary>
        /// The three velocity rules take their bounds from one another through KMath.Max and
        /// KMath.Min, so all three are re-run together.
        /// </summary>
        public void TriggerValidations_MaxMinVelocity()
        {
            _axisConfig.MotionProfileMaximumVelocity.ValidateInputAndSetToConfig();
            _axisConfig.VelocityPidMaximumOutput.ValidateInputAndSetToConfig();
            _axisConfig.VelocityPidMinimumOutput.ValidateInputAndSetToConfig();
        }

        /// <summary>
        /// The torque maximum and minimum each use the other as a bound, so both are re-run.
        /// </summary>
        public void TriggerValidations_MaxMinTorque()
        {
            _axisConfig.TorquePidMaximumOutput.ValidateInputAndSetToConfig();
            _axisConfig.TorquePidMinimumOutput.ValidateInputAndSetToConfig();
        }

        /// <summary>
        /// Turns KNullable into double?, giving null when HasValue is false, so the assertions can
        /// report a missing value.
        /// </summary>
        private double? ToNullableDouble(KNullable<double> knullableDouble)
        {
            return knullableDouble.HasValue ? (double?)knullableDouble.Value : null;
        }

        /// <summary>
        /// An int widens to double exactly, so the homing mode keeps its value.
        /// </summary>
        private double? ToNullableInt(KNullable<int> knullableInt)
        {
            int? nullableInt = knullableInt.HasValue ? (int?)knullableInt.Value : null;
            return nullableInt.HasValue ? (double?)(nullableInt.GetValueOrDefault()) : null;
        }

        /// <summary>
        /// Every uint fits exactly in a double, so values up to uint.MaxValue keep their value.
        /// </summary>
        private double? ToNullableUInt(KNullable<uint> knullableUInt)
        {
            uint? nullableUInt = knullableUInt.HasValue ? (uint?)knullableUInt.Value : null;
            return nullableUInt.HasValue ? (double?)nullableUInt.GetValueOrDefault() : null;
        }
    }
}
