namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Kinematic's transformation settings
    /// </summary>
    public class McKinRef
    {
        /// <summary>
        /// Specify type of the kinematic.
        /// </summary>
        public McKinType KinType { get; set; }

        /// <summary>
        /// Values depends on the which one of the CKINXXX_HEADER structures are used
        /// </summary>
        public double[] KinParameters { get; set; }
    }
}
