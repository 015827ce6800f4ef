namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// This structure holds the detail of the axis interface signal that will be used to trigger touch probe
    /// </summary>
    public class McProbeTrigger
    {
        /// <summary>
        /// Touch probe 1 or 2
        /// </summary>
        public int TouchProbeId { get; set; }

        /// <summary>
        /// Software probe
        /// </summary>
        public bool Software { get; set; }

        /// <summary>
        /// Use rising or falling edge of signal
        /// </summary>
        public bool Edge { get; set; }

        /// <summary>
        /// Use axis's index pulse signal
        /// </summary>
        public bool IndexPulse { get; set; }

        /// <summary>
        /// Use axis's switch signal
        /// </summary>
        public bool AxisSwitch { get; set; }

        /// <summary>
        /// Index of the register to get the value of the digital input bit
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        ///  Offset of the relevant bit in the register
        /// </summary>
        public int Offset { get; set; }
    }
}
