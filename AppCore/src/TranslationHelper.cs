/*
 * Maps enum values from the user-role, logging, motion, EtherCAT, module, language and error
 * domains to display strings, mostly LAN strings. Each mapping method is a switch with one case
 * per handled member. Any other value reaches a default branch that calls
 * KDebugger.ThrowExceptionIfDebugOrUnitTest first and, if that call returns, falls back to a
 * non-LAN string. KsError is the only type whose fallback is KsException.GetMessage instead of the
 * enum's own name, and ToAbbreviation is the only method that returns fixed literal text.
 * EnumBindingHelper builds its BindingItem text and tooltips from several of these methods.
 */
using KsLanguage;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.OpcUa;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class TranslationHelper
    {
        /// <summary>
        /// Anonymous, Api, Full, Hmi and Local each have a LAN key. Any other UserRole value takes
        /// the default branch.
        /// </summary>
        public static string ToTranslation(this UserRole value)
        {
            switch (value)
            {
                case UserRole.Anonymous: return LAN.USER_ROLE_ANONYMOUS;
                case UserRole.Api: return LAN.USER_ROLE_API;
                case UserRole.Full: return LAN.USER_ROLE_FULL;
                case UserRole.Hmi: return LAN.USER_ROLE_HMI;
                case UserRole.Local: return LAN.USER_ROLE_LOCAL;
                default:
                    // The fallback below runs only if this call returns normally. In that case the
                    // caller gets the enum's own name, and for a number with no member, such as
                    // (UserRole)42, C# enum formatting yields "42".
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Supplies Text for the log-variable BindingItems. logNone uses the general NONE key
        /// rather than a LOG_ key.
        /// </summary>
        public static string ToTranslation(this KsLogVariable value)
        {
            switch (value)
            {
                case KsLogVariable.logNone: return LAN.NONE;
                case KsLogVariable.logActualPosition: return LAN.LOG_ACTUAL_POSITION;
                case KsLogVariable.logActualVelocity: return LAN.LOG_ACTUAL_VELOCITY;
                case KsLogVariable.logActualTorque: return LAN.LOG_ACTUAL_TORQUE;
                case KsLogVariable.logActualCurrent: return LAN.LOG_ACTUAL_CURRENT;
                case KsLogVariable.logFollowingError: return LAN.LOG_FOLLOWING_ERROR;
                // The displayed label does not follow the member name here: logSecondEncoder is
                // shown with the LOG_INTERNAL_POSITION text.
                case KsLogVariable.logSecondEncoder: return LAN.LOG_INTERNAL_POSITION;
                // All five interpolation members use LOG_COMMAND_ keys. For example,
                // logInterpolationVelocity displays LOG_COMMAND_VELOCITY, so users see these
                // channels as command values.
                case KsLogVariable.logInterpolationPosition: return LAN.LOG_COMMAND_POSITION;
                case KsLogVariable.logInterpolationVelocity: return LAN.LOG_COMMAND_VELOCITY;
                case KsLogVariable.logInterpolationTorque: return LAN.LOG_COMMAND_TORQUE;
                case KsLogVariable.logInterpolationAcceleration: return LAN.LOG_COMMAND_ACCELERATION;
                case KsLogVariable.logInterpolationJerk: return LAN.LOG_COMMAND_JERK;
                // The digital input and output words are labelled with the short LOG_INPUT and
                // LOG_OUTPUT keys.
                case KsLogVariable.logDigitalInputs: return LAN.LOG_INPUT;
                case KsLogVariable.logDigitalOutputs: return LAN.LOG_OUTPUT;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Supplies Text for the homing-mode BindingItems. Six homing modes are mapped, each to a
        /// HOMING_ key.
        /// </summary>
        public static string ToTranslation(this McHomingMode value)
        {
            switch (value)
            {
                case McHomingMode.homingOnPosition: return LAN.HOMING_ON_POSITION;
                case McHomingMode.homingLatch: return LAN.HOMING_LATCH;
                case McHomingMode.homingSensor: return LAN.HOMING_SENSOR;
                case McHomingMode.homingSoft: return LAN.HOMING_SOFT;
                case McHomingMode.homingSlave: return LAN.HOMING_SLAVE;
                case McHomingMode.homingSlaveManual: return LAN.HOMING_SLAVE_MANUAL;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Four directions are mapped. mcShortestWay is shown with SHORTEST_DIRECTION, and
        /// mcCurrentDirection with CURRENT_DIRECTION.
        /// </summary>
        public static string ToTranslation(this McDirection value)
        {
            switch (value)
            {
                case McDirection.mcPositiveDirection: return LAN.POSITIVE_DIRECTION;
                case McDirection.mcNegativeDirection: return LAN.NEGATIVE_DIRECTION;
                case McDirection.mcCurrentDirection: return LAN.CURRENT_DIRECTION;
                case McDirection.mcShortestWay: return LAN.SHORTEST_DIRECTION;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Two profile types are handled. The same two members must also appear in
        /// ToTranslatedToolTip below; a value missing from one switch falls into that switch's
        /// default branch on its own.
        /// </summary>
        public static string ToTranslation(this McProfileType value)
        {
            switch (value)
            {
                case McProfileType.profileUnitPerSecond: return LAN.UNIT_PER_SECOND;
                case McProfileType.profileDelayInSecond: return LAN.DELAY_IN_SECOND;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// The tooltip counterpart of the method above. Each case returns the _TOOLTIP variant of
        /// the key used for the label.
        /// </summary>
        public static string ToTranslatedToolTip(this McProfileType value)
        {
            switch (value)
            {
                case McProfileType.profileUnitPerSecond: return LAN.UNIT_PER_SECOND_TOOLTIP;
                case McProfileType.profileDelayInSecond: return LAN.DELAY_IN_SECOND_TOOLTIP;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    // The tooltip fallback is the plain enum name, so an unmapped value shows the
                    // same untranslated string as both label and tooltip.
                    return value.ToString();
            }
        }

        /// <summary>
        /// The keys follow the order of the letters in the member name. For example, accessPosVel
        /// shows POSITION_OPT_VELOCITY and accessVelPosTor shows VELOCITY_OPT_POSITION_OPT_TOR, so
        /// the two orderings of the same quantities get different labels.
        /// </summary>
        public static string ToTranslation(this KsAccessMode value)
        {
            switch (value)
            {
                case KsAccessMode.accessPos: return LAN.POSITION;
                case KsAccessMode.accessPosVel: return LAN.POSITION_OPT_VELOCITY;
                case KsAccessMode.accessVel: return LAN.VELOCITY;
                case KsAccessMode.accessVelPos: return LAN.VELOCITY_OPT_POSITION;
                case KsAccessMode.accessTor: return LAN.TORQUE;
                case KsAccessMode.accessPosVelTor: return LAN.POSITION_OPT_VELOCITY_OPT_TOR;
                case KsAccessMode.accessVelPosTor: return LAN.VELOCITY_OPT_POSITION_OPT_TOR;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// This switch lists the same seven access modes as ToTranslation, each with an
        /// ACCESS_MODE_ tooltip key. Adding a mode to only one of the two switches leaves the other
        /// with the raw enum name.
        /// </summary>
        public static string ToTranslatedToolTip(this KsAccessMode value)
        {
            switch (value)
            {
                case KsAccessMode.accessPos: return LAN.ACCESS_MODE_POSITION_TOOLTIP;
                case KsAccessMode.accessPosVel: return LAN.ACCESS_MODE_POS_VEL_TOOLTIP;
                case KsAccessMode.accessVel: return LAN.ACCESS_MODE_VELOCITY_TOOLTIP;
                case KsAccessMode.accessVelPos: return LAN.ACCESS_MODE_VEL_POS_TOOLTIP;
                case KsAccessMode.accessTor: return LAN.ACCESS_MODE_TOR_TOOLTIP;
                case KsAccessMode.accessPosVelTor: return LAN.ACCESS_MODE_POS_VEL_TOR_TOOLTIP;
                case KsAccessMode.accessVelPosTor: return LAN.ACCESS_MODE_VEL_POS_TOR_TOOLTIP;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Only en_us, zh_tw and zh_cn are mapped. Any other SupportedLanguages value shows its
        /// enum identifier through the default branch.
        /// </summary>
        public static string ToTranslation(this LanManager.SupportedLanguages value)
        {
            switch (value)
            {
                case LanManager.SupportedLanguages.en_us: return LAN.EN_US;
                case LanManager.SupportedLanguages.zh_tw: return LAN.ZH_TW;
                case LanManager.SupportedLanguages.zh_cn: return LAN.ZH_CN;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Cases are grouped under comment headings: error management, initialization, motion, SDO,
        /// a run of later codes and the OPC UA client. Every handled code returns a fixed LAN key,
        /// and the error-free code errNoError is also translated.
        /// </summary>
        public static string ToTranslation(this KsError value)
        {
            switch (value)
            {
                // Error management
                case KsError.errNoError: return LAN.ERR_NOERROR;
                case KsError.errBusy: return LAN.ERR_BUSY;
                case KsError.errNullParameter: return LAN.ERR_NULLPARAMETER;
                case KsError.errWrongParameter: return LAN.ERR_WRONGPARAMETER;
                case KsError.errSubsystemNotRunning: return LAN.ERR_SUBSYSTEMNOTRUNNING;
                case KsError.errLinkBusy: return LAN.ERR_LINKBUSY;
                case KsError.errNoLicense: return LAN.ERR_NOLICENSE;
                case KsError.errWrongEnvironment: return LAN.ERR_WRONGENVIRONMENT;
                case KsError.errVariableUnavailable: return LAN.ERR_VARIABLEUNAVAILABLE;
                case KsError.errVariableSizeIncoherent: return LAN.ERR_VARIABLESIZEINCOHERENT;
                case KsError.errUserCancelled: return LAN.ERR_USERCANCELLED;
                case KsError.errTimeout: return LAN.ERR_TIMEOUT;

                // Initialization
                case KsError.errNoNicSelected: return LAN.ERR_NONICSELECTED;
                case KsError.errNicNotFound: return LAN.ERR_NICNOTFOUND;
                case KsError.errLinkDisconnected: return LAN.ERR_LINKDISCONNECTED;
                case KsError.errNoSlave: return LAN.ERR_NOSLAVE;
                case KsError.errUnknownSlave: return LAN.ERR_UNKNOWNSLAVE;
                case KsError.errNoMemory: return LAN.ERR_NOMEMORY;
                case KsError.errNoFile: return LAN.ERR_NOFILE;
                case KsError.errIncorrectFormat: return LAN.ERR_INCORRECTFORMAT;
                case KsError.errWrongDeviceCount: return LAN.ERR_WRONGDEVICECOUNT;
                case KsError.errInitFailed: return LAN.ERR_INITFAILED;
                case KsError.errPreOpFailed: return LAN.ERR_PREOPFAILED;
                case KsError.errSafeOpFailed: return LAN.ERR_SAFEOPFAILED;
                case KsError.errOpFailed: return LAN.ERR_OPFAILED;
                case KsError.errDcFailed: return LAN.ERR_DCFAILED;
                case KsError.errMdpFailed: return LAN.ERR_MDPFAILED;
                case KsError.errFailed: return LAN.ERR_FAILED;
                case KsError.errFileVersionNotSupported: return LAN.ERR_FILEVERSIONNOTSUPPORTED;

                // Motion
                case KsError.errWrongControlMode: return LAN.ERR_WRONGCONTROLMODE;
                case KsError.errCommandBufferFull: return LAN.ERR_COMMANDBUFFERFULL;
                case KsError.errInvalidHandle: return LAN.ERR_INVALIDHANDLE;
                case KsError.errWrongAxisState: return LAN.ERR_WRONGAXISSTATE;
                case KsError.errNoSensorDefined: return LAN.ERR_NOSENSORDEFINED;
                case KsError.errFollowingError: return LAN.ERR_FOLLOWINGERROR;
                case KsError.errMinimumLimit: return LAN.ERR_MINIMUMLIMIT;
                case KsError.errMaximumLimit: return LAN.ERR_MAXIMUMLIMIT;
                case KsError.errCommandJump: return LAN.ERR_COMMANDJUMP;

                // SDO
                case KsError.errSdoToggleBit: return LAN.ERR_SDOTOGGLEBIT;
                case KsError.errSdoTimeout: return LAN.ERR_SDOTIMEOUT;
                case KsError.errSdoCommandSpecifier: return LAN.ERR_SDOCOMMANDSPECIFIER;
                case KsError.errSdoOutOfMemory: return LAN.ERR_SDOOUTOFMEMORY;
                case KsError.errSdoUnsupportedAccess: return LAN.ERR_SDOUNSUPPORTEDACCESS;
                case KsError.errSdoWriteOnly: return LAN.ERR_SDOWRITEONLY;
                case KsError.errSdoReadOnly: return LAN.ERR_SDOREADONLY;
                case KsError.errSdoSubindexReadOnly: return LAN.ERR_SDOSUBINDEXREADONLY;
                case KsError.errSdoNoCompleteAccess: return LAN.ERR_SDONOCOMPLETEACCESS;
                case KsError.errSdoObjectTooLong: return LAN.ERR_SDOOBJECTTOOLONG;
                case KsError.errSdoObjectInPdo: return LAN.ERR_SDOOBJECTINPDO;
                case KsError.errSdoObjectNotExist: return LAN.ERR_SDOOBJECTNOTEXIST;
                case KsError.errSdoNoPdoMapping: return LAN.ERR_SDONOPDOMAPPING;
                case KsError.errSdoPdoLengthExceeded: return LAN.ERR_SDOPDOLENGTHEXCEEDED;
                case KsError.errSdoParameterIncompatible: return LAN.ERR_SDOPARAMETERINCOMPATIBLE;
                case KsError.errSdoInternalIncompatible: return LAN.ERR_SDOINTERNALINCOMPATIBLE;
                case KsError.errSdoHardwareError: return LAN.ERR_SDOHARDWAREERROR;
                case KsError.errSdoLengthIncorrect: return LAN.ERR_SDOLENGTHINCORRECT;
                case KsError.errSdoLengthTooHigh: return LAN.ERR_SDOLENGTHTOOHIGH;
                case KsError.errSdoLengthTooLow: return LAN.ERR_SDOLENGTHTOOLOW;
                case KsError.errSdoSubindexNotExist: return LAN.ERR_SDOSUBINDEXNOTEXIST;
                case KsError.errSdoValueOutOfRange: return LAN.ERR_SDOVALUEOUTOFRANGE;
                case KsError.errSdoValueTooHigh: return LAN.ERR_SDOVALUETOOHIGH;
                case KsError.errSdoValueTooLow: return LAN.ERR_SDOVALUETOOLOW;
                case KsError.errSdoMaxBelowMin: return LAN.ERR_SDOMAXBELOWMIN;
                case KsError.errSdoGeneralError: return LAN.ERR_SDOGENERALERROR;
                case KsError.errSdoCannotTransfer: return LAN.ERR_SDOCANNOTTRANSFER;
                case KsError.errSdoCannotTransferLocal: return LAN.ERR_SDOCANNOTTRANSFERLOCAL;
                case KsError.errSdoWrongState: return LAN.ERR_SDOWRONGSTATE;
                case KsError.errSdoDictionaryNotAvailable: return LAN.ERR_SDODICTIONARYNOTAVAILABLE;

                // From here on, keys use underscores between words (ERR_FEATURE_UNAVAILABLE),
                // unlike the joined form above (ERR_NOLICENSE). The key for a code therefore
                // cannot be derived mechanically from its name.
                case KsError.errFeatureUnavailable: return LAN.ERR_FEATURE_UNAVAILABLE;
                case KsError.errFunctionInUse: return LAN.ERR_FUNCTION_IN_USE;
                case KsError.errSlaveRejected: return LAN.ERR_SLAVE_REJECTED;

                case KsError.errNotDefined: return LAN.ERR_NOT_DEFINED;

                // Subsystem and slave state mismatches have their own keys. These are separate
                // from errSlaveState further down, which maps to ERR_SLAVE_STATE.
                case KsError.errWrongSubsystemState: return LAN.ERR_WRONG_SUBSYSTEM_STATE;
                case KsError.errWrongSlaveState: return LAN.ERR_WRONG_SLAVE_STATE;

                case KsError.errThreadCreation: return LAN.ERR_THREAD_CREATION;
                case KsError.errCabling: return LAN.ERR_CABLING;
                case KsError.errPacketLost: return LAN.ERR_PACKET_LOST;
                case KsError.errInvalidCycleTime: return LAN.ERR_INVALID_CYCLE_TIME;
                case KsError.errSystemOverload: return LAN.ERR_SYSTEM_OVERLOAD;
                case KsError.errWatchdog: return LAN.ERR_WATCHDOG;
                case KsError.errUnexpectedData: return LAN.ERR_UNEXPECTED_DATA;
                case KsError.errSlaveState: return LAN.ERR_SLAVE_STATE;
                case KsError.errConfigurationMismatch: return LAN.ERR_CONFIGURATION_MISMATCH;

                // Group-state and tuning codes are the last ones before the OPC UA client group.
                case KsError.errWrongGroupState: return LAN.ERR_WRONG_GROUP_STATE;
                case KsError.errUnstableTuning: return LAN.ERR_UNSTABLE_TUNING;
                case KsError.errStaleTuning: return LAN.ERR_STALE_TUNING;

                // OPC UA client
                case KsError.errOpcDisconnected: return LAN.ERR_OPC_DISCONNECTED;
                case KsError.errOpcUserAccessDenied: return LAN.ERR_OPC_USER_ACCESS_DENIED;
                case KsError.errOpcServiceException: return LAN.ERR_OPC_SERVICE_EXCEPTION;
                case KsError.errOpcNodeNotFound: return LAN.ERR_OPC_NODE_NOT_FOUND;
                case KsError.errOpcTimeout: return LAN.ERR_OPC_TIMEOUT;
                case KsError.errOpcFileInUse: return LAN.ERR_OPC_FILE_IN_USE;

                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    // For an unmapped code the caller gets whatever KsException.GetMessage
                    // produces instead of the bare identifier. This is also what
                    // ToTranslationWithOriginalValue puts in front of its suffix.
                    return KsException.GetMessage(value);
            }
        }

        /// <summary>
        /// Adds the enum name after the localized text, so a log or message box stays searchable in
        /// any language. Example: Timeout becomes "&lt;translated text&gt; (KsError.errTimeout)".
        /// </summary>
        public static string ToTranslationWithOriginalValue(this KsError value)
        {
            // ToTranslation may take its default branch for an unmapped code, but the suffix is
            // built separately from value.ToString(). The enum name is therefore present in every
            // result, whatever the translation step returned.
            return $"{value.ToTranslation()} (KsError.{value})";
        }

        /// <summary>
        /// Covers the not-set and manual modes plus the direct, PID, master-interpolation and
        /// slave-interpolation families, each mapped to a _MODE key.
        /// </summary>
        public static string ToTranslation(this McControlMode value)
        {
            switch (value)
            {
                case McControlMode.modeNotSet: return LAN.NOT_SET_MODE;
                case McControlMode.modeManual: return LAN.MANUAL_MODE;

                // Direct control
                case McControlMode.modeDirectPos: return LAN.DIRECT_POSITION_MODE;
                case McControlMode.modeDirectVel: return LAN.DIRECT_VELOCITY_MODE;
                case McControlMode.modeDirectTor: return LAN.DIRECT_TORQUE_MODE;

                // PID control
                case McControlMode.modePidVel: return LAN.PID_VELOCITY_MODE;
                case McControlMode.modePidTor: return LAN.PID_TORQUE_MODE;

                // The three modeMasterInt members have no heading. They map to
                // MASTER_POSITION_MODE, MASTER_VELOCITY_MODE and MASTER_TORQUE_MODE, without the
                // word interpolation that the slave entry's key carries.
                case McControlMode.modeMasterIntPos: return LAN.MASTER_POSITION_MODE;
                case McControlMode.modeMasterIntVel: return LAN.MASTER_VELOCITY_MODE;
                case McControlMode.modeMasterIntTor: return LAN.MASTER_TORQUE_MODE;

                // Slave control
                case McControlMode.modeSlaveInt: return LAN.SLAVE_INTERPOLATION_MODE;

                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Only Axis and IO are mapped. Every other ModuleType value shows its enum name through
        /// the default branch.
        /// </summary>
        public static string ToTranslation(this ModuleType value)
        {
            switch (value)
            {
                case ModuleType.Axis: return LAN.AXIS;
                case ModuleType.IO: return LAN.IO;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Five severities, from logDebug through logFatal, each map to the LOG_ key of the same
        /// word.
        /// </summary>
        public static string ToTranslation(this KsLogSeverity value)
        {
            switch (value)
            {
                case KsLogSeverity.logDebug: return LAN.LOG_DEBUG;
                case KsLogSeverity.logInfo: return LAN.LOG_INFO;
                case KsLogSeverity.logWarning: return LAN.LOG_WARNING;
                case KsLogSeverity.logError: return LAN.LOG_ERROR;
                case KsLogSeverity.logFatal: return LAN.LOG_FATAL;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Handles the same seven EtherCAT states as ToAbbreviation below, but through LAN keys. A
        /// state added to only one of the two switches gets its raw enum name from the other.
        /// </summary>
        public static string ToTranslation(this EthercatState value)
        {
            switch (value)
            {
                case EthercatState.ecatUnknown: return LAN.ECAT_UNKNOWN;
                case EthercatState.ecatOffline: return LAN.ECAT_OFFLINE;
                case EthercatState.ecatInit: return LAN.ECAT_INIT;
                case EthercatState.ecatPreOP: return LAN.ECAT_PREOP;
                case EthercatState.ecatBoot: return LAN.ECAT_BOOT;
                case EthercatState.ecatSafeOP: return LAN.ECAT_SAFEOP;
                case EthercatState.ecatOP: return LAN.ECAT_OP;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Returns fixed English literals rather than LAN strings, so the result is the same in
        /// every UI language. Two-word states are hyphenated: ecatPreOP gives "Pre-Op" and
        /// ecatSafeOP gives "Safe-Op".
        /// </summary>
        public static string ToAbbreviation(this EthercatState value)
        {
            switch (value)
            {
                case EthercatState.ecatUnknown: return "Unknown";
                case EthercatState.ecatOffline: return "Offline";
                case EthercatState.ecatInit: return "Init";
                case EthercatState.ecatPreOP: return "Pre-Op";
                case EthercatState.ecatBoot: return "Boot";
                case EthercatState.ecatSafeOP: return "Safe-Op";
                case EthercatState.ecatOP: return "Op";
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    // The fallback is the enum name, such as "ecatOP" style text, rather than the
                    // short form used by the cases above.
                    return value.ToString();
            }
        }

        /// <summary>
        /// Ten axis states map to LAN keys without an AXIS or state prefix. For example,
        /// axisStandStill gives STANDSTILL and axisOffline gives OFFLINE.
        /// </summary>
        public static string ToTranslation(this AxisState value)
        {
            switch (value)
            {
                case AxisState.axisOffline: return LAN.OFFLINE;
                case AxisState.axisCommunicationError: return LAN.COMMUNICATION_ERROR;
                case AxisState.axisMotionError: return LAN.MOTION_ERROR;
                case AxisState.axisDisabled: return LAN.DISABLED;
                case AxisState.axisLocked: return LAN.LOCKED;
                case AxisState.axisStandStill: return LAN.STANDSTILL;
                case AxisState.axisHoming: return LAN.HOMING;
                case AxisState.axisDiscreteMotion: return LAN.DISCRETE_MOTION;
                case AxisState.axisContinuousMotion: return LAN.CONTINUOUS_MOTION;
                case AxisState.axisSynchronizedMotion: return LAN.SYNCHRONIZED_MOTION;

                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    // As in every other switch except KsError's, an unmapped AxisState reaches the
                    // caller as its enum name, after the KDebugger call returns.
                    return value.ToString();
            }
        }
    }
}
