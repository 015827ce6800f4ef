namespace RennoLix.KINGSTAR.API
{
    // The older KSM protocol's own layout constants and device record, written from their callers
    // in Subsystem*.cs (offsets in the API block at APIOffset of KSMSpace).

    /// <summary>Result code at +4, arguments and replies from +8.</summary>
    internal static class APIDATAParms
    {
        public const int hbREADY = 4;
        public const int pDATA = 8;
    }

    /// <summary>Offset of the first command argument in the API block.</summary>
    internal static class APicmdPara
    {
        public const int APICmdParaOffset = 8;
    }

    /// <summary>Fixed width of a device name in the API block.</summary>
    internal static class CharDef
    {
        public const int NAME_MAX = 64;
    }

    /// <summary>Waits of the PLCopen calls: the API mutex, then the link's acknowledge.</summary>
    internal static class API_Timing
    {
        public const int FBCallTimeoutInterval = 1000;
        public const int AckTimeoutInterval = 10000;
    }

    /// <summary>Field offsets of MC_MoveContinuousAbsolute (laid out like MC_MoveAbsolute).</summary>
    internal enum PLCopen_MoveContiAbs_APISMem
    {
        OffsetToManagerIndex = 8, OffsetToQueueIndex = 12, OffsetToContinuousUpdate = 16, OffsetToPosition = 20,
        OffsetToEndVelocity = 28, OffsetToVelocity = 36, OffsetToAcceleration = 44, OffsetToDeceleration = 52,
        OffsetToJerk = 60, OffsetToDirection = 68, OffsetToBufferMode = 72, OffsetToInEndVelocity = 76,
        OffsetToBusy = 80, OffsetToActive = 84, OffsetToCommandAborted = 88, OffsetToError = 92, OffsetToErrorID = 96,
    }

    /// <summary>Field offsets of MC_MoveContinuousRelative.</summary>
    internal enum PLCopen_MoveContiRel_APISMem
    {
        OffsetToManagerIndex = 8, OffsetToQueueIndex = 12, OffsetToContinuousUpdate = 16, OffsetToDistance = 20,
        OffsetToEndVelocity = 28, OffsetToVelocity = 36, OffsetToAcceleration = 44, OffsetToDeceleration = 52,
        OffsetToJerk = 60, OffsetToBufferMode = 68, OffsetToInEndVelocity = 72, OffsetToBusy = 76,
        OffsetToActive = 80, OffsetToCommandAborted = 84, OffsetToError = 88, OffsetToErrorID = 92,
    }

    /// <summary>Field offsets of MC_SetPosition.</summary>
    internal enum PLCopen_SetPos_APISMem
    {
        OffsetToManagerIndex = 8, OffsetToQueueIndex = 12, OffsetToPosition = 16, OffsetToRelative = 24,
        OffsetToExecutionMode = 28, OffsetToDone = 32, OffsetToBusy = 36, OffsetToError = 40, OffsetToErrorID = 44,
    }

    /// <summary>Field offsets of MC_SetOverride.</summary>
    internal enum PLCopen_SetOverride_APISMem
    {
        OffsetToManagerIndex = 8, OffsetToEnable = 12, OffsetToVelFactor = 16, OffsetToAccFactor = 24,
        OffsetToJerkFactor = 32, OffsetToEnabled = 40, OffsetToBusy = 44, OffsetToError = 48, OffsetToErrorID = 52,
    }

    public partial class Subsystem
    {
        internal const int Timeout1s = 1000;
        internal const int Timeout10s = 10000;

        /// <summary>
        /// The link's full status as GetFullStatus reads it.
        /// </summary>
        public struct SubsystemStatus
        {
            public bool Created;
            public bool Started;
            public KSM_State State;
            public int SlaveCount;
            public IoModuleState[] IoStates;
            public AxisState[] AxisStates;
        }

        /// <summary>
        /// One EtherCAT device as the KSM link reports it (IO modules and servo amplifiers).
        /// </summary>
        public struct SlaveStatus
        {
            public string Name;
            public uint VendorId;
            public uint ProductCode;
            public uint RevisionNumber;
            public uint SerialNumber;
            public uint SlaveId;
            public ushort AliasAddress;
            public ushort PhysAddress;
            public EcatState SlaveState;
            public ushort Status;
            public double Pitch;
            public uint EncoderRes;
            public uint InputLength;
            public uint OutputLength;
            public uint CycleTime;
            public uint VariableIndexOffset;
        }
    }
}
