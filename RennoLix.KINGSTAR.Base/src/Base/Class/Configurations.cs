/*
 * Plain data holders with a public get and set on every property and no logic of their own.
 * AxisConfiguration and IoConfiguration describe configured axes and I/O modules, and CamPoint is
 * one point that CamTable.SetTable splits into McCamTable's arrays. Nothing here validates or
 * converts a value, so whatever is assigned, including a null Name or an out-of-range number, is
 * what a reader gets back.
 */
namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// One configured axis: the identity and resolution the project file requests for it (a
    /// subsystem's ConfiguredAxes), and the axis settings the runtime reports back
    /// (IApiInternal.GetAxisConfiguration).
    /// </summary>
    public class AxisConfiguration
    {
        public string Name { get; set; }
        public int Resolution { get; set; }
        /// <summary>
        /// VendorId, ProductCode and RevisionNumber are unsigned, so they cover the full 32-bit
        /// range and can never be negative.
        /// </summary>
        public uint VendorId { get; set; }
        public uint ProductCode { get; set; }
        public uint RevisionNumber { get; set; }
        public ulong TimeStamp { get; set; }
        public double Interpolation { get; set; }
        public int Alias { get; set; }
        public int ControlMode { get; set; }
        public int AvailableModes { get; set; }
        /// <summary>
        /// Each switch group pairs a bool Type with an int Index and Offset and a bool Invert; the
        /// two limit groups add an Enable flag, the home group has none.
        /// </summary>
        public bool HomeSwitchType { get; set; }
        public int HomeSwitchIndex { get; set; }
        public int HomeSwitchOffset { get; set; }
        public bool HomeSwitchInvert { get; set; }
        public bool PositiveLimitSwitchType { get; set; }
        public int PositiveLimitSwitchIndex { get; set; }
        public int PositiveLimitSwitchOffset { get; set; }
        public bool PositiveLimitSwitchInvert { get; set; }
        public bool PositiveLimitSwitchEnable { get; set; }
        public bool NegativeLimitSwitchType { get; set; }
        public int NegativeLimitSwitchIndex { get; set; }
        public int NegativeLimitSwitchOffset { get; set; }
        public bool NegativeLimitSwitchInvert { get; set; }
        public bool NegativeLimitSwitchEnable { get; set; }
        /// <summary>
        /// Each soft limit is a double plus its own enable flag, and the value is kept even while
        /// the flag is false.
        /// </summary>
        public bool PositiveLimitSoftEnable { get; set; }
        public double PositiveLimitSoft { get; set; }
        public double NegativeLimitSoft { get; set; }
        public bool NegativeLimitSoftEnable { get; set; }
        public bool PositionLagMonitoringEnable { get; set; }
        /// <summary>
        /// The count-per-unit values are a separate numerator, denominator and Invert flag, and the
        /// Sec-prefixed trio repeats the same three; no quotient is formed here.
        /// </summary>
        public double CountPerUnitNumerator { get; set; }
        public double CountPerUnitDenominator { get; set; }
        public bool CountPerUnitInvert { get; set; }
        public bool SecCountPerUnitInvert { get; set; }
        public double SecCountPerUnitNumerator { get; set; }
        public double SecCountPerUnitDenominator { get; set; }
        public double PosToVelRatio { get; set; }
        public int TorquePolarityReverse { get; set; }
        public bool RealUnitConversion { get; set; }
        public int MotionProfileType { get; set; }
        public double MinimumFollowingError { get; set; }
        public double MaximumFollowingError { get; set; }
        public double MaximumVelocity { get; set; }
        public double Acceleration { get; set; }
        public double Deceleration { get; set; }
        public double Jerk { get; set; }
        public double Jolt { get; set; }
        public double FeedbackDelay { get; set; }
        /// <summary>
        /// The Velocity and Torque blocks list the same fourteen members in the same order, from KP
        /// to MaximumOutput.
        /// </summary>
        public double VelocityKP { get; set; }
        public double VelocityKI { get; set; }
        public double VelocityKILimitPercent { get; set; }
        public double VelocityKD { get; set; }
        public double VelocityKV { get; set; }
        public double VelocityKAA { get; set; }
        public double VelocityKAD { get; set; }
        public double VelocityKJ { get; set; }
        public double VelocityReducedGainsDelay { get; set; }
        public double VelocityRgFactor { get; set; }
        public bool VelocityKIStoppedOnly { get; set; }
        public bool VelocityKDUseSecondEncoder { get; set; }
        public double VelocityMinimumOutput { get; set; }
        public double VelocityMaximumOutput { get; set; }
        public double TorqueKP { get; set; }
        public double TorqueKI { get; set; }
        public double TorqueKILimitPercent { get; set; }
        public double TorqueKD { get; set; }
        public double TorqueKV { get; set; }
        public double TorqueKAA { get; set; }
        public double TorqueKAD { get; set; }
        public double TorqueKJ { get; set; }
        public double TorqueReducedGainsDelay { get; set; }
        public double TorqueRgFactor { get; set; }
        public bool TorqueKIStoppedOnly { get; set; }
        public bool TorqueKDUseSecondEncoder { get; set; }
        public double TorqueMinimumOutput { get; set; }
        public double TorqueMaximumOutput { get; set; }
        public double SlaveHomeOffset { get; set; }
        public int SlaveHomingMode { get; set; }
        public bool SlaveControlLimit { get; set; }
        /// <summary>
        /// These share their names with the three McOverride factors that Group sends through
        /// SetGroupMotionProfileOverride, but this class passes them nowhere itself.
        /// </summary>
        public double VelocityFactor { get; set; }
        public double AccelerationFactor { get; set; }
        public double JerkFactor { get; set; }
        /// <summary>
        /// ModuloValue is kept whether or not EnableModulo is set.
        /// </summary>
        public double ModuloValue { get; set; }
        public bool EnableModulo { get; set; }
    }

    /// <summary>
    /// One configured I/O module: the identity and process-data lengths (in bits) the project file
    /// requests for it (a subsystem's ConfiguredIoModules).
    /// </summary>
    public class IoConfiguration
    {
        public string Name { get; set; }
        /// <summary>
        /// The lengths are unsigned, so 0 is the smallest value, e.g. a module with no outputs.
        /// </summary>
        public uint InputLength { get; set; }
        public uint OutputLength { get; set; }
        public uint VendorId { get; set; }
        public uint ProductCode { get; set; }
        public uint RevisionNumber { get; set; }
    }

    /// <summary>
    /// One point of a cam table (ICamTable.Points): the master and slave positions and the
    /// point's curve coefficient, as McCamTable carries them in its three arrays.
    /// </summary>
    public class CamPoint
    {
        /// <summary>
        /// SetTable writes a point's three values to the same index of McCamTable's three arrays,
        /// so the array order of the points is the order of the table.
        /// </summary>
        public double MasterPosition { get; set; }
        public double SlavePosition { get; set; }
        public double PointParameter { get; set; }
    }
}
