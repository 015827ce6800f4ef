/*
 * Numeric codes for an EtherCAT master runtime's API: error codes for its own calls and for the
 * AoE, CoE, ESC and FoE layers, states for the bus, axes and groups, feature, configuration and
 * evaluation selectors, logging settings, and an internal table of function identifiers, plus one
 * interface for mailbox messages. Every enum has int as its underlying type and gives each member
 * an explicit value. Casting to int therefore yields exactly the listed number, and moving a
 * member within its enum changes nothing. The numbers, not the order of the names, are what
 * callers and stored values rely on.
 */
namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// AoeError runs consecutively from 0 to 27, then jumps to separate blocks. These are 1280 and
    /// 1282 (0x500 and 0x502), 1792 to 1821 (0x700 to 0x71D), 1856 to 1877 (0x740 to 0x755) and
    /// 32768 (0x8000). A number in a gap, such as 1281 or 1807, still casts to AoeError but has no
    /// name, so ToString prints the bare number.
    /// </summary>
    public enum AoeError : int
    {
        /// <summary>
        /// Zero is the success code, so default(AoeError) reads as no error.
        /// </summary>
        errAoeNoError = 0,
        errAoeInternalError = 1,
        errAoeNoRTime = 2,
        errAoeLockedMemoryError = 3,
        errAoeMailBoxError = 4,
        errAoeWrongHMsg = 5,
        errAoeTargetPortNotFound = 6,
        errAoeTargetMachineNotFound = 7,
        errAoeUnknownCommandID = 8,
        errAoeBadTaskID = 9,
        errAoeNoIO = 10,
        errAoeUnknwonAmsCommand = 11,
        errAoeWin32Error = 12,
        errAoePortNotConnected = 13,
        errAoeInvalidAmsLength = 14,
        errAoeInvalidAmsNetID = 15,
        errAoeLowInstallLevel = 16,
        errAoeNoDebug = 17,
        errAoePortDisabled = 18,
        errAoePortConnected = 19,
        errAoeAmsSyncWin32Error = 20,
        errAoeSyncTimeOut = 21,
        errAoeAmsSyncAmsError = 22,
        errAoeAmsSyncNoIndexMap = 23,
        errAoeInvalidAmsPort = 24,
        errAoeNoMemory = 25,
        errAoeTCPSendError = 26,
        errAoeHostUnreachable = 27,
        errAoeNoLockedMemory = 1280,
        errAoeMailboxFull = 1282,
        errAoeDeviceError = 1792,
        errAoeDeviceServiceNotSupported = 1793,
        errAoeDeviceInvalidGroup = 1794,
        errAoeDeviceInvalidOffset = 1795,
        errAoeDeviceInvalidAccess = 1796,
        errAoeDeviceInvalidSize = 1797,
        errAoeDeviceInvalidData = 1798,
        errAoeDeviceNotReady = 1799,
        errAoeDeviceBusy = 1800,
        errAoeDeviceInvalidContext = 1801,
        errAoeDeviceNoMemory = 1802,
        errAoeDeviceInavlidParam = 1803,
        errAoeDeviceNotFound = 1804,
        errAoeDeviceSyntaxError = 1805,
        errAoeDeviceIncompatible = 1806,
        errAoeDeviceSymbolNotFound = 1808,
        errAoeDeviceSymbolVersionInvalid = 1809,
        errAoeDeviceInvalidState = 1810,
        errAoeDeviceTransModeNotSupported = 1811,
        errAoeDeviceNotifyHandleInvalid = 1812,
        errAoeDeviceClientUnknown = 1813,
        errAoeDeviceNoMoreHandles = 1814,
        errAoeDeviceInvalidWatchsize = 1815,
        errAoeDeviceNotInitialized = 1816,
        errAoeDeviceTimeOut = 1817,
        errAoeDeviceNoInterface = 1818,
        errAoeDeviceInvalidInterface = 1819,
        errAoeDeviceInvalidCLSID = 1820,
        errAoeDeviceInvalidObjectID = 1821,
        errAoeClientError = 1856,
        errAoeClientInvalidParameter = 1857,
        errAoeClientListEmpty = 1858,
        errAoeClientVaraiableInUse = 1859,
        errAoeClientDuplicateInvokeID = 1860,
        errAoeClientSyncTimeOut = 1861,
        errAoeClientW32OR = 1862,
        errAoeClientTimeoutInvalid = 1863,
        errAoeClientPortNotOpen = 1864,
        errAoeClientNoAmsAddr = 1865,
        errAoeClientSyncInternal = 1872,
        errAoeClientAddHash = 1873,
        errAoeClientRemoveHash = 1874,
        errAoeClientNoMoreSymbols = 1875,
        errAoeClientSyncResInvalid = 1876,
        errAoeClientSyncPortLocked = 1877,
        errAoeClientQueueFull = 32768,
    }

    /// <summary>
    /// AxisState numbers rise from offline through the error, disabled and locked states to
    /// standstill and the motion states. A range test such as state &gt;= axisStandStill therefore
    /// covers standstill, homing and the three motion kinds. A new member given a number inside
    /// that range would be caught by such tests too.
    /// </summary>
    public enum AxisState : int
    {
        axisOffline = 0,
        axisCommunicationError = 1,
        axisMotionError = 2,
        axisDisabled = 3,
        axisLocked = 4,
        axisStandStill = 5,
        axisHoming = 6,
        axisDiscreteMotion = 7,
        axisContinuousMotion = 8,
        axisSynchronizedMotion = 9,
    }

    /// <summary>
    /// CoeError values are 32-bit codes grouped by their leading hex bytes. For example,
    /// errCoeToggleBit is 84082688 = 0x05030000, errCoeTimeout is 84148224 = 0x05040000 and
    /// errCoeCommandSpecifier follows at 0x05040001. The last group starts at errCoeGeneralError,
    /// 134217728 = 0x08000000. Every value is below int.MaxValue, so none turns negative as an int.
    /// </summary>
    public enum CoeError : int
    {
        errCoeToggleBit = 84082688,
        errCoeTimeout = 84148224,
        errCoeCommandSpecifier = 84148225,
        errCoeOutOfMemory = 84148229,
        /// <summary>
        /// errCoeUnsupportedAccess to errCoeObjectInPdo are 0x06010000 to 0x06010006, and
        /// errCoeObjectNotExist moves on to 0x06020000.
        /// </summary>
        errCoeUnsupportedAccess = 100728832,
        errCoeWriteOnly = 100728833,
        errCoeReadOnly = 100728834,
        errCoeSubindexReadOnly = 100728835,
        errCoeNoCompleteAccess = 100728836,
        errCoeObjectTooLong = 100728837,
        errCoeObjectInPdo = 100728838,
        errCoeObjectNotExist = 100794368,
        errCoeNoPdoMapping = 100925505,
        errCoePdoLengthExceeded = 100925506,
        errCoeParameterIncompatible = 100925507,
        errCoeInternalIncompatible = 100925511,
        errCoeHardwareError = 101056512,
        errCoeLengthIncorrect = 101122064,
        errCoeLengthTooHigh = 101122066,
        errCoeLengthTooLow = 101122067,
        /// <summary>
        /// errCoeSubindexNotExist is 0x06090011, and the value-range members follow at 0x06090030
        /// to 0x06090033 and 0x06090036. The numbers 101253172 and 101253173 (0x06090034 and
        /// 0x06090035) have no name.
        /// </summary>
        errCoeSubindexNotExist = 101253137,
        errCoeValueOutOfRange = 101253168,
        errCoeValueTooHigh = 101253169,
        errCoeValueTooLow = 101253170,
        errCoeConfiguredModuleListNotMatch = 101253171,
        errCoeMaxBelowMin = 101253174,
        errCoeGeneralError = 134217728,
        errCoeCannotTransfer = 134217760,
        errCoeCannotTransferLocal = 134217761,
        errCoeWrongState = 134217762,
        errCoeDictionaryNotAvailable = 134217763,
    }

    /// <summary>
    /// Three consecutive values, 0 to 2; dcInput is the default.
    /// </summary>
    public enum DcCycle : int
    {
        dcInput = 0,
        dcCurrent = 1,
        dcOutput = 2,
    }

    /// <summary>
    /// EscError codes are sparse: 0 to 2, 17 to 45 (0x11 to 0x2D), 48 to 55 (0x30 to 0x37), 65 to
    /// 69 and 79 (0x41 to 0x45 and 0x4F), 80 and 81 (0x50, 0x51), and 96 (0x60). A gap number such
    /// as 46 or 70 casts to an unnamed EscError.
    /// </summary>
    public enum EscError : int
    {
        errEscNoError = 0,
        errEscUnspecified = 1,
        errEscNoMemory = 2,
        errEscInvalidStateChange = 17,
        errEscUnknownRequestedState = 18,
        errEscBootstrapUnsupported = 19,
        errEscNoValidFirmware = 20,
        errEscInvalidBootMailboxConfiguration = 21,
        errEscInvalidMailboxConfiguration = 22,
        errEscInvalidSyncManagerConfiguration = 23,
        errEscNoValidInputs = 24,
        errEscNoValidOutputs = 25,
        errEscSynchronization = 26,
        errEscSyncManagerWatchdog = 27,
        errEscInvalidSyncManagerTypes = 28,
        errEscInvalidOutputConfiguration = 29,
        errEscInvalidInputConfiguration = 30,
        errEscInvalidWatchdogConfiguration = 31,
        errEscSlaveNeedsColdRestart = 32,
        errEscSlaveNeedsInit = 33,
        errEscSlaveNeedsPreOP = 34,
        errEscSlaveNeedsSafeOP = 35,
        errEscInvalidInputMapping = 36,
        errEscInvalidOutputMapping = 37,
        errEscInconsistenSettings = 38,
        errEscFreeRunNotSupported = 39,
        errEscSynchronizationNotSupported = 40,
        errEscFreeRunNeeds3BufferMode = 41,
        errEscBackgroundWatchdog = 42,
        errEscNoValidInputsAndOutputs = 43,
        errEscFatalSync = 44,
        errEscNoSync = 45,
        errEscInvalidDcSynchConfiguration = 48,
        errEscInvalidDcLatchConfiguration = 49,
        errEscPll = 50,
        errEscInvalidDcIo = 51,
        errEscInvalidDcTimeout = 52,
        errEscInvalidDcSyncCycleTime = 53,
        errEscDcSync0CycleTime = 54,
        errEscDcSync1CycleTime = 55,
        errEscMailboxAoE = 65,
        errEscMailboxEoE = 66,
        errEscMailboxCoE = 67,
        errEscMailboxFoE = 68,
        errEscMailboxSoE = 69,
        errEscMailboxVoE = 79,
        errEscEepromNoAccess = 80,
        errEscEeprom = 81,
        errEscSlaveRestarted = 96,
    }

    /// <summary>
    /// The numeric order differs from the list order at the top end. ecatOP is 8, not 5, and
    /// ecatBoot at 3 sits between ecatPreOP (2) and ecatSafeOP (4). A test state &gt;= ecatSafeOP
    /// matches SafeOP and OP but not Boot, while state &gt;= ecatPreOP also matches Boot.
    /// ecatUnknown is -1, so an unset EthercatState field holds ecatOffline (0), not ecatUnknown.
    /// </summary>
    public enum EthercatState : int
    {
        ecatUnknown = -1,
        ecatOffline = 0,
        ecatInit = 1,
        ecatPreOP = 2,
        ecatBoot = 3,
        ecatSafeOP = 4,
        ecatOP = 8,
    }

    /// <summary>
    /// FoeError runs from 0 to 18 with no gaps. Its 0 is errFoeNotDefined, not a success member as
    /// in AoeError, EscError and KsError, so default(FoeError) reads as that error.
    /// </summary>
    public enum FoeError : int
    {
        errFoeNotDefined = 0,
        errFoeNotFound = 1,
        errFoeAccessDenied = 2,
        errFoeDiskFull = 3,
        errFoeIllegal = 4,
        errFoePacketNumberWrong = 5,
        errFoeAlreadyExists = 6,
        errFoeNoUser = 7,
        errFoeBootstrapOnly = 8,
        errFoeNotBootstrap = 9,
        errFoeNoRights = 10,
        errFoeProgramError = 11,
        errFoeChecksumWrong = 12,
        errFoeInvalidFirmware = 13,
        errFoeReserved = 14,
        errFoeNoFileToRead = 15,
        errFoeNoFileHeader = 16,
        errFoeFlashProblem = 17,
        errFoeFileIncompatible = 18,
    }

    /// <summary>
    /// GroupState starts at 2 and has no member for 0 or 1, so default(GroupState) is an unnamed
    /// value. Its numbers overlap AxisState's, and a cast between the two keeps the number. The
    /// names line up only for 3 to 6 (disabled, locked, standstill, homing). At 2, groupErrorStop
    /// meets axisMotionError, and at 7, groupMoving meets axisDiscreteMotion.
    /// </summary>
    public enum GroupState : int
    {
        groupErrorStop = 2,
        groupDisabled = 3,
        groupLocked = 4,
        groupStandStill = 5,
        groupHoming = 6,
        groupMoving = 7,
    }

    /// <summary>
    /// Exposes only a read-only MailboxType, so an implementer reports which of the four mailbox
    /// kinds it carries. A caller can then branch on Type before using the concrete type.
    /// </summary>
    public interface IMailboxMessage
    {
        MailboxType Type { get; }
    }

    /// <summary>
    /// Values 0 to 6 name which of position, velocity and torque are involved, in the order the
    /// name lists them. accessPosVel (3) and accessVelPos (4) involve the same quantities in a
    /// different order, yet they are distinct values, and so are accessPosVelTor (5) and
    /// accessVelPosTor (6).
    /// </summary>
    public enum KsAccessMode : int
    {
        accessPos = 0,
        accessVel = 1,
        accessTor = 2,
        accessPosVel = 3,
        accessVelPos = 4,
        accessPosVelTor = 5,
        accessVelPosTor = 6,
    }

    /// <summary>
    /// Three consecutive values, 0 to 2; aggMin is the default.
    /// </summary>
    public enum KsAggregateType : int
    {
        aggMin = 0,
        aggMax = 1,
        aggAvg = 2,
    }

    /// <summary>
    /// Consecutive values 0 to 5; an unset field of this type holds configEtherCAT.
    /// </summary>
    public enum KsConfigurationType : int
    {
        configEtherCAT = 0,
        configIoLink = 1,
        configCANopen = 2,
        configEl6695 = 3,
        configEsi = 4,
        configSafety = 5,
    }

    /// <summary>
    /// KsError groups its codes into blocks keyed by the high hex digit. Values 0 and 1 come first,
    /// then blocks start at 0x1000 (4096), 0x2000 (8192), 0x3000 (12288), 0x4000 (16384) and 0x5000
    /// (20480). Within each block the members are consecutive from the block start. errBusy is 1,
    /// not 0, so a test of result != errNoError treats busy as a failure.
    /// </summary>
    public enum KsError : int
    {
        /// <summary>
        /// Zero is success, so default(KsError) and a zero int cast to KsError both read as
        /// errNoError.
        /// </summary>
        errNoError = 0,
        errBusy = 1,
        errNullParameter = 4096,
        errWrongParameter = 4097,
        errSubsystemNotRunning = 4098,
        errLinkBusy = 4099,
        errNoLicense = 4100,
        errWrongEnvironment = 4101,
        errVariableUnavailable = 4102,
        errVariableSizeIncoherent = 4103,
        errUserCancelled = 4104,
        errTimeout = 4105,
        errFeatureUnavailable = 4106,
        errFunctionInUse = 4107,
        errSlaveRejected = 4108,
        errNotDefined = 4109,
        errWrongSubsystemState = 4110,
        errWrongSlaveState = 4111,
        /// <summary>
        /// The 0x2000 block begins here and ends at errConfigurationMismatch, 8217 = 0x2019. The
        /// first block stops earlier, at errWrongSlaveState, 4111 = 0x100F.
        /// </summary>
        errNoNicSelected = 8192,
        errNicNotFound = 8193,
        errLinkDisconnected = 8194,
        errNoSlave = 8195,
        errUnknownSlave = 8196,
        errNoMemory = 8197,
        errNoFile = 8198,
        errIncorrectFormat = 8199,
        errWrongDeviceCount = 8200,
        errInitFailed = 8201,
        errPreOpFailed = 8202,
        errSafeOpFailed = 8203,
        errOpFailed = 8204,
        errDcFailed = 8205,
        errMdpFailed = 8206,
        errFailed = 8207,
        errFileVersionNotSupported = 8208,
        errThreadCreation = 8209,
        errCabling = 8210,
        errPacketLost = 8211,
        errInvalidCycleTime = 8212,
        errSystemOverload = 8213,
        errWatchdog = 8214,
        errUnexpectedData = 8215,
        errSlaveState = 8216,
        errConfigurationMismatch = 8217,
        /// <summary>
        /// The 0x3000 block runs from errWrongControlMode to errStaleTuning, 12299 = 0x300B. A new
        /// member here takes 12300 so that it stays inside this block.
        /// </summary>
        errWrongControlMode = 12288,
        errCommandBufferFull = 12289,
        errInvalidHandle = 12290,
        errWrongAxisState = 12291,
        errNoSensorDefined = 12292,
        errFollowingError = 12293,
        errMinimumLimit = 12294,
        errMaximumLimit = 12295,
        errCommandJump = 12296,
        errWrongGroupState = 12297,
        errUnstableTuning = 12298,
        errStaleTuning = 12299,
        /// <summary>
        /// errSdo members run from 16384 (0x4000) to 16413 (0x401D) and mostly follow the CoeError
        /// names, but with unrelated numbers. Casting a CoeError to KsError therefore never lands
        /// on the matching name. CoeError also has errCoeConfiguredModuleListNotMatch with no
        /// errSdo counterpart. Pairing the two lists by position is off by one from
        /// errSdoMaxBelowMin onward, so any correspondence has to go by name.
        /// </summary>
        errSdoToggleBit = 16384,
        errSdoTimeout = 16385,
        errSdoCommandSpecifier = 16386,
        errSdoOutOfMemory = 16387,
        errSdoUnsupportedAccess = 16388,
        errSdoWriteOnly = 16389,
        errSdoReadOnly = 16390,
        errSdoSubindexReadOnly = 16391,
        errSdoNoCompleteAccess = 16392,
        errSdoObjectTooLong = 16393,
        errSdoObjectInPdo = 16394,
        errSdoObjectNotExist = 16395,
        errSdoNoPdoMapping = 16396,
        errSdoPdoLengthExceeded = 16397,
        errSdoParameterIncompatible = 16398,
        errSdoInternalIncompatible = 16399,
        errSdoHardwareError = 16400,
        errSdoLengthIncorrect = 16401,
        errSdoLengthTooHigh = 16402,
        errSdoLengthTooLow = 16403,
        errSdoSubindexNotExist = 16404,
        errSdoValueOutOfRange = 16405,
        errSdoValueTooHigh = 16406,
        errSdoValueTooLow = 16407,
        errSdoMaxBelowMin = 16408,
        errSdoGeneralError = 16409,
        errSdoCannotTransfer = 16410,
        errSdoCannotTransferLocal = 16411,
        errSdoWrongState = 16412,
        errSdoDictionaryNotAvailable = 16413,
        /// <summary>
        /// 0x5000: the OPC UA client's own errors (the remote API's connection to the server), after
        /// the runtime's blocks.
        /// </summary>
        errOpcDisconnected = 20480,
        /// <summary>
        /// The OPC block is consecutive and ends at errOpcFileInUse, 20485 = 0x5005.
        /// </summary>
        errOpcUserAccessDenied = 20481,
        errOpcServiceException = 20482,
        errOpcNodeNotFound = 20483,
        errOpcTimeout = 20484,
        errOpcFileInUse = 20485,
    }

    /// <summary>
    /// Members are grouped by their high byte: 0 to 2 at 0x000, 256 to 260 at 0x100, 512 and 513 at
    /// 0x200, 768 to 770 at 0x300, and 1024 and 1025 at 0x400. Shifting a value right by 8 gives
    /// its group number. For example, evalEcatReceiveLatency is 770, and 770 &gt;&gt; 8 = 3.
    /// </summary>
    public enum KsEvaluationParameter : int
    {
        evalEcatControl = 0,
        evalEcatStatus = 1,
        evalEcatErrorCode = 2,
        evalEcatTriggerMode = 256,
        evalEcatTriggerParam = 257,
        evalEcatTriggerDelay = 258,
        evalEcatMode = 259,
        evalEcatEndParam = 260,
        evalEcatProcessingTime = 512,
        evalEcatPacketJitter = 513,
        evalEcatRealtimeJitter = 768,
        evalEcatTransmittingLatency = 769,
        evalEcatReceiveLatency = 770,
        evalEcatDcError = 1024,
        evalEcatDcmError = 1025,
    }

    /// <summary>
    /// KsFeature values 0 to 27 are consecutive, so a new feature would take 28. Their link to
    /// KsFunctions is only partial. The low 16 bits of fctSetCycleTime through fctConfigureDc
    /// (0x10000 to 0x10005) equal featureCycleTime through featureDc (0 to 5). The match breaks at
    /// featureDcCheck (6), because 0x10006 is fctEnableRedundancy.
    /// </summary>
    public enum KsFeature : int
    {
        featureCycleTime = 0,
        featureServerLog = 1,
        featureAutoRestart = 2,
        featureAutoRepair = 3,
        featureAutoConfig = 4,
        featureDc = 5,
        featureDcCheck = 6,
        featureDcMasterShift = 7,
        featureRedundancy = 8,
        featureHotConnect = 9,
        featureAccessMode = 10,
        featureAxisInput = 11,
        featureAxisOutput = 12,
        featureSecondEncoder = 13,
        featureTorqueOffset = 14,
        featureSyncControlMode = 15,
        featureActualVelocity = 16,
        featureActualTorque = 17,
        featureActualCurrent = 18,
        featureFollowingError = 19,
        featureTouchProbe = 20,
        featureMaxTorque = 21,
        featureMaxCurrent = 22,
        featureProfilePosition = 23,
        featureShutdownHandler = 24,
        featureBulkSynchronization = 25,
        featureSyncMultiMaster = 26,
        featureDcShift = 27,
    }

    /// <summary>
    /// KsFunctions is the only internal type in this set, so code outside the assembly cannot name
    /// these identifiers. Each value holds a block number in its upper 16 bits and a running index
    /// in its lower 16 bits. For example, fctMoveAxisAbsolute is 131116 = 0x2002C, which is block
    /// 2, index 44. Shifting a value right by 16 gives its block.
    /// </summary>
    internal enum KsFunctions : int
    {
        fctSetCycleTime = 65536,
        fctEnableServerLog = 65537,
        fctEnableAutoRestart = 65538,
        fctEnableAutoRepair = 65539,
        fctEnableAutoConfig = 65540,
        fctConfigureDc = 65541,
        fctEnableRedundancy = 65542,
        fctEnableHotConnect = 65543,
        fctGetFeatureStatus = 65544,
        fctSetAxisAccessMode = 65545,
        fctEnableAxisInput = 65546,
        fctEnableAxisOutput = 65547,
        fctEnableActualVelocity = 65548,
        fctEnableActualTorque = 65549,
        fctEnableActualCurrent = 65550,
        fctEnableSecondEncoder = 65551,
        fctEnableTorqueOffset = 65552,
        fctEnableSynchronizedControlMode = 65553,
        fctEnableFollowingError = 65554,
        fctEnableTouchProbe = 65555,
        fctEnableMaxTorque = 65556,
        fctEnableMaxCurrent = 65557,
        fctEnableProfilePosition = 65558,
        fctGetConfiguredModuleCount = 65559,
        fctAddModuleConfiguration = 65560,
        fctGetModuleConfiguration = 65561,
        fctRemoveModuleConfiguration = 65562,
        fctGetConfiguredIoCount = 65563,
        fctSetConfiguredIoCount = 65564,
        fctConfigureIo = 65565,
        fctGetConfiguredAxesCount = 65566,
        fctSetConfiguredAxesCount = 65567,
        fctConfigureAxis = 65568,
        /// <summary>
        /// fctStart is 65569 = 0x10021, index 33 of block 1. fctStartFromConfiguration, fctStop and
        /// fctRestart take the next three indices.
        /// </summary>
        fctStart = 65569,
        fctStartFromConfiguration = 65570,
        fctStop = 65571,
        fctRestart = 65572,
        fctGetStatus = 65573,
        fctRequestState = 65574,
        fctEnableAliases = 65575,
        fctGetAliasesStatus = 65576,
        fctGetDCSystemTime = 65577,
        fctLog = 65578,
        fctSetHeartbeat = 65579,
        fctPulseHeartbeat = 65580,
        fctRestartSlave = 65581,
        fctRequestSlaveState = 65582,
        fctGetSlaveById = 65583,
        fctReadSlaveRegister = 65584,
        fctWriteSlaveRegister = 65585,
        fctReadSlaveEEprom = 65586,
        fctWriteSlaveEEprom = 65587,
        fctReadSlaveAlias = 65588,
        fctWriteSlaveAlias = 65589,
        fctGetIOByIndex = 65590,
        fctReadIOAlias = 65591,
        fctWriteIOAlias = 65592,
        fctGetIOBuffers = 65593,
        fctWriteOutputBit = 65594,
        fctWriteOutputByte = 65595,
        fctWriteOutputWord = 65596,
        fctWriteOutputDWord = 65597,
        fctReadOutputBit = 65598,
        fctReadOutputByte = 65599,
        fctReadOutputWord = 65600,
        fctReadOutputDWord = 65601,
        fctForceInputBit = 65602,
        fctForceInputByte = 65603,
        fctForceInputWord = 65604,
        fctForceInputDWord = 65605,
        fctReadInputBit = 65606,
        fctReadInputByte = 65607,
        fctReadInputWord = 65608,
        fctReadInputDWord = 65609,
        fctGetAxisByIndex = 65610,
        fctReadAxisAlias = 65611,
        fctWriteAxisAlias = 65612,
        fctReadAxisStatusWord = 65613,
        fctReadAxisActualPosition = 65614,
        fctReadAxisActualVelocity = 65615,
        fctReadAxisActualTorque = 65616,
        fctReadAxisActualCurrent = 65617,
        fctReadAxisSecondEncoder = 65618,
        fctReadAxisFollowingError = 65619,
        fctReadAxisTouchProbeStatus = 65620,
        fctReadAxisMopDisplay = 65621,
        fctReadAxisInputs = 65622,
        fctForceAxisInputs = 65623,
        fctReadAxisCustomInput1 = 65624,
        fctReadAxisCustomInput2 = 65625,
        fctWriteAxisControlWord = 65626,
        fctWriteAxisTargetPosition = 65627,
        fctWriteAxisTargetVelocity = 65628,
        fctWriteAxisTargetTorque = 65629,
        fctWriteAxisTorqueOffset = 65630,
        fctWriteAxisMaxTorque = 65631,
        fctWriteAxisMaxCurrent = 65632,
        fctWriteAxisTouchProbeControl = 65633,
        fctWriteAxisMop = 65634,
        fctReadAxisOutputs = 65635,
        fctWriteAxisOutputs = 65636,
        fctWriteAxisProfileVelocity = 65637,
        fctWriteAxisProfileAcceleration = 65638,
        fctWriteAxisProfileDeceleration = 65639,
        fctWriteAxisCustomOutput1 = 65640,
        fctWriteAxisCustomOutput2 = 65641,
        fctAoeReadSdoObject = 65642,
        fctAoeWriteSdoObject = 65643,
        fctAoeReadCommand = 65644,
        fctAoeWriteCommand = 65645,
        fctAoeWriteControlCommand = 65646,
        fctAoeReadWriteCommand = 65647,
        fctCoeReadSdoObject = 65648,
        fctCoeWriteSdoObject = 65649,
        fctCoeReadSdoODList = 65650,
        fctCoeReadSdoObjectDescription = 65651,
        fctCoeReadSdoEntryDescription = 65652,
        fctEoeSetSlaveEoeIp = 65653,
        fctFoeReadFileToBuffer = 65654,
        fctFoeReadFileToFile = 65655,
        fctFoeWriteFileFromBuffer = 65656,
        fctFoeWriteFileFromFile = 65657,
        fctReadIOSdoObject = 65658,
        fctWriteIOSdoObject = 65659,
        fctReadAxisSdoObject = 65660,
        fctWriteAxisSdoObject = 65661,
        fctGetCommandStatus = 65662,
        fctAbortCommand = 65663,
        fctDebugMessage = 65664,
        fctSetCategoryName = 65665,
        fctGetCategoryName = 65666,
        fctAddVariable = 65667,
        fctGetVariable = 65668,
        fctRemoveVariable = 65669,
        fctGetVariables = 65670,
        fctResetSlaveEsc = 65671,
        fctReloadSlaveEEprom = 65672,
        fctReadAllSlaveEEprom = 65673,
        fctWriteAllSlaveEEprom = 65674,
        fctSoeReadSsc = 65675,
        fctSoeWriteSsc = 65676,
        fctVoeWrite = 65677,
        fctGetStatusEx = 65678,
        fctGetCommandsStatus = 65679,
        fctGetTrigger = 65680,
        fctSetTrigger = 65681,
        fctEnableShutdownHandler = 65682,
        fctSetEvaluationParameter = 65683,
        fctGetEvaluationParameter = 65684,
        fctSetFeatureStatus = 65685,
        fctGetSubsystemConfiguration = 65686,
        fctGetTriggers = 65687,
        fctGetVariableTableStamp = 65688,
        fctDeviceTestCommand = 65689,
        fctGetDirectories = 65690,
        fctGetAxisBuffers = 65691,
        fctWriteAxisOutputBit = 65692,
        fctWriteAxisOutputByte = 65693,
        fctWriteAxisOutputWord = 65694,
        fctWriteAxisOutputDWord = 65695,
        fctReadAxisOutputBit = 65696,
        fctReadAxisOutputByte = 65697,
        fctReadAxisOutputWord = 65698,
        fctReadAxisOutputDWord = 65699,
        fctForceAxisInputBit = 65700,
        fctForceAxisInputByte = 65701,
        fctForceAxisInputWord = 65702,
        fctForceAxisInputDWord = 65703,
        fctReadAxisInputBit = 65704,
        fctReadAxisInputByte = 65705,
        fctReadAxisInputWord = 65706,
        fctReadAxisInputDWord = 65707,
        /// <summary>
        /// fctOverrideSlavePdoConfiguration is 65708 = 0x100AC. The entries after it continue the
        /// same block 1 numbering instead of opening a new block.
        /// </summary>
        fctOverrideSlavePdoConfiguration = 65708,
        /// <summary>
        /// The local API's calls that the table above lacks, appended to the system family.
        /// </summary>
        fctGetAxisConfiguration = 65709,
        fctGetGroupsConfiguration = 65710,
        fctLibraryLoad = 65711,
        /// <summary>
        /// fctGetAxisMotorType, 65712 = 0x100B0, is the last block 1 value, so the next block 1
        /// identifier would be 65713. C# accepts two members with the same value, but then ToString
        /// can return either name, so every number here should stay unique.
        /// </summary>
        fctGetAxisMotorType = 65712,
        /// <summary>
        /// Block 2 opens at index 0 here, with 131072 = 0x20000, and runs unbroken to
        /// fctAxisWaitForTrigger at 131138 = 0x20042 (index 66).
        /// </summary>
        fctGetAxisAvailableControlModes = 131072,
        fctSetAxisControlMode = 131073,
        fctSetVirtualAxis = 131074,
        fctSetAxisInterpolation = 131075,
        fctSetAxisCountsPerUnit = 131076,
        fctSetAxisSecondEncoderCountsPerUnit = 131077,
        fctSetAxisTorquePolarity = 131078,
        fctSetAxisDirection = 131079,
        fctSetAxisEncoder = 131080,
        fctEnableAxisUnitConversion = 131081,
        fctSetAxisHomeSwitch = 131082,
        fctSetAxisPositiveLimitSwitch = 131083,
        fctSetAxisNegativeLimitSwitch = 131084,
        fctSetAxisMotionProfile = 131085,
        fctSetAxisMotionProfileOverride = 131086,
        fctSetAxisVelocityPid = 131087,
        fctSetAxisTorquePid = 131088,
        fctSetAxisPositionOffset = 131089,
        fctGetAxisParameter = 131090,
        fctSetAxisParameter = 131091,
        fctGetAxisPosition = 131092,
        fctSetAxisPosition = 131093,
        fctGetAxisVelocity = 131094,
        fctSetAxisVelocity = 131095,
        fctGetAxisTorque = 131096,
        fctSetAxisTorque = 131097,
        fctGetAxisTorqueOffset = 131098,
        fctSetAxisTorqueOffset = 131099,
        fctGetAxisFollowingError = 131100,
        fctGetAxisDigitalInput = 131101,
        fctGetAxisDigitalOutput = 131102,
        fctSetAxisDigitalOutput = 131103,
        fctGetAxisState = 131104,
        fctGetAxisMotionState = 131105,
        fctGetAxisInfo = 131106,
        fctGetAxisError = 131107,
        fctResetAxis = 131108,
        fctPowerAxis = 131109,
        fctSetAxisTouchProbe = 131110,
        fctSetAxisCamSwitch = 131111,
        fctUpdateCommand = 131112,
        fctHomeAxis = 131113,
        fctStopAxis = 131114,
        fctHaltAxis = 131115,
        fctMoveAxisAbsolute = 131116,
        fctMoveAxisRelative = 131117,
        fctMoveAxisAdditive = 131118,
        fctMoveAxisVelocity = 131119,
        fctJogAxis = 131120,
        fctInchAxis = 131121,
        fctTestAxis = 131122,
        fctSimulateAxisAbsolute = 131123,
        fctSimulateAxisRelative = 131124,
        fctMoveAxisContinuousAbsolute = 131125,
        fctMoveAxisContinuousRelative = 131126,
        fctGetCamTable = 131127,
        fctSetCamTable = 131128,
        fctSetAxisCam = 131129,
        fctGetAxisCamInfo = 131130,
        fctSimulateAxisCam = 131131,
        fctSetAxisGear = 131132,
        fctSetAxisGearInPos = 131133,
        fctSetAxisCyclicSwitch = 131134,
        fctReleaseAxis = 131135,
        fctGetAxesStatus = 131136,
        fctGetGroupsStatus = 131137,
        fctAxisWaitForTrigger = 131138,
        /// <summary>
        /// Block 3 opens here at 196608 = 0x30000 and ends at fctDeleteSpline, 196650 = 0x3002A
        /// (index 42). For example, 196650 &gt;&gt; 16 = 3.
        /// </summary>
        fctAddAxisToGroup = 196608,
        fctRemoveAxisFromGroup = 196609,
        fctUngroupAllAxes = 196610,
        fctGetGroupConfiguration = 196611,
        fctGetGroupPosition = 196612,
        fctGetGroupVelocity = 196613,
        fctGetGroupAcceleration = 196614,
        fctEnableGroup = 196615,
        fctDisableGroup = 196616,
        fctSetGroupPositionOffset = 196617,
        fctSetGroupMotionProfileOverride = 196618,
        fctResetGroup = 196619,
        fctGetGroupState = 196620,
        fctGetGroupError = 196621,
        fctStopGroup = 196622,
        fctHaltGroup = 196623,
        fctJogGroup = 196624,
        fctInchGroup = 196625,
        fctMoveLinearAbsolute = 196626,
        fctMoveLinearRelative = 196627,
        fctMoveLinearAdditive = 196628,
        fctMoveCircularAbsolute = 196629,
        fctMoveCircularRelative = 196630,
        fctMoveCircularAdditive = 196631,
        fctMoveHelicalAbsolute = 196632,
        fctMoveHelicalRelative = 196633,
        fctMoveHelicalAdditive = 196634,
        fctSetKinTransform = 196635,
        fctGetKinTransform = 196636,
        fctSetCartesianTransform = 196637,
        fctGetCartesianTransform = 196638,
        fctSetGroupParameter = 196639,
        fctGetGroupParameter = 196640,
        fctSetGroupPathCamSwitch = 196641,
        fctSetGenericPidParameter = 196642,
        fctGetGenericPidParameter = 196643,
        fctReleaseGroup = 196644,
        fctMoveDirectAbsolute = 196645,
        fctMoveDirectRelative = 196646,
        fctGroupWaitForTrigger = 196647,
        fctCreateSpline = 196648,
        fctMoveSpline = 196649,
        fctDeleteSpline = 196650,
    }

    /// <summary>
    /// logUnknown is -1, so an unset field holds logBool (0) rather than the unknown marker. Values
    /// 0 to 10 are the numeric kinds, and logDirectory (11) comes last.
    /// </summary>
    public enum KsLogDataType : int
    {
        logUnknown = -1,
        logBool = 0,
        logByte = 1,
        logSInt = 2,
        logWord = 3,
        logInt = 4,
        logDWord = 5,
        logDInt = 6,
        logFloat = 7,
        logLWord = 8,
        logLInt = 9,
        logDouble = 10,
        logDirectory = 11,
    }

    /// <summary>
    /// Severity rises from logDebug (0) to logFatal (4). A threshold test such as severity &gt;=
    /// logWarning keeps warning, error and fatal entries and drops debug and info.
    /// </summary>
    public enum KsLogSeverity : int
    {
        logDebug = 0,
        logInfo = 1,
        logWarning = 2,
        logError = 3,
        logFatal = 4,
    }

    /// <summary>
    /// Consecutive values 0 to 8, with logUser last; an unset field holds logEthercat.
    /// </summary>
    public enum KsLogSource : int
    {
        logEthercat = 0,
        logAxis = 1,
        logGroup = 2,
        logInput = 3,
        logOutput = 4,
        logSlave = 5,
        logModule = 6,
        logCam = 7,
        logUser = 8,
    }

    /// <summary>
    /// logImmediately is 0, so it is the default. The other four form above/below pairs:
    /// logAboveLimit and logBelowLimit (1, 2), then logAboveAbs and logBelowAbs (3, 4).
    /// </summary>
    public enum KsLogTriggerType : int
    {
        logImmediately = 0,
        logAboveLimit = 1,
        logBelowLimit = 2,
        logAboveAbs = 3,
        logBelowAbs = 4,
    }

    /// <summary>
    /// logNone is -1, so an unset KsLogVariable field holds logActualPosition (0), not logNone.
    /// logNone has to be set explicitly to select no variable.
    /// </summary>
    public enum KsLogVariable : int
    {
        logNone = -1,
        logActualPosition = 0,
        logActualVelocity = 1,
        logActualTorque = 2,
        logActualCurrent = 3,
        logFollowingError = 4,
        logSecondEncoder = 5,
        logInterpolationPosition = 6,
        logInterpolationVelocity = 7,
        logInterpolationTorque = 8,
        logInterpolationAcceleration = 9,
        logInterpolationJerk = 10,
        logDigitalInputs = 11,
        logDigitalOutputs = 12,
    }

    /// <summary>
    /// WaitingForTrigger (0) is the default. Done (2) and Aborted (3) are the two highest values,
    /// so status &gt;= Done selects both of them.
    /// </summary>
    public enum LogStatus : int
    {
        WaitingForTrigger = 0,
        Logging = 1,
        Done = 2,
        Aborted = 3,
    }

    /// <summary>
    /// The four values 0 to 3 are what IMailboxMessage.Type reports. An unset field holds
    /// mbCoeEmergency.
    /// </summary>
    public enum MailboxType : int
    {
        mbCoeEmergency = 0,
        mbSoeNotification = 1,
        mbSoeSlaveInfo = 2,
        mbVoe = 3,
    }
}
