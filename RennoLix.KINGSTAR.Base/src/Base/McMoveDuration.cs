namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// This structure holds the acceleration-,decelaration-,and total time of the consequential motion profile
    /// </summary>
    public class McMoveDuration
    {
        /// <summary>
        /// Acceleration time of the complete profile
        /// </summary>
        public double AccelerationTime { get; internal set; }

        /// <summary>
        /// Deceleration time of the complete profile
        /// </summary>
        public double DecelerationTime { get; internal set; }

        /// <summary>
        /// Total time of the complete profile
        /// </summary>
        public double Duration { get; internal set; }
    }
}
