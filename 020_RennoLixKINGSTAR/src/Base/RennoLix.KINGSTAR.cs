// The types of 013's src/RennoLix.KINGSTAR.cs that the Base library's files use, moved here into the Base namespace where callers name them.
namespace RennoLix.KINGSTAR.Base
{
    public enum McCamInterpolationType
    {
        camLinear = 1,
        camPoly5 = 2,
    }

    /// <summary>
    /// modeNotSet is -1, so the default value 0 means modeManual rather than "unset". Code that
    /// needs to detect an unset mode must assign modeNotSet explicitly.
    /// </summary>
    public enum McControlMode
    {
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

    /// <summary>
    /// The order is not monotonic. mcShortestWay sits between the two fixed directions, so
    /// comparisons such as "value &gt; mcPositiveDirection" do not select negative motion.
    /// </summary>
    public enum McDirection
    {
        mcPositiveDirection = 0,
        mcShortestWay = 1,
        mcNegativeDirection = 2,
        mcCurrentDirection = 3,
    }

    public enum McKinType
    {
        kinNone = 0,
        kinCartesian3D1 = 1,
        kinDelta3D1 = 2,
        kinSCARA4D1 = 3,
    }

    public enum McMotionState
    {
        mcConstantVelocity = 0,
        mcAccelerating = 1,
        mcDecelerating = 2,
        mcHalted = 3,
    }

    public enum McProfileType
    {
        /// <summary>
        /// Selects whether profile values are rates per second or durations in seconds.
        /// </summary>
        profileUnitPerSecond = 0,
        profileDelayInSecond = 1,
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

    public enum McTriggerType
    {
        triggerEqual = 0,
        triggerNotEqual = 1,
        triggerAbove = 2,
        triggerAboveEqual = 3,
        triggerBelow = 4,
        triggerBelowEqual = 5,
    }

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

    /// <summary>
    /// Axis is 0, so an unset ModuleType reads as Axis.
    /// </summary>
    public enum ModuleType
    {
        Axis = 0,
        IO = 1,
    }

    public enum SafetyType
    {
        safetyIO = 1,
        safetyController = 2,
    }

    /// <summary>
    /// Internal callback that carries a property name together with its new value as an untyped
    /// object; receivers must cast that object themselves.
    /// </summary>
    internal delegate void SendProperty(string name, object newValue);

    /// <summary>
    /// Codes fall in bands by their top hex digit: 0x1xxx IDN, 0x2xxx name, 0x3xxx attribute,
    /// 0x4xxx units, 0x5xxx minimum, 0x6xxx maximum, 0x7xxx data, and 0xDxxx the channel itself.
    /// Within a band the low digits give the fault, e.g. 20483 = 0x5003 (minimum input too long)
    /// and 24579 = 0x6003 (maximum input too long). Keep values exact, since they are compared
    /// against numbers returned by the drive.
    /// </summary>
    public enum SoeError
    {
        errSoeNoError = 0,
        errSoeNotOpened = 1,
        errSoeInvalidAccessClosing = 9,
        errSoeNoIdn = 4097,
        errSoeIdnInvalidAccess = 4105,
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
        /// <summary>
        /// 28929 = 0x7101 begins a separate sub-band for list and segment faults, which sits after
        /// the data faults at 0x7002 to 0x7010.
        /// </summary>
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
        /// 53248 = 0xD000 starts the channel band; this member reports success inside that band and
        /// is not equal to errSoeNoError.
        /// </summary>
        errSoeChannelNoError = 53248,
        errSoeChannelNotAvailable = 53249,
        errSoeChannelEngaged = 53250,
        errSoeChannelBusy = 53251,
        errSoeSlaveNotReachable = 53252,
        errSoeChannelAborted = 53253,
        errSoeChannelReadOnly = 53254,
    }}
