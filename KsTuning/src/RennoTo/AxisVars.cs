/*
 * String keys for per-axis settings, one public constant per setting, each value spelled exactly
 * like its field name. The class holds no state or logic. Its constants fall into these groups:
 * soft and sensor limits, homing, slave options, motion limits, count-per-unit scaling, two
 * parallel gain sets and device identity. The values are plain text, so changing one changes the
 * text wherever the constant is used. Renaming a field alone leaves that text as it was.
 */
namespace KsTuning.RennoTo
{
    public class AxisVars
    {
        /// <summary>
        /// Soft limits come as Positive and Negative twins, both for the limit value and for its
        /// enable flag.
        /// </summary>
        public const string SoftLimitPositive = "SoftLimitPositive";
        public const string SoftLimitNegative = "SoftLimitNegative";
        public const string EnableSoftLimitPositive = "EnableSoftLimitPositive";
        public const string EnableSoftLimitNegative = "EnableSoftLimitNegative";
        public const string EnablePosLagMonitoring = "EnablePosLagMonitoring";
        /// <summary>
        /// Negative and positive sensor limits each use the same five keys: module type, module
        /// index, offset, invert and enable.
        /// </summary>
        public const string SensorLimitNegModuleType = "SensorLimitNegModuleType";
        public const string SensorLimitNegModuleIndex = "SensorLimitNegModuleIndex";
        public const string SensorLimitNegOffset = "SensorLimitNegOffset";
        public const string InvertSensorLimitNeg = "InvertSensorLimitNeg";
        public const string EnableSensorLimitNeg = "EnableSensorLimitNeg";
        public const string SensorLimitPosModuleType = "SensorLimitPosModuleType";
        public const string SensorLimitPosModuleIndex = "SensorLimitPosModuleIndex";
        public const string SensorLimitPosOffset = "SensorLimitPosOffset";
        public const string InvertSensorLimitPos = "InvertSensorLimitPos";
        public const string EnableSensorLimitPos = "EnableSensorLimitPos";
        /// <summary>
        /// Home sensor keys mirror the limit sensors' module type, index, offset and invert but
        /// have no enable key; the homing profile keys follow.
        /// </summary>
        public const string HomeSensorModuleType = "HomeSensorModuleType";
        public const string HomeSensorModuleIndex = "HomeSensorModuleIndex";
        public const string HomeSensorOffset = "HomeSensorOffset";
        public const string InvertHomeSensor = "InvertHomeSensor";
        public const string HomingMode = "HomingMode";
        public const string MinHomingVelocity = "MinHomingVelocity";
        public const string MaxHomingVelocity = "MaxHomingVelocity";
        public const string HomingAcceleration = "HomingAcceleration";
        public const string HomingDeceleration = "HomingDeceleration";
        public const string HomingDirection = "HomingDirection";
        /// <summary>
        /// Slave-specific settings for homing offset, homing mode and control limit.
        /// </summary>
        public const string SlaveHomeOffset = "SlaveHomeOffset";
        public const string SlaveHomingMode = "SlaveHomingMode";
        public const string SlaveControlLimit = "SlaveControlLimit";
        public const string MotionProfileType = "MotionProfileType";
        public const string TorMaximumOutput = "TorMaximumOutput";
        /// <summary>
        /// Velocity has a system minimum and maximum plus a separate application maximum;
        /// acceleration, deceleration, jerk and jolt each have only a maximum.
        /// </summary>
        public const string MinVelocitySystem = "MinVelocitySystem";
        public const string MaxVelocitySystem = "MaxVelocitySystem";
        public const string MaxVelocityApplication = "MaxVelocityApplication";
        public const string MaxAcceleration = "MaxAcceleration";
        public const string MaxDeceleration = "MaxDeceleration";
        public const string MaxJerk = "MaxJerk";
        public const string MaxJolt = "MaxJolt";
        public const string InterpolationTime = "InterpolationTime";
        public const string ControlMode = "ControlMode";
        /// <summary>
        /// Position-lag bounds, paired with the EnablePosLagMonitoring flag above.
        /// </summary>
        public const string MaxPositionLag = "MaxPositionLag";
        public const string MinPositionLag = "MinPositionLag";
        public const string RealUnitConversion = "RealUnitConversion";
        /// <summary>
        /// Two count-per-unit sets, plain and Extra, each a numerator, denominator and reverse
        /// flag; TorquePolarityReverse sits between them but belongs to neither set by name.
        /// </summary>
        public const string CountPerUnitNumerator = "CountPerUnitNumerator";
        public const string CountPerUnitDenominator = "CountPerUnitDenominator";
        public const string CountPerUnitReverse = "CountPerUnitReverse";
        public const string TorquePolarityReverse = "TorquePolarityReverse";
        public const string ExtraCountPerUnitNumerator = "ExtraCountPerUnitNumerator";
        public const string ExtraCountPerUnitDenominator = "ExtraCountPerUnitDenominator";
        public const string ExtraCountPerUnitReverse = "ExtraCountPerUnitReverse";
        public const string PosToVelRatio = "PosToVelRatio";
        /// <summary>
        /// Velocity gain set; the torque set starting at TorFeedbackDelay repeats the same thirteen
        /// suffixes in the same order, from FeedbackDelay through KdUseInternalPos.
        /// </summary>
        public const string VelFeedbackDelay = "VelFeedbackDelay";
        public const string VelKp = "VelKp";
        public const string VelKi = "VelKi";
        public const string VelKiLimitPercent = "VelKiLimitPercent";
        public const string VelKd = "VelKd";
        public const string VelKv = "VelKv";
        public const string VelKaa = "VelKaa";
        public const string VelKad = "VelKad";
        public const string VelKj = "VelKj";
        public const string VelReducedGainsDelay = "VelReducedGainsDelay";
        public const string VelRgFactor = "VelRgFactor";
        public const string VelKiStoppedOnly = "VelKiStoppedOnly";
        public const string VelKdUseInternalPos = "VelKdUseInternalPos";
        public const string TorFeedbackDelay = "TorFeedbackDelay";
        public const string TorKp = "TorKp";
        public const string TorKi = "TorKi";
        public const string TorKiLimitPercent = "TorKiLimitPercent";
        public const string TorKd = "TorKd";
        public const string TorKv = "TorKv";
        public const string TorKaa = "TorKaa";
        public const string TorKad = "TorKad";
        public const string TorKj = "TorKj";
        public const string TorReducedGainsDelay = "TorReducedGainsDelay";
        public const string TorRgFactor = "TorRgFactor";
        public const string TorKiStoppedOnly = "TorKiStoppedOnly";
        public const string TorKdUseInternalPos = "TorKdUseInternalPos";
        /// <summary>
        /// Identity keys: the user-facing custom name plus device name, vendor, product, revision,
        /// serial number and EtherCAT alias.
        /// </summary>
        public const string CustomName = "CustomName";
        public const string DeviceName = "DeviceName";
        public const string VendorId = "VendorId";
        public const string ProductCode = "ProductCode";
        public const string RevisionNumber = "RevisionNumber";
        public const string SerialNumber = "SerialNumber";
        public const string EthercatAlias = "EthercatAlias";
    }
}
