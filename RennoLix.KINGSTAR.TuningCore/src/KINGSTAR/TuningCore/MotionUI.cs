using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Represents a tuning UI element for motion control. This is connected the UI data with the axis configuration.
    /// </summary>
    public class MotionUI : UiNode
    {
        /// <summary>
        /// Constructor that also needs a parent UI element
        /// </summary>
        public MotionUI(IUiNode parent, IAxisConfig axisConfig)
            : base(parent)
        {
            // The settings are the axis configuration's own objects rather than copies, so edits
            // made here act on the configuration directly.
            MotionProfileType = axisConfig.MotionProfileType;
            MaxVelocity = axisConfig.MotionProfileMaximumVelocity;
            MaxVelocityPid = axisConfig.VelocityPidMaximumOutput;
            MinVelocityPid = axisConfig.VelocityPidMinimumOutput;
            MaxTorquePid = axisConfig.TorquePidMaximumOutput;
            MinTorquePid = axisConfig.TorquePidMinimumOutput;
            MaxAcceleration = axisConfig.MotionProfileAcceleration;
            MaxDeceleration = axisConfig.MotionProfileDeceleration;
            MaxJerk = axisConfig.MotionProfileJerk;
            MaxJolt = axisConfig.MotionProfileJolt;
            MaxPositionLag = axisConfig.MotionProfileMaximumFollowingError;
            // The in-target range is read from the minimum following error of the motion profile,
            // so both names refer to one setting.
            IntargetRange = axisConfig.MotionProfileMinimumFollowingError;

            // Watching every setting lets a change or a diff in any one of them reach this node; a
            // setting left out here would not be reflected in it.
            WatchChildren(MotionProfileType, MaxVelocity, MinVelocityPid, MaxTorquePid,
                MinTorquePid, MaxAcceleration, MaxDeceleration, MaxJerk, MaxJolt, MaxVelocityPid, MaxPositionLag, IntargetRange);
        }

        /// <summary>
        /// Gets the Motion Profile Type setting
        /// </summary>
        public Setting<MotionProfileTypeWrapper> MotionProfileType { get; }
        /// <summary>
        /// Gets the Maximum Velocity setting
        /// </summary>
        public Setting<double> MaxVelocity { get; }
        /// <summary>
        /// Gets the Velocity PID maximum output value
        /// </summary>
        public Setting<double> MaxVelocityPid { get; }
        /// <summary>
        /// Gets the Velocity PID minimum output value
        /// </summary>
        public Setting<double> MinVelocityPid { get; }
        /// <summary>
        /// Gets the Torque PID maximum output value
        /// </summary>
        public Setting<double> MaxTorquePid { get; }
        /// <summary>
        /// Gets the Torque PID minimum output value
        /// </summary>
        public Setting<double> MinTorquePid { get; }
        /// <summary>
        /// Gets the maximum acceleration setting
        /// </summary>
        public Setting<double> MaxAcceleration { get; }
        /// <summary>
        /// Gets the maximum deceleration setting
        /// </summary>
        public Setting<double> MaxDeceleration { get; }
        /// <summary>
        /// Gets the maximum jerk setting
        /// </summary>
        public Setting<double> MaxJerk { get; }
        /// <summary>
        /// Gets the maximum jolt setting
        /// </summary>
        public Setting<double> MaxJolt { get; }
        /// <summary>
        /// Gets the Position Maximum Lag Setting
        /// </summary>
        public Setting<double> MaxPositionLag { get; }
        /// <summary>
        /// Gets the Position Minimum Lag, representing the IN-TARGET Range Setting.
        /// </summary>
        public Setting<double> IntargetRange { get; }
    }
}
