namespace RennoLix.KINGSTAR.API
{
    /// The MC_LogTriggerType specifies if the logging is immediately or if a TriggerLevel
    /// is used.
    public enum MC_LogTriggerType
    {
        /// The MC_Trigger mathod starts the logging immediately
        logImmediately = 1,
        /// Start logging if Triggervalue > Triggerlevel
        logAboveLimit = 2,
        /// Start logging if Triggervalue < Triggerlevel
        logBelowLimit = 3,
        /// Start logging if Triggervalue > Absolute value of Triggerlevel
        logAboveAbs = 4,
        /// Start logging if Triggervalue < Absolute value of Triggerlevel
        logBelowAbs = 5
    }
}
