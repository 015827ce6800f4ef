using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents an axis
    /// </summary>
    public class AxisData : ModuleData
    {
        /// <summary>
        /// Value of the external resolver when rotary encoder or resolver is connected as factor group
        /// </summary>
        public uint Resolution { get; set; }

        /// <summary>
        /// Specify how KINGSTAR software interprets axis feedback signals
        /// </summary>
        public UnitConversion Unit { get; set; }

        /// <summary>
        /// Specify how KINGSTAR software interprets secondary encoder axis feedback signals
        /// </summary>
        public UnitConversion SecondEncoder { get; set; }

        /// <summary>
        /// Specify to enable unit conversion
        /// </summary>
        public bool UnitConversion { get; set; }

        /// <summary>
        /// Convert position value to velocity value in order to represent it by custom display units
        /// </summary>
        public double PosToVelRatio { get; set; }

        /// <summary>
        /// Specify to disable unit conversion torque calculation
        /// </summary>
        public bool TorqueReverse { get; set; }

        /// <summary>
        /// Specifies initial control mode of the axis
        /// </summary>
        public McControlMode InitialControlMode { get; set; } = McControlMode.modeDirectPos;
        
        /// <summary>
        /// Enable modulo mode
        /// </summary>
        public bool EnableModulo { get; set; }

        /// <summary>
        /// Sets the modulo value
        /// </summary>
        public double ModuloValue { get; set; }

        /// <summary>
        /// Enable negative software limit
        /// </summary>
        public bool EnableNegativeSoftLimit { get; set; }

        /// <summary>
        /// Enable positive software limit
        /// </summary>
        public bool EnablePositiveSoftLimit { get; set; }

        /// <summary>
        /// Specify negative limit assignment and settings
        /// </summary>
        public SwitchData NegativeLimit { get; set; }

        /// <summary>
        /// Sets the negative limit position
        /// </summary>
        public double NegativeSoftLimit { get; set; }

        /// <summary>
        /// Specify positive limit assignment and settings
        /// </summary>
        public SwitchData PositiveLimit { get; set; }

        /// <summary>
        /// Sets the positive limit position
        /// </summary>
        public double PositiveSoftLimit { get; set; }

        /// <summary>
        /// Specify home switch assignment and settings
        /// </summary>
        public SwitchData HomeSwitch { get; set; }

        /// <summary>
        /// Motion profile settings
        /// </summary>
        public MotionProfileData MotionProfile { get; set; }

        /// <summary>
        /// Feedback signal delay. It is equal to 1 communication cycle
        /// </summary>
        public double FeedbackDelay { get; set; }

        /// <summary>
        /// Torque controller settings
        /// </summary>
        public PidData TorquePid { get; set; }

        /// <summary>
        /// Velocity controller settings
        /// </summary>
        public PidData VelocityPid { get; set; }

        /// <summary>
        /// EoE attribute
        /// </summary>
        public int SlaveHomingMode { get; set; }

        /// <summary>
        /// EoE attribute
        /// </summary>
        public double SlaveHomeOffset { get; set; }

        /// <summary>
        /// Save the actual position offset on disconnect and restore it on connect
        /// </summary>
        public bool SaveAndRestoreActualPositionOffset { get; set; }

        /// <summary>
        /// Actual position offset to restore
        /// </summary>
        public double ActualPositionOffsetForRestore { get; set; }
    }
}
