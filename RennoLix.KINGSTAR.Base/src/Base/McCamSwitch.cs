namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// This structure contains cam switch configuration
    /// </summary>
    public class McCamSwitch
    {
        /// <summary>
        /// Track number where the cam switch should be assigned
        /// </summary>
        public int TrackNumber { get; set; }

        /// <summary>
        /// When axis enters to the range defined in this parameter range the cam switch will be active 
        /// </summary>
        public double FirstOnPosition { get; set; }

        /// <summary>
        /// When axis exits from the range defined in this parameter range the cam switch will be deactivate
        /// </summary>
        public double LastOnPosition { get; set; }

        /// <summary>
        /// Axis motion direction to check before to activate cam switch
        /// </summary>
        public int AxisDirection { get; set; }

        /// <summary>
        /// Cam switch turn on mode e.g. vel, dec, acc, track etc.
        /// </summary>
        public int CamSwitchMode { get; set; }

        /// <summary>
        /// Defines the delay time in ms before to deactivate after the axis satisfy the exit condition
        /// </summary>
        public double Duration { get; set; }
    }
}
