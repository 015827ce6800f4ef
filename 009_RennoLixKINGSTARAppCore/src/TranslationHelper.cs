using KsLanguage;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.OpcUa;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Maps enums to localized strings from LAN. Every switch ends in a default that throws only
    /// when KDebugger reports a debug or unit-test run; otherwise it returns a fallback, so a
    /// screen never fails over a missing label.
    /// </summary>
    public static class TranslationHelper
    {
        public static string ToTranslation(this UserRole value)
        {
            switch (value)
            {
                case UserRole.Anonymous: return LAN.USER_ROLE_ANONYMOUS;
                case UserRole.Api: return LAN.USER_ROLE_API;
                case UserRole.Full: return LAN.USER_ROLE_FULL;
                case UserRole.Hmi: return LAN.USER_ROLE_HMI;
                case UserRole.Local: return LAN.USER_ROLE_LOCAL;
                // An unmapped role shows its raw enum name, such as "Full", instead of localized
                // text.
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static string ToTranslation(this KsLogVariable value)
        {
            switch (value)
            {
                // None has a translated label so that "no variable" can appear as a list entry
                // like any other choice.
                case KsLogVariable.None: return LAN.NONE;
                case KsLogVariable.ActualPosition: return LAN.LOG_ACTUAL_POSITION;
                case KsLogVariable.ActualVelocity: return LAN.LOG_ACTUAL_VELOCITY;
                case KsLogVariable.ActualTorque: return LAN.LOG_ACTUAL_TORQUE;
                case KsLogVariable.ActualCurrent: return LAN.LOG_ACTUAL_CURRENT;
                case KsLogVariable.FollowingError: return LAN.LOG_FOLLOWING_ERROR;
                case KsLogVariable.InternalPosition: return LAN.LOG_INTERNAL_POSITION;
                case KsLogVariable.CommandPosition: return LAN.LOG_COMMAND_POSITION;
                case KsLogVariable.CommandVelocity: return LAN.LOG_COMMAND_VELOCITY;
                case KsLogVariable.CommandTorque: return LAN.LOG_COMMAND_TORQUE;
                case KsLogVariable.CommandAcceleration: return LAN.LOG_COMMAND_ACCELERATION;
                case KsLogVariable.CommandJerk: return LAN.LOG_COMMAND_JERK;
                case KsLogVariable.Input: return LAN.LOG_INPUT;
                case KsLogVariable.Output: return LAN.LOG_OUTPUT;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static string ToTranslation(this McHomingMode value)
        {
            switch (value)
            {
                case McHomingMode.OnPosition: return LAN.HOMING_ON_POSITION;
                case McHomingMode.Latch: return LAN.HOMING_LATCH;
                case McHomingMode.Sensor: return LAN.HOMING_SENSOR;
                case McHomingMode.Soft: return LAN.HOMING_SOFT;
                case McHomingMode.Slave: return LAN.HOMING_SLAVE;
                case McHomingMode.SlaveManual: return LAN.HOMING_SLAVE_MANUAL;
                // A homing mode added to the enum without a case here shows up untranslated in
                // release builds and throws in debug builds and tests.
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static string ToTranslation(this McDirection value)
        {
            switch (value)
            {
                case McDirection.Positive: return LAN.POSITIVE_DIRECTION;
                case McDirection.Negative: return LAN.NEGATIVE_DIRECTION;
                case McDirection.Current: return LAN.CURRENT_DIRECTION;
                case McDirection.Shortest: return LAN.SHORTEST_DIRECTION;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// The same cases must be added to ToTranslatedToolTip below, or the item gets a translated
        /// label but an untranslated tooltip.
        /// </summary>
        public static string ToTranslation(this McProfileType value)
        {
            switch (value)
            {
                case McProfileType.UnitPerSecond: return LAN.UNIT_PER_SECOND;
                case McProfileType.DelayInSecond: return LAN.DELAY_IN_SECOND;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Falls back to the enum name, so an unmapped value gets the same string for label and
        /// tooltip.
        /// </summary>
        public static string ToTranslatedToolTip(this McProfileType value)
        {
            switch (value)
            {
                case McProfileType.UnitPerSecond: return LAN.UNIT_PER_SECOND_TOOLTIP;
                case McProfileType.DelayInSecond: return LAN.DELAY_IN_SECOND_TOOLTIP;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static string ToTranslation(this KsAccessMode value)
        {
            switch (value)
            {
                case KsAccessMode.Position: return LAN.POSITION;
                case KsAccessMode.PositionOptVelocity: return LAN.POSITION_OPT_VELOCITY;
                case KsAccessMode.Velocity: return LAN.VELOCITY;
                case KsAccessMode.VelocityOptPosition: return LAN.VELOCITY_OPT_POSITION;
                case KsAccessMode.Torque: return LAN.TORQUE;
                // The access-mode resource names are shortened (TOR for torque) and do not follow
                // the enum names, so they cannot be built from the enum name.
                case KsAccessMode.PositionOptVelocityOptTorque: return LAN.POSITION_OPT_VELOCITY_OPT_TOR;
                case KsAccessMode.VelocityOptPositionOptTorque: return LAN.VELOCITY_OPT_POSITION_OPT_TOR;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Must cover the same values as ToTranslation above; ToBindingItem calls both for every
        /// access mode.
        /// </summary>
        public static string ToTranslatedToolTip(this KsAccessMode value)
        {
            switch (value)
            {
                case KsAccessMode.Position: return LAN.ACCESS_MODE_POSITION_TOOLTIP;
                case KsAccessMode.PositionOptVelocity: return LAN.ACCESS_MODE_POS_VEL_TOOLTIP;
                case KsAccessMode.Velocity: return LAN.ACCESS_MODE_VELOCITY_TOOLTIP;
                case KsAccessMode.VelocityOptPosition: return LAN.ACCESS_MODE_VEL_POS_TOOLTIP;
                case KsAccessMode.Torque: return LAN.ACCESS_MODE_TOR_TOOLTIP;
                case KsAccessMode.PositionOptVelocityOptTorque: return LAN.ACCESS_MODE_POS_VEL_TOR_TOOLTIP;
                case KsAccessMode.VelocityOptPositionOptTorque: return LAN.ACCESS_MODE_VEL_POS_TOR_TOOLTIP;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Each language is shown in the current UI language, not in its own, because the text
        /// comes from LAN like every other label.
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
        /// Cases are grouped by area for reading only; switch order does not affect the result.
        /// </summary>
        public static string ToTranslation(this KsError value)
        {
            switch (value)
            {
                // Error management
                case KsError.NoError: return LAN.ERR_NOERROR;
                case KsError.Busy: return LAN.ERR_BUSY;
                case KsError.NullParameter: return LAN.ERR_NULLPARAMETER;
                case KsError.WrongParameter: return LAN.ERR_WRONGPARAMETER;
                case KsError.SubsystemNotRunning: return LAN.ERR_SUBSYSTEMNOTRUNNING;
                case KsError.LinkBusy: return LAN.ERR_LINKBUSY;
                case KsError.NoLicense: return LAN.ERR_NOLICENSE;
                case KsError.WrongEnvironment: return LAN.ERR_WRONGENVIRONMENT;
                case KsError.VariableUnavailable: return LAN.ERR_VARIABLEUNAVAILABLE;
                case KsError.VariableSizeIncoherent: return LAN.ERR_VARIABLESIZEINCOHERENT;
                case KsError.UserCancelled: return LAN.ERR_USERCANCELLED;
                case KsError.Timeout: return LAN.ERR_TIMEOUT;

                // Initialization
                case KsError.NoNICSelected: return LAN.ERR_NONICSELECTED;
                case KsError.NICNotFound: return LAN.ERR_NICNOTFOUND;
                case KsError.LinkDisconnected: return LAN.ERR_LINKDISCONNECTED;
                case KsError.NoSlave: return LAN.ERR_NOSLAVE;
                case KsError.UnknownSlave: return LAN.ERR_UNKNOWNSLAVE;
                case KsError.NoMemory: return LAN.ERR_NOMEMORY;
                case KsError.NoFile: return LAN.ERR_NOFILE;
                case KsError.IncorrectFormat: return LAN.ERR_INCORRECTFORMAT;
                case KsError.WrongDeviceCount: return LAN.ERR_WRONGDEVICECOUNT;
                case KsError.InitFailed: return LAN.ERR_INITFAILED;
                case KsError.PreOpFailed: return LAN.ERR_PREOPFAILED;
                case KsError.SafeOpFailed: return LAN.ERR_SAFEOPFAILED;
                case KsError.OpFailed: return LAN.ERR_OPFAILED;
                case KsError.DcFailed: return LAN.ERR_DCFAILED;
                case KsError.MdpFailed: return LAN.ERR_MDPFAILED;
                case KsError.Failed: return LAN.ERR_FAILED;
                case KsError.FileVersionNotSupported: return LAN.ERR_FILEVERSIONNOTSUPPORTED;

                // Motion
                case KsError.WrongControlMode: return LAN.ERR_WRONGCONTROLMODE;
                case KsError.CommandBufferFull: return LAN.ERR_COMMANDBUFFERFULL;
                case KsError.InvalidHandle: return LAN.ERR_INVALIDHANDLE;
                case KsError.WrongAxisState: return LAN.ERR_WRONGAXISSTATE;
                case KsError.NoSensorDefined: return LAN.ERR_NOSENSORDEFINED;
                case KsError.FollowingError: return LAN.ERR_FOLLOWINGERROR;
                case KsError.MinimumLimit: return LAN.ERR_MINIMUMLIMIT;
                case KsError.MaximumLimit: return LAN.ERR_MAXIMUMLIMIT;
                case KsError.CommandJump: return LAN.ERR_COMMANDJUMP;

                // SDO
                case KsError.SdoToggleBit: return LAN.ERR_SDOTOGGLEBIT;
                case KsError.SdoTimeout: return LAN.ERR_SDOTIMEOUT;
                case KsError.SdoCommandSpecifier: return LAN.ERR_SDOCOMMANDSPECIFIER;
                case KsError.SdoOutOfMemory: return LAN.ERR_SDOOUTOFMEMORY;
                case KsError.SdoUnsupportedAccess: return LAN.ERR_SDOUNSUPPORTEDACCESS;
                case KsError.SdoWriteOnly: return LAN.ERR_SDOWRITEONLY;
                case KsError.SdoReadOnly: return LAN.ERR_SDOREADONLY;
                case KsError.SdoSubIndexReadOnly: return LAN.ERR_SDOSUBINDEXREADONLY;
                case KsError.SdoNoCompleteAccess: return LAN.ERR_SDONOCOMPLETEACCESS;
                case KsError.SdoObjectTooLong: return LAN.ERR_SDOOBJECTTOOLONG;
                case KsError.SdoObjectInPdo: return LAN.ERR_SDOOBJECTINPDO;
                case KsError.SdoObjectNotExist: return LAN.ERR_SDOOBJECTNOTEXIST;
                case KsError.SdoNoPdoMapping: return LAN.ERR_SDONOPDOMAPPING;
                case KsError.SdoPdoLengthExceeded: return LAN.ERR_SDOPDOLENGTHEXCEEDED;
                case KsError.SdoParameterIncompatible: return LAN.ERR_SDOPARAMETERINCOMPATIBLE;
                case KsError.SdoInternalIncompatible: return LAN.ERR_SDOINTERNALINCOMPATIBLE;
                case KsError.SdoHardwareError: return LAN.ERR_SDOHARDWAREERROR;
                case KsError.SdoLengthIncorrect: return LAN.ERR_SDOLENGTHINCORRECT;
                case KsError.SdoLengthTooHigh: return LAN.ERR_SDOLENGTHTOOHIGH;
                case KsError.SdoLengthTooLow: return LAN.ERR_SDOLENGTHTOOLOW;
                case KsError.SdoSubIndexNotExist: return LAN.ERR_SDOSUBINDEXNOTEXIST;
                case KsError.SdoValueOutOfRange: return LAN.ERR_SDOVALUEOUTOFRANGE;
                case KsError.SdoValueTooHigh: return LAN.ERR_SDOVALUETOOHIGH;
                case KsError.SdoValueTooLow: return LAN.ERR_SDOVALUETOOLOW;
                case KsError.SdoMaxBelowMin: return LAN.ERR_SDOMAXBELOWMIN;
                case KsError.SdoGeneralError: return LAN.ERR_SDOGENERALERROR;
                case KsError.SdoCannotTransfer: return LAN.ERR_SDOCANNOTTRANSFER;
                case KsError.SdoCannotTransferLocal: return LAN.ERR_SDOCANNOTTRANSFERLOCAL;
                case KsError.SdoWrongState: return LAN.ERR_SDOWRONGSTATE;
                case KsError.SdoDictionaryNotAvailable: return LAN.ERR_SDODICTIONARYNOTAVAILABLE;

                // Codes outside the commented groups are listed singly; each still needs its own
                // resource string.
                case KsError.FeatureUnavailable: return LAN.ERR_FEATURE_UNAVAILABLE;
                case KsError.FunctionInUse: return LAN.ERR_FUNCTION_IN_USE;
                case KsError.SlaveRejected: return LAN.ERR_SLAVE_REJECTED;

                case KsError.NotDefined: return LAN.ERR_NOT_DEFINED;

                case KsError.WrongSubsystemState: return LAN.ERR_WRONG_SUBSYSTEM_STATE;
                case KsError.WrongSlaveState: return LAN.ERR_WRONG_SLAVE_STATE;

                case KsError.ThreadCreation: return LAN.ERR_THREAD_CREATION;
                case KsError.Cabling: return LAN.ERR_CABLING;
                case KsError.PacketLost: return LAN.ERR_PACKET_LOST;
                case KsError.InvalidCycleTime: return LAN.ERR_INVALID_CYCLE_TIME;
                case KsError.SystemOverload: return LAN.ERR_SYSTEM_OVERLOAD;
                case KsError.Watchdog: return LAN.ERR_WATCHDOG;
                case KsError.UnexpectedData: return LAN.ERR_UNEXPECTED_DATA;
                case KsError.SlaveState: return LAN.ERR_SLAVE_STATE;
                case KsError.ConfigurationMismatch: return LAN.ERR_CONFIGURATION_MISMATCH;

                case KsError.WrongGroupState: return LAN.ERR_WRONG_GROUP_STATE;
                case KsError.UnstableTuning: return LAN.ERR_UNSTABLE_TUNING;
                case KsError.StaleTuning: return LAN.ERR_STALE_TUNING;

                // OPC UA client
                case KsError.OpcDisconnected: return LAN.ERR_OPC_DISCONNECTED;
                case KsError.OpcUserAccessDenied: return LAN.ERR_OPC_USER_ACCESS_DENIED;
                case KsError.OpcServiceException: return LAN.ERR_OPC_SERVICE_EXCEPTION;
                case KsError.OpcNodeNotFound: return LAN.ERR_OPC_NODE_NOT_FOUND;
                case KsError.OpcTimeout: return LAN.ERR_OPC_TIMEOUT;
                case KsError.OpcFileInUse: return LAN.ERR_OPC_FILE_IN_USE;

                // Unlike the other switches, the fallback asks KsException for a message instead
                // of returning the enum name, so an unmapped code still gets readable text.
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return KsException.GetMessage(value);
            }
        }

        /// <summary>
        /// Adds the enum name after the localized text, so a log or message box stays searchable in
        /// any language. Example: Timeout becomes "&lt;translated text&gt; (KsError.Timeout)".
        /// </summary>
        public static string ToTranslationWithOriginalValue(this KsError value)
        {
            // If the value has no named member, {value} gives its number, and the text after
            // "KsError." is a number.
            return $"{value.ToTranslation()} (KsError.{value})";
        }

        public static string ToTranslation(this McControlMode value)
        {
            switch (value)
            {
                // NotSet has its own label so that a mode that was never assigned shows as text
                // rather than an empty field.
                case McControlMode.NotSet: return LAN.NOT_SET_MODE;
                case McControlMode.Manual: return LAN.MANUAL_MODE;

                // Direct control
                case McControlMode.DirectPosition: return LAN.DIRECT_POSITION_MODE;
                case McControlMode.DirectVelocity: return LAN.DIRECT_VELOCITY_MODE;
                case McControlMode.DirectTorque: return LAN.DIRECT_TORQUE_MODE;

                // PID control
                case McControlMode.PidVelocity: return LAN.PID_VELOCITY_MODE;
                case McControlMode.PidTorque: return LAN.PID_TORQUE_MODE;

                // The master modes come directly after the PID group with no heading.
                case McControlMode.MasterPosition: return LAN.MASTER_POSITION_MODE;
                case McControlMode.MasterVelocity: return LAN.MASTER_VELOCITY_MODE;
                case McControlMode.MasterTorque: return LAN.MASTER_TORQUE_MODE;

                // Slave control
                case McControlMode.SlaveInterpolation: return LAN.SLAVE_INTERPOLATION_MODE;

                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static string ToTranslation(this KsLogSeverity value)
        {
            switch (value)
            {
                case KsLogSeverity.Debug: return LAN.LOG_DEBUG;
                case KsLogSeverity.Info: return LAN.LOG_INFO;
                case KsLogSeverity.Warning: return LAN.LOG_WARNING;
                case KsLogSeverity.Error: return LAN.LOG_ERROR;
                case KsLogSeverity.Fatal: return LAN.LOG_FATAL;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static string ToTranslation(this EthercatState value)
        {
            switch (value)
            {
                // None shows as the "unknown" text, not as "none", matching the "Unknown"
                // abbreviation below.
                case EthercatState.None: return LAN.ECAT_UNKNOWN;
                case EthercatState.Offline: return LAN.ECAT_OFFLINE;
                case EthercatState.Init: return LAN.ECAT_INIT;
                case EthercatState.Preop: return LAN.ECAT_PREOP;
                case EthercatState.Boot: return LAN.ECAT_BOOT;
                case EthercatState.Safeop: return LAN.ECAT_SAFEOP;
                case EthercatState.Op: return LAN.ECAT_OP;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Returns fixed English words, never LAN strings, so these labels do not change when the
        /// UI language changes. The hyphens in "Pre-Op" and "Safe-Op" are part of the text.
        /// </summary>
        public static string ToAbbreviation(this EthercatState value)
        {
            switch (value)
            {
                // Must cover the same states as ToTranslation above; a new state needs a case in
                // both switches.
                case EthercatState.None: return "Unknown";
                case EthercatState.Offline: return "Offline";
                case EthercatState.Init: return "Init";
                case EthercatState.Preop: return "Pre-Op";
                case EthercatState.Boot: return "Boot";
                case EthercatState.Safeop: return "Safe-Op";
                case EthercatState.Op: return "Op";
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static string ToTranslation(this AxisState value)
        {
            switch (value)
            {
                // Cases follow the declared order of the states; a state added to AxisState needs
                // a case here, or release builds show its raw enum name.
                case AxisState.Offline: return LAN.OFFLINE;
                case AxisState.CommError: return LAN.COMMUNICATION_ERROR;
                case AxisState.MotionError: return LAN.MOTION_ERROR;
                case AxisState.Disabled: return LAN.DISABLED;
                case AxisState.Locked: return LAN.LOCKED;
                case AxisState.Standstill: return LAN.STANDSTILL;
                case AxisState.Homing: return LAN.HOMING;
                case AxisState.DiscreteMotion: return LAN.DISCRETE_MOTION;
                case AxisState.ContinuousMotion: return LAN.CONTINUOUS_MOTION;
                case AxisState.SynchronizedMotion: return LAN.SYNCHRONIZED_MOTION;

                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }
    }
}
