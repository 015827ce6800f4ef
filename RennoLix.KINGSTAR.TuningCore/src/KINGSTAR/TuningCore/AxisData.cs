/*
 * Plain data records for one axis, which DataGenerator fills from the axis configuration. AxisData
 * extends the common module record with axis-only values and nests four kinds of sub-records:
 * switch settings, an optional switch module reference, one motion profile, and the settings for
 * two PID loops. Every member is a public get/set property, so instances can be built empty and
 * filled member by member. Only SwitchModuleData marks its members as XML attributes.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisData : ModuleData
    {
        public AxisData()
        {
            // DataGenerator overwrites this from the configuration, so ProfilePosition only
            // survives on instances that are constructed but never filled from a config.
            InitialControlMode = McControlMode.ProfilePosition;
        }

        public McControlMode InitialControlMode { get;   set; }
        public uint Resolution { get;   set; }
        public Base.Class.UnitConversion Unit { get;   set; }
        public Base.Class.UnitConversion SecondEncoder { get;   set; }
        public bool UnitConversion { get;   set; }
        public double PosToVelRatio { get;   set; }
        public bool TorqueReverse { get;   set; }
        public bool EnableModulo { get;   set; }
        public double ModuloValue { get;   set; }
        public bool EnableNegativeSoftLimit { get;   set; }
        public bool EnablePositiveSoftLimit { get;   set; }
        /// <summary>
        /// NegativeLimit, PositiveLimit and HomeSwitch are all built by the same toSwitchData
        /// conversion, so they share one shape and one null rule for Module.
        /// </summary>
        public SwitchData NegativeLimit { get;   set; }
        public double NegativeSoftLimit { get;   set; }
        public SwitchData PositiveLimit { get;   set; }
        public double PositiveSoftLimit { get;   set; }
        public SwitchData HomeSwitch { get;   set; }
        public MotionProfileData MotionProfile { get;   set; }
        public double FeedbackDelay { get;   set; }
        public PidData TorquePid { get;   set; }
        public PidData VelocityPid { get;   set; }
        public int SlaveHomingMode { get;   set; }
        public double SlaveHomeOffset { get;   set; }
        public bool SaveAndRestoreActualPositionOffset { get;   set; }
        public double ActualPositionOffsetForRestore { get;   set; }
    }

    public class SwitchData
    {
        public int BitOffset { get;   set; }
        public bool Enabled { get;   set; }
        public bool Invert { get;   set; }
        /// <summary>
        /// Left null when the source switch config reports that no module setting exists; when it
        /// is null, a reader cannot get Index or ModuleType for this switch.
        /// </summary>
        public SwitchModuleData Module { get;   set; }
    }

    public class SwitchModuleData
    {
        [System.Xml.Serialization.XmlAttribute]
        public int Index { get;   set; }
        [System.Xml.Serialization.XmlAttribute]
        public ModuleType ModuleType { get;   set; }
    }

    public class MotionProfileData
    {
        public double Acceleration { get;   set; }
        public double Deceleration { get;   set; }
        public double Jerk { get;   set; }
        public double Jolt { get;   set; }
        public double MaximumVelocity { get;   set; }

        public McProfileType ProfileType { get;   set; }

        /// <summary>
        /// MinimumFollowingError and MaximumFollowingError come from separate axis-level settings
        /// that are passed into toMotionProfileData, not from the motion profile fields themselves.
        /// </summary>
        public double MinimumFollowingError { get;   set; }
        public double MaximumFollowingError { get;   set; }
    }


    public class PidData
    {
        public double KAA { get;   set; }
        public double KAD { get;   set; }
        public double KD { get;   set; }
        public bool KDUseSecondEncoder { get;   set; }
        public double KILimitPercent { get;   set; }
        public double KI { get;   set; }
        public bool KIStoppedOnly { get;   set; }
        public double KJ { get;   set; }
        /// <summary>
        /// MaximumOutput and MinimumOutput come from axis-level settings (for example
        /// TorquePidMaximumOutput), not from the PID config, so one PidData merges two sources.
        /// </summary>
        public double MaximumOutput { get;   set; }
        public double MinimumOutput { get;   set; }
        public double KP { get;   set; }
        public double ReducedGainsDelay { get;   set; }
        public double RgFactor { get;   set; }
        public double KV { get;   set; }
    }
}
