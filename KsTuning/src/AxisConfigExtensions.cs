/*
 * Derives default and suggested motion values for an axis from its configuration. The base value
 * is Unit.Denominator when Unit.Enable is set, and Resolution otherwise. Distance and velocity
 * defaults return the base unchanged, step distance scales it by 0.055, and suggested max velocity
 * multiplies it by 10. Acceleration, deceleration and jerk depend on MotionProfileType: for
 * Default they scale a velocity by 10 or 1000, and for any other profile they return a constant
 * 0.1 or 0.01.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.API;

namespace KsTuning
{
    public static class AxisConfigExtensions
    {
        /// <summary>
        /// Returns 0.055 of the base value, so an enabled Unit with Denominator 1000 gives 55.
        /// </summary>
        public static double GetDefaultStepDistance(this IAxisConfig axis, CycleTime cycleTime)
        {
            if (axis.Unit.Enable.ConfigValue)
            {
                return axis.Unit.Denominator.ConfigValue * 0.055;
            }
            else
            {
                return axis.Resolution.ConfigValue * 0.055;
            }
        }

        /// <summary>
        /// Uses the same base selection as GetDefaultVelocity and applies no scaling.
        /// </summary>
        public static double GetDefaultDistance(this IAxisConfig axis)
        {
            if (axis.Unit.Enable.ConfigValue)
            {
                return axis.Unit.Denominator.ConfigValue;
            }
            else
            {
                return axis.Resolution.ConfigValue;
            }
        }
        
        public static double GetDefaultVelocity(this IAxisConfig axis)
        {
            if (axis.Unit.Enable.ConfigValue)
            {
                return axis.Unit.Denominator.ConfigValue;
            }
            else
            {
                return axis.Resolution.ConfigValue;
            }
        }

        /// <summary>
        /// A passed velocity overrides the config-derived one, so velocity 20 gives 200, while null
        /// with base 1000 gives 10000; a non-Default profile returns 0.1 whatever velocity is
        /// passed.
        /// </summary>
        public static double GetDefaultAcceleration(this IAxisConfig axis, double? velocity = null)
        {
            return axis.MotionProfileType.ConfigValue.Value == MotionProfileType.Default 
                ? (velocity ?? axis.GetDefaultVelocity()) * 10 
                : 0.1;
        }
        
        public static double GetDefaultDeceleration(this IAxisConfig axis, double? velocity = null)
        {
            return axis.MotionProfileType.ConfigValue.Value == MotionProfileType.Default 
                ? (velocity ?? axis.GetDefaultVelocity()) * 10 
                : 0.1;
        }
        
        /// <summary>
        /// Jerk uses factor 1000, so velocity 20 gives 20000 under the Default profile.
        /// </summary>
        public static double GetDefaultJerk(this IAxisConfig axis, double? velocity = null)
        {
            return axis.MotionProfileType.ConfigValue.Value == MotionProfileType.Default 
                ? (velocity ?? axis.GetDefaultVelocity()) * 1000 
                : 0.01;
        }
        
        /// <summary>
        /// No velocity can be passed here, so jolt always follows the jerk derived from the
        /// configured default velocity.
        /// </summary>
        public static double GetDefaultJolt(this IAxisConfig axis)
        {
            return axis.GetDefaultJerk();
        }

        /// <summary>
        /// With Unit disabled and Resolution 500 this returns 5000.
        /// </summary>
        public static double GetSuggestedMaxVelocity(this IAxisConfig axis)
        {
            return axis.Unit.Enable.ConfigValue 
                ? axis.Unit.Denominator.ConfigValue * 10 
                : axis.Resolution.ConfigValue * 10;
        }
        
        /// <summary>
        /// When velocity is null the suggested max velocity is used, so base 500 gives 500 × 10 ×
        /// 10 = 50000.
        /// </summary>
        public static double GetSuggestedMaxAcceleration(this IAxisConfig axis, double? velocity = null)
        {
            return axis.MotionProfileType.ConfigValue.Value == MotionProfileType.Default 
                ? (velocity ?? axis.GetSuggestedMaxVelocity()) * 10 
                : 0.1;
        }
        
        public static double GetSuggestedMaxDeceleration(this IAxisConfig axis, double? velocity = null)
        {
            return axis.MotionProfileType.ConfigValue.Value == MotionProfileType.Default 
                ? (velocity ?? axis.GetSuggestedMaxVelocity()) * 10 
                : 0.1;
        }
        
        public static double GetSuggestedMaxJerk(this IAxisConfig axis, double? velocity = null)
        {
            return axis.MotionProfileType.ConfigValue.Value == MotionProfileType.Default 
                ? (velocity ?? axis.GetSuggestedMaxVelocity()) * 1000 
                : 0.01;
        }
        
        /// <summary>
        /// Always returns 0 and reads nothing from the config.
        /// </summary>
        public static double GetSuggestedMaxJolt(this IAxisConfig axis)
        {
            return 0;
        }
    }
}
