namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// This structure contains the track switch settings
    /// </summary>
    public class McTrack
    {
        /// <summary>
        /// Cam switch movement switch on advancement
        /// </summary>
        public double OnCompensation { get; set; }

        /// <summary>
        /// Cam switch movement switch off advancement
        /// </summary>
        public double OffCompensation { get; set; }

        /// <summary>
        /// Defines a hysteresis area around the switch-on and switch-off position
        /// </summary>
        public double Hysteresis { get; set; }
    }
}
