/*
 * Defines IApiSubsystem, the contract an application sees, which hands out five modules: I/O
 * access, servo control, SDO access, PLCopen motion commands, and the EtherCAT link that creates,
 * initializes, starts and stops the runtime. Subsystem implements that contract as a partial
 * class, so its members may be spread over several declarations; other files already refer to its
 * nested SubsystemStatus and SlaveStatus types. This declaration only adds the private KSFunctions
 * enum, so the enum can be used only from inside Subsystem. It is a flat list of function
 * identifiers grouped as backplane, servo, IO, SDO and motion commands, and only its first member
 * has an explicit value.
 */
using System.Windows;

//  EtherCAT
//  For Kingstar Package

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// This is the general interface that the API shall pass to the application.
    /// The API must be able to provide at least those modules.
    /// An application written for an older API shall must have all his methods also available from within a newer API version.
    /// </summary>
    public interface IApiSubsystem
    {
        /// <summary>
        /// IO module holds all reference to IO and SDO/PDO including objects dictionnary
        /// </summary>
        IIOModule IO { get; }

        /// <summary>
        /// Server motor holds all references and methods for controling the servo motor in speed, position and for torque
        /// </summary>
        IServoAmplifier Servo { get; }

        /// <summary>
        /// SDO object allows to read, write and read the objects directory
        /// </summary>
        ISdoObject SDO { get; }

        /// <summary>
        /// Implements the PLC open commands for servo motors and axis groups.
        /// </summary>
        IPLCopen MC { get; }

        /// <summary>
        /// Controls the Real Time subsystem and network along with options and settings
        /// </summary>
        IEtherCATLink Link { get; }
    }

    /// <summary>
    /// Manages the Realtime Kingstar System 3.8
    /// </summary>
    public partial class Subsystem : IApiSubsystem
    {
        #region Unmanaged code

        /// <summary>
        /// UNMANAGED CODE - List of all RTX functions for External Functions API
        /// </summary>
        private enum KSFunctions
        {
            /// <summary>
            /// UNMANAGED CODE - Backplane
            /// </summary>
            eKSCreate = 1,
            /// <summary>
            /// eKSCreate is pinned to 1 and every later member is one more than the member before
            /// it, so eKSSetNIC becomes 2 and eKSSetInterpolation 3. The value of any member is
            /// therefore its one-based position in the list.
            /// </summary>
            eKSSetNIC,
            eKSSetInterpolation,
            eKSSetAccessMode,
            eKSSetVerbosity,
            eKSEnableFeatureServoInput,
            eKSEnableFeatureServoOutput,
            eKSEnableFeatureInternalPos,
            eKSEnableFeatureTorqueCtrl,
            eKSEnableFeatureSynchronizedMop,
            eKSEnableAutoRestart,
            eKSEnableAutoRepair,
            eKSEnableAutoConfig,
            /// <summary>
            /// Inserting, removing or reordering any member shifts the value of every member after
            /// it. For example, adding one entry above this line moves eKSStart from 14 to 15 and
            /// renumbers everything below as well.
            /// </summary>
            eKSStart,
            eKSStarted,
            eGetStartupError,
            eKSRestart,
            eKSRestartSlave,
            eKSStop,
            eGetEcatSts,
            eSlaveGetByID,
            eGetInterpolation,
            eGetAccessMode,
            eGetVerbosity,
            eGetFeature,
            eUseAliases,
            eAliasUsed,

            // SERVO
            eConfigureServoCount,
            /// <summary>
            /// The grouping comments do not restart the numbering: eAliasUsed ends the backplane
            /// group at 27, so eConfigureServoCount continues at 28 and eConfigureServo is 29.
            /// </summary>
            eConfigureServo,
            eServoGetByIndex,
            eSetServoAlias,
            eServoGetStatus,
            eGetServoControlMode,
            eServoSetControlMode,
            eGetServoInterpolation,
            eSetServoInterpolation,
            eStepperSetFullStep,
            eSetServoTargetPosition,
            eServoSetVel,
            eSetServoTorque,
            eSetServoTorqueOffset,
            eServoSetHomingMode,
            eReadServoDI,
            eReadServoDO,
            eWriteServoDO,
            eServoOn,
            eServoOff,
            eServoSetEcamSlave,
            eServoSetGantrySlave,
            eSetServoToPidCtrl,
            eServoRemoveSlave,
            eServoAlmReset,
            eServoCfgParam,
            eServoReadParam,
            eSetServoMotionUseMs,
            eServoMoveCfg,
            eServoHomeCfg,
            eServoSetHomeInput,
            eServoSetMaxSensor,
            eServoSetMinSensor,
            eServoSetEncRes,
            eServoSetPitch,
            eServoSetPitchRatio,
            eSetServoCPU,
            eSetServoIntCPU,
            eReverseServoPolarity,
            eServoUseMM,
            eSetServoReverse,
            eServoUseIntPos,
            eServoPidCfg,
            eServoSimplePid,
            eServoSetVelPid,
            eServoSetTorPid,
            eServoMoveJog,
            eMoveServoGantryTune,
            eSetGantryTuneCfg,
            eServoMoveRel,
            eServoMoveAbs,
            eServoDefineRel,
            eServoDefineAbs,
            eServoSimuRel,
            eServoSimuAbs,
            eServoMove,
            eServoStop,
            eServoQuickStop,
            eServoGetPos,
            eServoGetIntPos,
            eServoGetSetPos,
            eServoGetVel,
            eServoGetTarVel,
            eServoGetTor,
            eServoGetTargetTor,
            eServoGetTorOff,
            eServoSetPos,
            eServoSetIntPos,
            eSetServoFeedback,
            eServoGetPosErr,
            eGantryGetPosErr,
            eGantrySetMaxErr,
            eServoGetMotionSts,
            eHomeGetSts,
            eHomeStart,
            eHomeAbort,
            // IO DCL
            eConfigureIoCount,
            /// <summary>
            /// The servo identifiers run up to eHomeAbort at 103, so the IO group opens with
            /// eConfigureIoCount at 104 and eConfigureIo at 105.
            /// </summary>
            eConfigureIo,
            eIOGetByIndex,
            eSetIOAlias,
            eWriteBit,
            eWriteWord,
            eWriteWordB,
            eWriteDWord,
            eWriteDWordB,
            eReadOutBit,
            eReadOutWord,
            eReadOutWordB,
            eReadOutDWord,
            eReadOutDWordB,
            eForceInpBit,
            eForceInpWord,
            eForceInpDWord,
            eReadInpBit,
            eReadInpWord,
            eReadInpWordB,
            eReadInpDWord,
            eReadInpDWordB,
            eGetPlcMemoryPointer,
            eWriteMemoryBit,
            eWriteMemoryByte,
            eWriteMemoryWord,
            eWriteMemoryDWord,
            eWriteMemoryLWord,
            eReadMemoryBit,
            eReadMemoryByte,
            eReadMemoryWord,
            eReadMemoryDWord,
            eReadMemoryLWord,
            eEcamTableDefine,
            eEcamTableRead,
            // SDO direct access
            eSdoReadParam,
            /// <summary>
            /// eEcamTableRead closes the IO group at 138, which leaves the two SDO direct-access
            /// members at 139 and 140.
            /// </summary>
            eSdoWriteParam,
            // MC Command
            eMC_AbortCommand,
            /// <summary>
            /// eMC_AbortCommand takes 141 and eMC_Power takes 142. This single-axis and group
            /// motion command block runs up to eMC_GroupReset at 185.
            /// </summary>
            eMC_Power,
            eMC_Home,
            eMC_Stop,
            eMC_Halt,
            eMC_MoveAbsolute,
            eMC_MoveRelative,
            eMC_MoveAdditive,
            eMC_MoveSuperimposed,
            eMC_HaltSuperimposed,
            eMC_MoveVelocity,
            eMC_MoveContinuousAbsolute,
            eMC_MoveContinuousRelative,
            eMC_SetPosition,
            eMC_SetOverride,
            eMC_ReadParameter,
            eMC_ReadBoolParameter,
            eMC_WriteParameter,
            eMC_WriteBoolParameter,
            eMC_ReadDigitalInput,
            eMC_ReadDigitalOutput,
            eMC_WriteDigitalOutput,
            eMC_ReadActualPosition,
            eMC_ReadActualVelocity,
            eMC_ReadActualTorque,
            eMC_ReadStatus,
            eMC_ReadMotionState,
            eMC_ReadAxisInfo,
            eMC_ReadAxisError,
            eMC_Reset,
            eMC_AddAxisToGroup,
            eMC_RemoveAxisFromGroup,
            eMC_UngroupAllAxes,
            eMC_GroupReadConfiguration,
            eMC_GroupEnable,
            eMC_GroupDisable,
            eMC_GroupSetPosition,
            eMC_GroupReadActualPosition,
            eMC_GroupReadActualVelocity,
            eMC_GroupReadActualAcceleration,
            eMC_GroupStop,
            eMC_GroupHalt,
            eMC_GroupReadStatus,
            eMC_GroupReadError,
            eMC_GroupReset,
            // New MC command from V3.7.9
            eMC_MoveLinearAbsolute,
            /// <summary>
            /// This group continues the sequence from eMC_MoveLinearAbsolute at 186. It mixes
            /// linear moves with byte, word and dword parameter access, and eScanBus ends it at
            /// 194.
            /// </summary>
            eMC_MoveLinearRelative,
            eEC_ReadByteParameter,
            eEC_ReadWordParameter,
            eEC_ReadDWordParameter,
            eEC_WriteByteParameter,
            eEC_WriteWordParameter,
            eEC_WriteDWordParameter,
            eScanBus,
            // From V3.8
            eMC_Jog,
            /// <summary>
            /// eMC_Jog opens this group at 195, so eMC_Inch is 196. This is the longest block, and
            /// it ends with eServoGetTorPid at 249.
            /// </summary>
            eMC_Inch,
            eMC_MoveLinearAdditive,
            eMC_MoveCircularAbsolute,
            eMC_MoveCircularRelative,
            eMC_MoveCircularAdditive,
            eMC_Log,
            eMC_CamTableSelect,
            eMC_CamIn,
            eMC_CamOut,
            eMC_GroupSetOverride,
            eMC_GroupAbortCommand,
            eMC_GearIn,
            eMC_GearOut,
            eMC_GearInPos,
            eGetLinkState,
            eGetServoAvailableControlModes,
            eCommandTest,
            eMC_TouchProbe,
            eMC_AbortTrigger,
            eMC_DigitalCamSwitch,
            eGetServoCustomInput1,
            eGetServoCustomInput2,
            eSetServoCustomOutput1,
            eSetServoCustomOutput2,
            eEC_ReadFile,
            eEC_WriteFile,
            eGetDCSystemTime,
            eConfigHeartbeat,
            ePulseHeartbeat,
            eSetSlaveEoeIp,
            eConfigLinkedDevice,
            eAoeReadSdoObject,
            eAoeWriteSdoObject,
            eAoeReadCommand,
            eAoeWriteCommand,
            eAoeWriteControlCommand,
            eAoeReadWriteCommand,
            eMC_GroupJog,
            eMC_GroupInch,
            eEC_ReadStringParameter,
            eEC_WriteStringParameter,
            eEnableDcMasterShift,
            eForceServoDI,
            eReadSdoODList,
            eReadSdoObjectDescription,
            eReadSdoEntryDescription,
            eGetSubsystemStatus,
            /// <summary>
            /// eStartFromConfiguration has the value 243, counted from eMC_Inch at 196 plus its 47
            /// places further down the list.
            /// </summary>
            eStartFromConfiguration,
            eSetVirtualAxis,
            eEnableDcCheck,
            eMC_CamInfo,
            eMC_CamSimulate,
            eServoGetVelPid,
            eServoGetTorPid,

            /// <summary>
            /// The blank line above carries no value, so eGetConfiguredServoCount follows
            /// eServoGetTorPid directly as 250.
            /// </summary>
            eGetConfiguredServoCount,
            eGetConfiguredIoCount,
            eGetServoAlias,
            eGetIOAlias,
            eMC_MoveHelicalAbsolute,
            eMC_MoveHelicalRelative,
            eMC_MoveHelicalAdditive,
            /// <summary>
            /// eTestDevice is the last member, at 257; the trailing comma after it is allowed by C#
            /// and adds no member. A new identifier appended after it would get 258 and leave every
            /// existing value unchanged, unlike an insertion earlier in the list.
            /// </summary>
            eTestDevice,

        }

        #endregion
    }
}
