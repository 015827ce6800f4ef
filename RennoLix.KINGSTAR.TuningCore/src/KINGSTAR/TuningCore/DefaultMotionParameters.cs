/*
 * Extension methods that derive starting and suggested motion values for an axis from its unit
 * settings. Most come in two parallel forms: one reads the IAxisConfig ConfigValue wrappers and
 * one reads the plain IAxisModel values. Each value starts from a base of one user unit, which is
 * the unit denominator when unit conversion is on and the resolution otherwise. Acceleration,
 * deceleration and jerk scale the given or base velocity when the profile is in units per second,
 * and fall back to fixed values for other profiles.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Default values when changing certain configuration parameters.
    /// </summary>
    /// <remarks>
    /// So that the users don't have to change all the parameters individually every time.
    /// </remarks>
    public static class DefaultMotionParameters
    {
        // Default velocity: 1 time of user unit or user resolution (same value)
        public static double GetDefaultVelocity(this IAxisConfig axis)
            => axis.UnitConversion.ConfigValue ? axis.Unit.Denominator.ConfigValue : axis.Resolution.ConfigValue;

        /// <summary>
        /// Same rule as the IAxisConfig form, read from the model's plain values.
        /// </summary>
        public static double GetDefaultVelocity(this IAxisModel axis)
            => axis.UnitConversion ? axis.Unit.Denominator : axis.Resolution;

        /// <summary>
        /// Passing velocity keeps the acceleration consistent with a velocity the caller has just
        /// chosen; when it is null, the default velocity is used. For any profile other than units
        /// per second, the result is a fixed 0.1 whatever the velocity.
        /// </summary>
        public static double GetDefaultAcceleration(this IAxisConfig axis, double? velocity = null)
            => ((axis.MotionProfileType.ConfigValue.Value == McProfileType.profileUnitPerSecond) ? (velocity ?? axis.GetDefaultVelocity()) * Constants.DEFAULT_ACC_TO_VEL_RATIO : 0.1);

        public static double GetDefaultAcceleration(this IAxisModel axis, double? velocity = null)
            => ((axis.MotionProfile.ProfileType == McProfileType.profileUnitPerSecond) ? (velocity ?? axis.GetDefaultVelocity()) * Constants.DEFAULT_ACC_TO_VEL_RATIO : 0.1);

        public static double GetDefaultDeceleration(this IAxisConfig axis, double? velocity = null)
            => ((axis.MotionProfileType.ConfigValue.Value == McProfileType.profileUnitPerSecond) ? (velocity ?? axis.GetDefaultVelocity()) * Constants.DEFAULT_DEC_TO_VEL_RATIO : 0.1);

        public static double GetDefaultDeceleration(this IAxisModel axis, double? velocity = null)
            => (((axis.MotionProfile.ProfileType == McProfileType.profileUnitPerSecond) ? (velocity ?? axis.GetDefaultVelocity()) * Constants.DEFAULT_DEC_TO_VEL_RATIO : 0.1));

        /// <summary>
        /// For profiles other than units per second, jerk falls back to 0.01, not the 0.1 used for
        /// acceleration and deceleration.
        /// </summary>
        public static double GetDefaultJerk(this IAxisConfig axis, double? velocity = null)
            => ((axis.MotionProfileType.ConfigValue.Value == McProfileType.profileUnitPerSecond) ? (velocity ?? axis.GetDefaultVelocity()) * Constants.DEFAULT_JERK_TO_VEL_RATIO : 0.01);

        public static double GetDefaultJerk(this IAxisModel axis, double? velocity = null)
            => ((axis.MotionProfile.ProfileType == McProfileType.profileUnitPerSecond) ? (velocity ?? axis.GetDefaultVelocity()) * Constants.DEFAULT_JERK_TO_VEL_RATIO : 0.01);

        // Default distance of a single move: 1 time of user unit or user resolution (same value)
        public static double GetDefaultDistance(this IAxisConfig axis)
            => axis.UnitConversion.ConfigValue ? axis.Unit.Denominator.ConfigValue : axis.Resolution.ConfigValue;

        /// <summary>
        /// Step distance is 0.055 of one user unit, e.g. resolution 10000 with conversion off gives
        /// 550.
        /// </summary>
        public static double GetDefaultStepDistance(this IAxisConfig axis)
            => axis.UnitConversion.ConfigValue ? axis.Unit.Denominator.ConfigValue * 0.055 : axis.Resolution.ConfigValue * 0.055;

        /// <summary>
        /// Ten user units, e.g. denominator 360 with conversion on gives 3600.
        /// </summary>
        public static double GetSuggestedMaxVelocity(this IAxisConfig axis)
            => axis.UnitConversion.ConfigValue ? (axis.Unit.Denominator.ConfigValue * 10.0) : (axis.Resolution.ConfigValue * 10);

        /// <summary>
        /// With no velocity given, this chains from the suggested maximum velocity. For example,
        /// resolution 10000 gives velocity 100000 and acceleration 1000000, and the jerk method on
        /// the same path gives 100000000.
        /// </summary>
        public static double GetSuggestedMaxAcceleration(this IAxisConfig axis, double? velocity = null)
            => axis.MotionProfileType.ConfigValue.Value == McProfileType.profileUnitPerSecond ? ((velocity ?? axis.GetSuggestedMaxVelocity()) * 10.0) : 0.1;

        public static double GetSuggestedMaxDeceleration(this IAxisConfig axis, double? velocity = null)
            => axis.MotionProfileType.ConfigValue.Value == McProfileType.profileUnitPerSecond ? ((velocity ?? axis.GetSuggestedMaxVelocity()) * 10.0) : 0.1;

        public static double GetSuggestedMaxJerk(this IAxisConfig axis, double? velocity = null)
            => axis.MotionProfileType.ConfigValue.Value == McProfileType.profileUnitPerSecond ? ((velocity ?? axis.GetSuggestedMaxVelocity()) * 1000.0) : 0.01;

        /// <summary>
        /// Always 0, whatever the axis.
        /// </summary>
        public static double GetSuggestedMaxJolt(this IAxisConfig axis)
            => 0;
    }
}
