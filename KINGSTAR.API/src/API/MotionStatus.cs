using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Stop reasons.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public enum MotionStatus
    {
        /// This typically means some motion command was specified incorrectly
        [BackwardCompatibleSince(2014, 5, 26, 5471), Level(LogLevel.Warning), EnumMember]
        CommandJump = -4,
        /// The absolute position error limit was exceeded
        [Level(LogLevel.Error), EnumMember] MaxError = -3,
        /// Positive hardware limit detected
        [Level(LogLevel.Warning), EnumMember] MaxLimit = -2,
        /// Negative hardware limit detected
        [Level(LogLevel.Warning), EnumMember] MinLimit = -1,
        /// Axis is now stopped
        [EnumMember] Stopped = 0,
        /// Axis is accelerating
        [EnumMember] Accelerating = 1,
        /// <summary>
        /// Negative values are stop reasons and non-negative values are motion states; checking for
        /// a value below zero detects a fault stop.
        /// </summary>
        [EnumMember] Decelerating = 2,
        [EnumMember] Moving = 3,
        /// Axis is Homing
        [EnumMember] Homing = 4,
    }
}
