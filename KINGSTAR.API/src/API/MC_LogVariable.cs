namespace RennoLix.KINGSTAR.API
{
    /// The MC_LogVariable specifies the variable to log.
    public enum MC_LogVariable
    {
        /// The actual position value.
        logActualPosition = 1,
        /// The actual velocity value.
        logActualVelocity = 2,
        /// The actual torque value.
        logActualTorque = 3,
        /// Ill-defined. Do not use this value! Actual value of the motor current.
        logActualCurrent = 4,
        /// Following error value.
        logFollowingError = 5,
        /// Works only with CAS device(Coordinated motion with a TBird card). The internal
        /// position for CAS device.
        logInternalPosition = 6,
        /// Works only with CAS device(Coordinated motion with a TBird card). The command
        /// position for CAS device.
        logCommandPosition = 7,
        /// Works only with CAS device(Coordinated motion with a TBird card). The command
        /// velocity for CAS device.
        logCommandVelocity = 8,
        /// Works only with CAS device(Coordinated motion with a TBird card). The command
        /// torque for CAS device.
        logCommandTorque = 9,
        /// Works only with CAS device(Coordinated motion with a TBird card). The command
        /// acceleration for CAS device.
        logCommandAcceleration = 10,
        /// Works only with CAS device(Coordinated motion with a TBird card). The command
        /// jerk for CAS device.
        logCommandJerk = 11,
        /// The value of digital IO inputs.
        logDigitalInputs = 12,
        /// The value of digital IO outputs.
        logDigitalOutputs = 13
    }
}
