namespace RennoLix.KINGSTAR.API
{
    /// This defines a digital CAM track to be used with MC_AssignDigitalCamSwitch
    public struct MC_Track
    {
        /// <summary>
        /// Compensations and hysteresis use the position units of the track.
        /// </summary>
        public double OnCompensation;
        public double OffCompensation;
        public double Hysteresis;
    }
}
