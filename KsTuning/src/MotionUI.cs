/*
 * Exposes the axis's motion limits as one UI section. These are the profile type, the velocity
 * bounds, acceleration and deceleration, jerk and jolt, the PID output limits, the maximum
 * position lag and the in-target range. Each setting is taken from the axis config as it stands
 * and registered as a watched child. The section adds no logic of its own beyond grouping.
 */
namespace KsTuning
{
    public class MotionUI : UiNode
    {
        #region Constructors and Destructor

        public MotionUI(UiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            MotionProfileType = axisConfig.MotionProfileType;
            MaxVelocity = axisConfig.MaxVelocity;
            MinVelocity = axisConfig.MinVelocity;
            MaxTorquePid = axisConfig.MaxTorquePid;
            MaxAcceleration = axisConfig.MaxAcceleration;
            MaxDeceleration = axisConfig.MaxDeceleration;
            MaxJerk = axisConfig.MaxJerk;
            MaxJolt = axisConfig.MaxJolt;
            MaxVelocityPid = axisConfig.MaxVelocityPid;
            MaxPositionLag = axisConfig.MaxPositionLag;
            IntargetRange = axisConfig.IntargetRange;

            // All eleven motion settings are watched. A setting added above without also being
            // listed here would not be watched by this node.
            WatchChildren(MotionProfileType,
                    MaxVelocity,
                    MinVelocity,
                    MaxTorquePid,
                    MaxAcceleration,
                    MaxDeceleration,
                    MaxJerk,
                    MaxJolt,
                    MaxVelocityPid,
                    MaxPositionLag,
                    IntargetRange);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        /// <summary>
        /// The profile type is held through a wrapper type rather than a raw value, as the homing
        /// mode and direction are in HomingUI.
        /// </summary>
        public Setting<MotionProfileTypeWrapper> MotionProfileType { get; }

        public Setting<double> MaxVelocity { get; }

        public Setting<double> MinVelocity { get; }

        public Setting<double> MaxTorquePid { get; }

        public Setting<double> MaxAcceleration { get; }

        public Setting<double> MaxDeceleration { get; }

        public Setting<double> MaxJerk { get; }

        public Setting<double> MaxJolt { get; }

        public Setting<double> MaxVelocityPid { get; }

        public Setting<double> MaxPositionLag { get; }

        public Setting<double> IntargetRange { get; }

        #endregion Public Properties
    }
}
