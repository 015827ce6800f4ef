namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Zero selects the commanded value, so a default-initialised field reads commanded rather than
    /// measured position.
    /// </summary>
    public enum MC_Source
    {
        /// This specifies the commanded position of the axis, which is the desired position given
        /// directly to the motor.
        mcCommandedValue = 0,
        /// This specifies the next setpoint of the axis. It is the desired next position of the
        /// axis, the motion planner using this information to adapt the axis to the commanded
        /// motion being executed.
        mcSetValue = 1,
        /// This specifies the actual position value as it has been measured by the feedback
        /// device.
        mcActualValue = 2
    }
}
