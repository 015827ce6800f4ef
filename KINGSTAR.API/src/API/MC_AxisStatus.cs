namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Values are fixed integers exchanged with the motion layer; zero is the error/stop state, so
    /// a default-initialised field reads as mcErrorStop.
    /// </summary>
    public enum MC_AxisStatus
    {
        /// Error or stopping is in progress
        mcErrorStop = 0,
        /// Not powered
        mcDisabled = 1,
        /// Stationary
        mcStandStill = 2,
        /// Decelerating motion in progress
        mcStopping = 3,
        /// Homing
        mcHoming = 4,
        /// Discrete motion in progress
        mcDiscreteMotion = 5,
        /// Continuous motion in progress
        mcContinuousMotion = 6,
        /// Synchronized motion in progress
        mcSynchronizedMotion = 7
    }
}
