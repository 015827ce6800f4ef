using RennoLix.KINGSTAR.Base;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents controller settings for automatic continuous temporary movement along defined acceleration and deceleration profiles
    /// </summary>
    public class PidData
    {
        /// <summary>
        /// Acceleration control loop gain
        /// </summary>
        public double KAA { get; set; }

        /// <summary>
        /// Deceleration control loop gain
        /// </summary>
        public double KAD { get; set; }

        /// <summary>
        /// The derivative control loop gain
        /// </summary>
        public double KD { get; set; }

        /// <summary>
        /// Specify to use secondary encoder for derivative control loop
        /// </summary>
        public bool KDUseSecondEncoder { get; set; }

        /// <summary>
        /// Integral windup percentage
        /// </summary>
        public double KILimitPercent { get; set; }

        /// <summary>
        /// The integral control loop gain
        /// </summary>
        public double KI { get; set; }

        /// <summary>
        /// Specify to synchronize the time of the derivative with the time when axis satisfy the stopping condition
        /// </summary>
        public bool KIStoppedOnly { get; set; }

        /// <summary>
        /// Velocity control loop gain
        /// </summary>
        public double KJ { get; set; }

        /// <summary>
        /// Maximum output value of the controller
        /// </summary>
        public double MaximumOutput { get; set; }

        /// <summary>
        /// Minimum output value of the controller
        /// </summary>
        public double MinimumOutput { get; set; }

        /// <summary>
        /// The proportional feedback loop gain
        /// </summary>
        public double KP { get; set; }

        /// <summary>
        /// Used to determine which position control loop is active
        /// </summary>
        public double ReducedGainsDelay { get; set; }

        /// <summary>
        /// Specify the scaling factor for PID controller when axis motion is completed
        /// </summary>
        public double RgFactor { get; set; }

        /// <summary>
        /// The feed-forward control loop gain
        /// </summary>
        public double KV { get; set; }
    }
}
