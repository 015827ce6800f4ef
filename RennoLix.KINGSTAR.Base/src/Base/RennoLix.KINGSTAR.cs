// The motion layer's enums that the API exchanges with the runtime (axis and group parameters, buffer, cam, circle,
// control, homing, trigger and transition modes, ...) and the module, safety and SoE codes.
namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Members form two numbered bands, 1–17 and 1001–1086, with nothing in between. C# still lets
    /// any int be cast in, so (McAxisParameter)18 is a legal value that matches no member and
    /// prints as "18". default(McAxisParameter) is 0, which is no member either.
    /// </summary>
    public enum McAxisParameter
    {
        mcCommandedPosition = 1,
        mcSoftLimitPositive = 2,
        mcSoftLimitNegative = 3,
        mcEnableLimitPositive = 4,
        mcEnableLimitNegative = 5,
        mcEnablePosLagMonitoring = 6,
        mcMaxPositionLag = 7,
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
        /// Several names in this band sit close to first-band names but are separate values, e.g.
        /// mcSoftwareLimitPositive 1017 beside mcSoftLimitPositive 2, and
        /// mcEnableSoftwareLimitPositive 1021 beside mcEnableLimitPositive 4; picking by a similar
        /// name can reach the wrong band.
        /// </summary>
        mcAlias = 1001,
        mcInterpolationTime = 1002,
        mcAvailableControlModes = 1003,
        mcControlMode = 1004,
        /// <summary>
        /// The home, positive-limit and negative-limit switch blocks each hold ModuleType,
        /// ModuleIndex, Offset and Invert in that order, four apart: 1005–1008, 1009–1012 and
        /// 1013–1016.
        /// </summary>
        mcHomeSwitchModuleType = 1005,
        mcHomeSwitchModuleIndex = 1006,
        mcHomeSwitchOffset = 1007,
        mcHomeSwitchInvert = 1008,
        mcPositiveLimitSwitchModuleType = 1009,
        mcPositiveLimitSwitchModuleIndex = 1010,
        mcPositiveLimitSwitchOffset = 1011,
        mcPositiveLimitSwitchInvert = 1012,
        mcNegativeLimitSwitchModuleType = 1013,
        mcNegativeLimitSwitchModuleIndex = 1014,
        mcNegativeLimitSwitchOffset = 1015,
        mcNegativeLimitSwitchInvert = 1016,
        mcSoftwareLimitPositive = 1017,
        mcSoftwareLimitNegative = 1018,
        mcEnablePositiveLimitSwitch = 1019,
        mcEnableNegativeLimitSwitch = 1020,
        mcEnableSoftwareLimitPositive = 1021,
        mcEnableSoftwareLimitNegative = 1022,
        mcEnableFollowingErrorMonitoring = 1023,
        mcCountPerUnitNumerator = 1024,
        mcCountPerUnitDenominator = 1025,
        mcCountPerUnitReverse = 1026,
        mcSecondaryCountPerUnitNumerator = 1027,
        mcSecondaryCountPerUnitDenominator = 1028,
        mcSecondaryCountPerUnitReverse = 1029,
        mcPosToVelRatio = 1030,
        mcTorquePolarityReverse = 1031,
        mcRealUnitConversion = 1032,
        mcActualFollowingError = 1033,
        mcEnablePositiveDirection = 1034,
        mcEnableNegativeDirection = 1035,
        mcMotionProfileType = 1036,
        mcMinimumFollowingError = 1037,
        mcMaximumFollowingError = 1038,
        mcMaximumVelocity = 1039,
        mcAcceleration = 1040,
        mcDeceleration = 1041,
        mcJerk = 1042,
        mcJolt = 1043,
        mcFeedbackDelay = 1044,
        /// <summary>
        /// Velocity gains 1045–1058 and torque gains 1059–1072 run in the same order, so each
        /// torque member equals its velocity counterpart plus 14, e.g. mcVelocityKP 1045 and
        /// mcTorqueKP 1059, or mcVelocityMaximumOutput 1058 and mcTorqueMaximumOutput 1072.
        /// </summary>
        mcVelocityKP = 1045,
        mcVelocityKI = 1046,
        mcVelocityKILimitPercent = 1047,
        mcVelocityKD = 1048,
        mcVelocityKV = 1049,
        mcVelocityKAA = 1050,
        mcVelocityKAD = 1051,
        mcVelocityKJ = 1052,
        mcVelocityReducedGainsDelay = 1053,
        mcVelocityRgFactor = 1054,
        mcVelocityKIStoppedOnly = 1055,
        mcVelocityKDUseSecondEncoder = 1056,
        mcVelocityMinimumOutput = 1057,
        mcVelocityMaximumOutput = 1058,
        mcTorqueKP = 1059,
        mcTorqueKI = 1060,
        mcTorqueKILimitPercent = 1061,
        mcTorqueKD = 1062,
        mcTorqueKV = 1063,
        mcTorqueKAA = 1064,
        mcTorqueKAD = 1065,
        mcTorqueKJ = 1066,
        mcTorqueReducedGainsDelay = 1067,
        mcTorqueRgFactor = 1068,
        mcTorqueKIStoppedOnly = 1069,
        mcTorqueKDUseSecondEncoder = 1070,
        mcTorqueMinimumOutput = 1071,
        mcTorqueMaximumOutput = 1072,
        mcSlaveHomeOffset = 1073,
        mcSlaveHomingMode = 1074,
        mcSlaveControlLimit = 1075,
        mcCancelHome = 1076,
        mcBacklashMode = 1077,
        mcBacklashError = 1078,
        mcBacklashReverseError = 1079,
        mcVelocityFactor = 1080,
        mcAccelerationFactor = 1081,
        mcJerkFactor = 1082,
        mcMotionStatusFilterDepth = 1083,
        mcFollowActPosDuringPowerOn = 1084,
        mcModuloAxisValue = 1085,
        mcEnableModuloAxis = 1086,
    }

    /// <summary>
    /// Each member carries an explicit number, so adding members does not shift the others.
    /// mcAborting is 0, so a field or argument left at its default means mcAborting; the four
    /// blending members take 2–5.
    /// </summary>
    public enum McBufferMode
    {
        mcAborting = 0,
        mcBuffered = 1,
        mcBlendingLow = 2,
        mcBlendingPrevious = 3,
        mcBlendingNext = 4,
        mcBlendingHigh = 5,
        mcCancel = 6,
    }

    /// <summary>
    /// Numbering starts at 1, so a zero-initialised field of this type, or of McCamStartMode below,
    /// holds no named member.
    /// </summary>
    public enum McCamInterpolationType
    {
        camLinear = 1,
        camPoly5 = 2,
    }

    public enum McCamStartMode
    {
        camAbsolute = 1,
        camRelative = 2,
        camRampDistance = 3,
        camRampTime = 4,
    }

    /// <summary>
    /// camPosition is 0 and is therefore the default value.
    /// </summary>
    public enum McCamSwitchMode
    {
        camPosition = 0,
        camTime = 1,
    }

    public enum McCircMode
    {
        mcBorder = 0,
        mcCenter = 1,
        mcRadius = 2,
    }

    public enum McCircPathChoice
    {
        mcShortPath = 0,
        mcLongPath = 1,
    }

    public enum McControlMode
    {
        /// <summary>
        /// modeNotSet is -1 rather than 0, so default(McControlMode) is modeManual: a field never
        /// assigned reads as manual, not as unset.
        /// </summary>
        modeNotSet = -1,
        modeManual = 0,
        modeDirectPos = 1,
        modeDirectVel = 2,
        modeDirectTor = 3,
        modePidVel = 4,
        modePidTor = 5,
        modeMasterIntPos = 6,
        modeMasterIntVel = 7,
        modeMasterIntTor = 8,
        modeSlaveInt = 9,
    }

    public enum McCoordSystem
    {
        mcAxisCoordSystem = 0,
        mcMachineCoordSystem = 1,
        mcProductCoordSystem = 2,
    }

    /// <summary>
    /// The numbers do not follow direction or sign: positive is 0, shortest way 1, negative 2 and
    /// current 3, so compare members rather than ordering or signs of their values.
    /// </summary>
    public enum McDirection
    {
        mcPositiveDirection = 0,
        mcShortestWay = 1,
        mcNegativeDirection = 2,
        mcCurrentDirection = 3,
    }

    public enum McEncoder
    {
        mcPrimary = 0,
        mcSecondary = 1,
    }

    public enum McExecutionMode
    {
        mcImmediately = 0,
        mcQueued = 1,
    }

    /// <summary>
    /// Starts at 1001 with no members at 1–17, unlike McAxisParameter; default 0 and any value
    /// below 1001 are unnamed.
    /// </summary>
    public enum McGroupParameter
    {
        mcMotionProfileTypeACS = 1001,
        mcMaxVelocityACS = 1002,
        mcMaxAccelerationACS = 1003,
        mcMaxDecelerationACS = 1004,
        mcMaxJerkACS = 1005,
        mcMaxJoltACS = 1006,
    }

    public enum McHomingMode
    {
        homingLatch = 0,
        homingSoft = 1,
        homingSensor = 2,
        homingSlave = 3,
        homingOnPosition = 4,
        homingSlaveManual = 5,
    }

    public enum McKinType
    {
        /// <summary>
        /// kinNone is 0, so an unassigned kinematics type reads as none.
        /// </summary>
        kinNone = 0,
        kinCartesian3D1 = 1,
        kinDelta3D1 = 2,
        kinSCARA4D1 = 3,
    }

    public enum McLengthType
    {
        mcPosition = 0,
        mcDistance = 1,
        mcTime = 2,
        mcCount = 3,
    }

    public enum McMotionState
    {
        mcConstantVelocity = 0,
        mcAccelerating = 1,
        mcDecelerating = 2,
        mcHalted = 3,
    }

    public enum McPolarity
    {
        mcPositive = 0,
        mcNegative = 1,
    }

    public enum McProfileType
    {
        profileUnitPerSecond = 0,
        profileDelayInSecond = 1,
    }

    public enum McSource
    {
        mcCommandedValue = 0,
        mcSetValue = 1,
        mcActualValue = 2,
        mcSecondEncoderValue = 3,
    }

    /// <summary>
    /// Only the value 2 is named; default 0 and 1 are valid casts with no name.
    /// </summary>
    public enum McSplineMode
    {
        mcBSplines = 2,
    }

    public enum McSyncMode
    {
        mcShortest = 0,
        mcCatchUp = 1,
        mcSlowDown = 2,
    }

    /// <summary>
    /// Values 1 and 2 are unnamed, so only 0, 3 and 4 round-trip through a name when an int from
    /// 0–4 is cast in.
    /// </summary>
    public enum McTransitionMode
    {
        mcNone = 0,
        mcCornerDistance = 3,
        mcMaxCornerDeviation = 4,
    }

    public enum McTriggerSourceType
    {
        triggerTime = 0,
        triggerIoInput = 1,
        triggerIoOutput = 2,
        triggerAxis = 3,
        triggerAxisInput = 4,
        triggerAxisOutput = 5,
        triggerMotion = 6,
        triggerUserVariable = 7,
    }

    /// <summary>
    /// Six comparison members, 0–5: equal and not-equal first, then the above and below pairs, each
    /// strict before inclusive.
    /// </summary>
    public enum McTriggerType
    {
        triggerEqual = 0,
        triggerNotEqual = 1,
        triggerAbove = 2,
        triggerAboveEqual = 3,
        triggerBelow = 4,
        triggerBelowEqual = 5,
    }

    /// <summary>
    /// Going by the names, 0–5 are actual or measured values, 6–9 interpolation values and 10–12
    /// motion values.
    /// </summary>
    public enum McTriggerVariableType
    {
        triggerActualPosition = 0,
        triggerActualVelocity = 1,
        triggerActualTorque = 2,
        triggerActualCurrent = 3,
        triggerFollowingError = 4,
        triggerSecondEncoder = 5,
        triggerInterpolationPosition = 6,
        triggerInterpolationVelocity = 7,
        triggerInterpolationTorque = 8,
        triggerInterpolationAcceleration = 9,
        triggerMotionDistance = 10,
        triggerMotionVelocity = 11,
        triggerMotionTime = 12,
    }

    public enum ModuleType
    {
        /// <summary>
        /// Axis is 0 and is therefore the default module type.
        /// </summary>
        Axis = 0,
        IO = 1,
    }


    /// <summary>
    /// Starts at 1, so the default value 0 is no named safety type.
    /// </summary>
    public enum SafetyType
    {
        safetyIO = 1,
        safetyController = 2,
    }

    /// <summary>
    /// The new value is typed as object, so a value-type value arrives boxed, and a receiver has to
    /// cast it back according to the name it is given.
    /// </summary>
    internal delegate void SendProperty(string name, object newValue);

    /// <summary>
    /// Codes come in bands of 4096: 4096, 8192, 12288, 16384, 20480, 24576, 28672, 28928 and 53248
    /// are each followed by small offsets.
    /// </summary>
    public enum SoeError
    {
        /// <summary>
        /// errSoeNoError 0 and errSoeChannelNoError 53248 are both named as no error; a test for
        /// equality with errSoeNoError alone does not match the second.
        /// </summary>
        errSoeNoError = 0,
        errSoeNotOpened = 1,
        errSoeInvalidAccessClosing = 9,
        errSoeNoIdn = 4097,
        errSoeIdnInvalidAccess = 4105,
        /// <summary>
        /// The name, unit, min-input and max-input bands repeat offsets 1–5 in the same order (no,
        /// too short, too long, read-only, write-protected). The attribute band has only offsets
        /// 2–5 and lacks a "no" member.
        /// </summary>
        errSoeNoName = 8193,
        errSoeNameTooShort = 8194,
        errSoeNameTooLong = 8195,
        errSoeNameReadOnly = 8196,
        errSoeNameWriteProtected = 8197,
        errSoeAttributeTooShort = 12290,
        errSoeAttributeTooLong = 12291,
        errSoeAttributeReadOnly = 12292,
        errSoeAttributeWriteProtected = 12293,
        errSoeNoUnits = 16385,
        errSoeUnitTooShort = 16386,
        errSoeUnitTooLong = 16387,
        errSoeUnitReadOnly = 16388,
        errSoeUnitWriteProtected = 16389,
        errSoeNoMinInput = 20481,
        errSoeMinInputTooShort = 20482,
        errSoeMinInputTooLong = 20483,
        errSoeMinInputReadOnly = 20484,
        errSoeMinInputWriteProtected = 20485,
        errSoeNoMaxInput = 24577,
        errSoeMaxInputTooShort = 24578,
        errSoeMaxInputTooLong = 24579,
        errSoeMaxInputReadOnly = 24580,
        errSoeMaxInputWriteProtected = 24581,
        /// <summary>
        /// Data codes run from offset 2 to 15 above 28672 (28674–28687), and the command codes
        /// continue straight on at 28688–28692; the IDN and list codes restart at 28929 as offsets
        /// 1–10 above 28928.
        /// </summary>
        errSoeDataTooShort = 28674,
        errSoeDataTooLong = 28675,
        errSoeDataReadOnly = 28676,
        errSoeDataWriteProtected = 28677,
        errSoeDataBellowMin = 28678,
        errSoeDataOverMax = 28679,
        errSoeDataInvalid = 28680,
        errSoeDataPasswordProtected = 28681,
        errSoeDataInPdo = 28682,
        errSoeDataInvalidAddress = 28683,
        errSoeDataWriteDisabled = 28684,
        errSoeDataInvalidFloat = 28685,
        errSoeDataParamProtected = 28686,
        errSoeDataOpProtected = 28687,
        errSoeCommandAlreadyActive = 28688,
        errSoeCommandNotInterruptible = 28689,
        errSoeCommandNotExecutableNow = 28690,
        errSoeCommandNotExecutable = 28691,
        errSoeCommandInvalidLength = 28692,
        errSoeIdnInvalid = 28929,
        errSoeEmptyList = 28930,
        errSoeListTooLong = 28931,
        errSoeReadTooLong = 28932,
        errSoeIdnWriteProtected = 28933,
        errSoeSegmentDataBellowMin = 28934,
        errSoeSegmentDataAboveMax = 28935,
        errSoeListInvalidIndex = 28936,
        errSoeParameterNotSegment = 28937,
        errSoeIdnNotPermitted = 28938,
        /// <summary>
        /// The channel band starts at offset 0, so 53248 itself is a member, followed by offsets
        /// 1–6.
        /// </summary>
        errSoeChannelNoError = 53248,
        errSoeChannelNotAvailable = 53249,
        errSoeChannelEngaged = 53250,
        errSoeChannelBusy = 53251,
        errSoeSlaveNotReachable = 53252,
        errSoeChannelAborted = 53253,
        errSoeChannelReadOnly = 53254,
    }
}
