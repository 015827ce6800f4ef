namespace RennoLix.KINGSTAR.API {
    /// <summary>
    /// The state of the axis
    /// </summary>
    public enum AxisState {
        /// <summary>The servo is disconnected</summary>
        stateOffline, 
        /// <summary>The servo has triggered an EtherCAT error</summary>
        stateEthercatError, 
        /// <summary>The servo has triggered motion error</summary>
        stateMotionError, 
        /// <summary>The servo is off (not enabled)</summary>
        stateDisabled, 
        /// <summary>The servo is enabled (motion enabled)</summary>
        stateEnabled, 
        /// <summary>The servo is moving</summary>
        stateMoving
    }

    /// <summary>
    /// CoE state (DS402)
    /// </summary>
    public enum CiA402State {
        /// <summary>Not ready</summary>
        NotReady, 
        /// <summary>Switch on disabled</summary>
        SwitchOnDisabled, 
        /// <summary>Ready toswitch on</summary>
        ReadyToSwitchOn, 
        /// <summary>Switched on</summary>
        SwitchedOn, 
        /// <summary>Enabled</summary>
        OperationEnabled, 
        /// <summary>Quick stop</summary>
        QuickStop, 
        /// <summary>Error</summary>
        Malfunction,
        /// <summary>Not Home</summary>
        NotHome, 
        /// <summary>Homing on going</summary>
        Homing
    }

    /// <summary>
    /// Control mode of the servo amplifier
    /// </summary>
    public enum ControlMode {
        /// <summary>IP mode : Direct velocity</summary>
        DirectVelocity, 
        /// <summary>IV mode : Interpolated velocity</summary>
        InterpolationVelocity, 
        /// <summary>IP mode : Interpolated positions</summary>
        InterpolationPosition,
        /// <summary>IP mode : Interpolated slave positions</summary>
        SlaveInterpolation, 
        /// <summary>Current(TQ) mode : Direct current</summary>
        DirectTorque,  
        /// <summary>PP mode : Direct positions</summary>
        DirectPosition, 
        /// <summary>Current(TQ) mode : Interpolated current</summary>
        InterpolationTorque,
        /// <summary>Velocity mode : Pid interpolated velocity</summary>
        PidVelocity, 
        /// <summary>Current(TQ) mode : Pid interpolated current</summary>
        PidTorque, 
    }

    /// <summary>
    /// Homing mode
    /// </summary>
    public enum HomingMode {
        /// <summary>Sensor latching</summary>
        SensorLatch, 
        /// <summary>Limit sensor oscillations</summary>
        SensorOscillation, 
        /// <summary>Limit sensor single</summary>
        SensorLimit, 
        /// <summary>Slave homing</summary>
        SlaveHoming,
        /// <summary>Home on software position</summary>
        HomingOnPosition
    }

    /// <summary>
    /// Status of the homing
    /// </summary>
    public enum HomingStatus
    {
        /// <summary>
        /// Negative values are the failure outcomes, zero means idle, and positive values mean in
        /// progress or finished, so a sign test separates failure from the rest.
        /// </summary>
        CommandJump = -4,
        MaxError = -3,
        MaxLimit = -2,
        MinLimit = -1,
        /// <summary>
        /// Standby is the only zero value, and it is the value a default-initialised HomingStatus
        /// takes.
        /// </summary>
        Standby = 0,
        Running = 1,
        Aborting = 2,
        /// <summary>
        /// Success is the only positive end state, because Running and Aborting are still in
        /// progress.
        /// </summary>
        Success = 3
    }

    /// <summary>
    /// Direction
    /// </summary>
    public enum Directon
    {
        /// <summary>
        /// The values -1 and 1 can multiply a magnitude directly to give a signed distance or
        /// velocity.
        /// </summary>
        Reverse = -1,
        Forward = 1,
    }

    /// <summary>
    /// Low level link feature
    /// </summary>
    public enum CouplerProtocol {
        /// <summary>EtherCAT device</summary>
        protoEtherCAT = 1, 
        /// <summary>IO-Link port(s) on EK1110</summary>
        protoIoLink, 
        /// <summary>CANopen port on EL6751</summary>
        protoCANopen, 
        /// <summary>EL6695 device</summary>
        protoEl6695Secondary, 
        /// <summary>EL6695 device</summary>
        protoEl6695Primary, 
        /// <summary>ESI file driven EtherCAT device</summary>
        protoEsi
    }   
}
