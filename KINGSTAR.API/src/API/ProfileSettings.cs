using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Settings for motion profile.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public struct ProfileSettings
    {
        /// Minimum velocity of motion.
        [DataMember] public double MinimumVelocity;

        /// Maximum velocity of motion.
        [DataMember] public double MaximumVelocity;

        /// <summary>
        /// Acceleration and deceleration are set separately so that ramps can be asymmetric.
        /// </summary>
        [DataMember] public double Acceleration;

        [DataMember] public double Deceleration;

        /// Jerk of acceleration.
        [DataMember] public double AccelerationJerk;

        /// Jerk of deceleration.
        [DataMember] public double DecelerationJerk;

        /// Jerk of jolt(Acceleration <-> Constant velocity).
        [DataMember] public double Jolt;
    }
}
