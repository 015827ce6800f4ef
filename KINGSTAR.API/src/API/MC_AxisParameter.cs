namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Parameter numbers are part of the external interface; values 1 to 17 and 1001 upward are
    /// separate ranges, so a new member needs a fresh number and existing numbers must never be
    /// reused or renumbered.
    /// </summary>
    public enum MC_AxisParameter
    {
        /// We kept this item for backward compatibility
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcCommandedPosition = 1,
        /// <summary>
        /// Soft limit positions are in the same units as the commanded position and take effect
        /// only while the matching enable parameter is set.
        /// </summary>
        mcSoftLimitPositive = 2,
        mcSoftLimitNegative = 3,
        mcEnableLimitPositive = 4,
        mcEnableLimitNegative = 5,
        /// <summary>
        /// Lag monitoring compares against mcMaxPositionLag, so that limit must be set to a
        /// sensible value before enabling it.
        /// </summary>
        mcEnablePosLagMonitoring = 6,
        mcMaxPositionLag = 7,
        /// <summary>
        /// System maxima bound what the application maxima may be set to; keep each application
        /// value at or below its system counterpart.
        /// </summary>
        mcMaxVelocitySystem = 8,
        mcMaxVelocityApplication = 9,
        mcActualVelocity = 10,
        mcCommandedVelocity = 11,
        mcMaxAccelerationSystem = 12,
        mcMaxAccelerationApplication = 13,
        mcMaxDecelerationSystem = 14,
        mcMaxDecelerationApplication = 15,
        mcMaxJerkSystem = 16,
        mcMaxJerkApplication = 17,
        /// <summary>
        /// Vendor-specific parameters start at 1001 so they never collide with the lower standard
        /// range.
        /// </summary>
        mcInterpolationTime = 1001,
        mcControlMode = 1002,
        mcMotionProfileType = 1003,
        /// Homing mode
        [BackwardCompatibleSince(2011, 10, 5, 5205)]
        mcHomingMode = 1004,
        /// Specifies the module type of the axis home sensor indicating whether it is a local,
        /// digital I/O or slave device
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcHomeSensorModuleType = 1005,
        /// Specifies the channel of the axis home sensor within the specified module
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcHomeSensorModuleIndex = 1006,
        /// Specifies the number of DigitalIO master position counts between the home sensor
        /// switching and the actual axis home position
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcHomeSensorOffset = 1007,
        /// Inverts the logic of the axis home sensor digital input
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcInvertHomeSensor = 1008,
        /// Minimal velocity while homing
        mcMinHomingVelocity = 1009,
        /// Maximal velocity while homing
        mcMaxHomingVelocity = 1010,
        /// Acceleration between min and max velocity during homing
        mcHomingAcceleration = 1011,
        /// Deceleration between max and min velocity during homing and from min velocity to
        /// standstill when approaching the axis home position
        mcHomingDeceleration = 1012,
        /// Specifies the module type of the positive sensor limit indicating whether it is a
        /// local, digital I/O or slave device
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcSensorLimitPosModuleType = 1013,
        /// Specifies the channel of the positive sensor limit within the specified module
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcSensorLimitPosModuleIndex = 1014,
        /// Specifies the number of DigitalIO master position counts between the limit switching
        /// and the actual axis limit position
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcSensorLimitPosOffset = 1015,
        /// Inverts the logic of the positive sensor limit digital input
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcInvertSensorLimitPos = 1016,
        /// [False] 'DigitalIO' regardless in the I/O configuration - [True] 'DigitalIO' if enabled
        /// in the I/O configuration
        mcEnableSensorLimitPos = 1017,
        /// Specifies the module type of the negative sensor limit indicating whether it is a
        /// local, digital I/O or slave device
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcSensorLimitNegModuleType = 1018,
        /// Specifies the channel of the negative sensor limit within the specified module
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcSensorLimitNegModuleIndex = 1019,
        /// Specifies the number of DigitalIO master position counts between the limit switching
        /// and the actual axis limit position
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcSensorLimitNegOffset = 1020,
        /// Inverts the logic of the negative sensor limit digital input
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcInvertSensorLimitNeg = 1021,
        /// [False] 'DigitalIO' regardless in the I/O configuration - [True] 'DigitalIO' if enabled
        /// in the I/O configuration
        mcEnableSensorLimitNeg = 1022,
        /// Specifies the numerator part of the scaling that needs to be performed from DigitalIO
        /// master position counts to the real position implemented by the user
        /// scaling = numerator / denominator
        mcCountPerUnitNumerator = 1023,
        /// Specifies the denominator part of the scaling that needs to be performed from DigitalIO
        /// master position counts to the real position implemented by the user
        mcCountPerUnitDenominator = 1024,
        /// Specifies wether or not to reverse the axis positive direction: This can be useful
        /// when the actual axis has the negative direction as the user chosen positive direction.
        /// Set this value to [True] to reverse it.
        [BackwardCompatibleSince(2020, 12, 25, 5821)]
        mcCountPerUnitReverse = 1025,
        /// Specifies wether or not to reverse the axis positive torque direction: This can be
        /// useful when the servo of an axis has its positive torque direction as the user chosen
        /// negative direction. Set this value to [True] to reverse it.
        [BackwardCompatibleSince(2020, 12, 25, 5821)]
        mcTorquePolarityReverse = 1026,
        /// Specifies the conversion of position, velocity, acceleration and deceleration into real
        /// units
        [BackwardCompatibleSince(2011, 10, 5, 5205)]
        mcRealUnitConversion = 1027,
        /// Minimal Velocity / Minimum running velocity while moving
        mcMinVelocitySystem = 1028,
        /// <summary>
        /// Minimum and actual position lag sit next to the maximum lag; the actual value is a
        /// reading rather than a setting.
        /// </summary>
        mcMinPositionLag = 1029,
        mcActualPositionLag = 1030,
        /// This parameter specifies in which direction the axis moves when starting a home
        /// operation [MC_Direction]
        mcHomingDirection = 1031,
        /// This parameter specifies an offset for the axis after passing the Home Sensor and
        /// detecting the Home Pulse
        mcSlaveHomeOffset = 1032,
        /// This parameter specifies if the Home Pulse should be used right after the Home
        /// Sensor comes active (mcSlaveHomingModeFirstPassingPulse) or if the first Home
        /// Pulse after first and second Edge (rising and falling) of the Home Sensor should
        /// be used. [TRUE]: used mcSlaveHomingModeFirstPassingPulse
        /// [FALSE]: mcSlaveHomingModeSecondPassingPulse
        mcSlaveHomingMode = 1033,
        /// This parameter specifies the amount of position that a slave device should
        /// additionally be regulated to the target position it is commanded to go
        mcSlaveControlLimit = 1034,
        /// <summary>
        /// The ChowLevel attribute marks this member with a level of 700; other members without it
        /// keep the default.
        /// </summary>
        [ChowLevel(700)] mcCancelHome = 1035,
        /// This parameter specifies the amount of periods to delay the positions to/from slave
        /// devices. 0/1/2: No/One/Two cycle periods delay
        mcFeedbackDelay = 1036,
        /// Position Proportional Gain
        mcKp = 1037,
        /// Position Integral Gain
        mcKi = 1038,
        /// <summary>
        /// Integral limit as a percentage, paired with the Ki gain above it.
        /// </summary>
        mcKiLimitPercent = 1039,
        /// Position Derivative Gain
        mcKd = 1040,
        /// Velocity Gain
        mcKv = 1041,
        /// Acceleration Gain
        mcKaa = 1042,
        /// Deceleration Gain
        mcKad = 1043,
        /// Jerk Gain
        [BackwardCompatibleSince(2011, 7, 27, 5201)]
        mcKj = 1044,
        /// Period in cycle for relaxed gain during a halt - [0~10000000]
        [BackwardCompatibleSince(2011, 7, 27, 5201)]
        mcReducedGainsDelay = 1045,
        /// (0~1); 1 for not effective; 0 for maximum
        mcRgFactor = 1046,
        /// This specifies whether the Ki gain acts only when the motion status [MC_AxisStatus] is mcStandStill
        mcKiStoppedOnly = 1047,
        /// This specifies whether the internal planned positions are used while regulating the position
        [BackwardCompatibleSince(2011, 7, 27, 5201)]
        mcKdUseInternalPos = 1048,
        /// Position to Velocity Ratio
        [BackwardCompatibleSince(2011, 7, 27, 5201)]
        mcPosToVelRatio = 1049,
        /// <summary>
        /// Both power-on members carry the same compatibility date and a ChowLevel of 600, so they
        /// should be handled as a pair.
        /// </summary>
        [BackwardCompatibleSince(2016, 3, 18, 5566), ChowLevel(600)]
        mcPowerOnPositive = 1050,
        [BackwardCompatibleSince(2016, 3, 18, 5566), ChowLevel(600)]
        mcPowerOnNegative = 1051
    }
}
