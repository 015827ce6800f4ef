namespace RennoLix.KINGSTAR.API
{
    /// This defines a CAM switch to be used with MC_AssignCamSwitch.
    public struct MC_CamSwitch
    {
        /// <summary>
        /// Field order and types make up the layout handed to MC_AssignCamSwitch, so keep them
        /// unchanged.
        /// </summary>
        public int TrackNumber;
        public double FirstOnPosition;
        public double LastOnPosition;
        public int AxisDirection;
        public int CamSwitchMode;
        public double Duration;
    }
}
