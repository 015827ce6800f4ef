namespace RennoLix.KINGSTAR.API
{
    /// This defines the format for a CAM to be used with MC_AddCam
    public struct MC_CamTable
    {
        /// The number of points in the CAM. Min=2, Max=3200000.
        public int Length;
        /// Is the master axis absolute or relative? true for Absolute, false for Relative.
        public bool MasterAbsolute;
        /// Is the slave axis absolute or relative? true for Absolute, false for Relative.
        public bool SlaveAbsolute;
        /// Is the planned CAM curve periodic (or wrap-around) or not? true for Periodic,
        /// false for not.
        public bool Periodic;
        /// Specifies the interpolation type between CAM points.
        public MC_CamInterpolationType InterpolationType;
    }
}
