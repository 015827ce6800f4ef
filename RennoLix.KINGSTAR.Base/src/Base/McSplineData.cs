namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Holds all the required data for the spline path
    /// </summary>
    public class McSplineData
    {
        /// <summary>
        /// Array of position values that are used to find a new position of the cubic spline 
        /// </summary>
        public double[] Point { get; set; }

        /// <summary>
        /// Array of position values that allows to interrupt cubic spline movement to do axis breaking or to compensate disturbance
        /// </summary>
        public double[] AuxParam { get; set; }

        /// <summary>
        /// Sets the velocity source of an axis at a spline node point
        /// </summary>
        public double Velocity { get; set; }

        /// <summary>
        /// Sets the acceleration source of an axis at a spline node point
        /// </summary>
        public double Acceleration { get; set; }

        /// <summary>
        /// Sets the deceleration source of an axis at a spline node point
        /// </summary>
        public double Deceleration { get; set; }

        /// <summary>
        /// Sets the jerk source of an axis at a spline node point
        /// </summary>
        public double Jerk { get; set; }
    }
}
