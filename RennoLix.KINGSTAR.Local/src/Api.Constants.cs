namespace RennoLix.KINGSTAR.Local.Api
{
    // Places and sizes in the command memory that the code names; the values are those of the same
    // exchanges in the K4 API (013), which spells them as numbers.

    /// <summary>Sizes of the command block's fields.</summary>
    internal static class Const
    {
        /// <summary>The width of an int slot of the command block.</summary>
        internal const int IntLength = sizeof(int);
    }

    /// <summary>The header of the command block: function id, status word, then the request.</summary>
    internal enum ApiMemoryOffset
    {
        FunctionCode = 0,
        ReturnValue = 4,
        Request = 8,
    }

    /// <summary>Lengths of the fields of a reply.</summary>
    internal enum KsParamID
    {
        /// <summary>A command status record (KsCommandStatus): handle, value length and flags, 52 bytes.</summary>
        PARAM_RETCODE = 52,
    }

    /// <summary>
    /// Where a command's status record follows its request (GetCommandStatus reads the status at
    /// these offsets).
    /// </summary>
    internal enum KsStatus
    {
        AXIS_STATUS = 12,
        AXIS_POWER = 24,
        AXIS_CAM_SWITCH = 28,
        AXIS_TOUCHPROBE = 40,
        AXIS_CYCLIC_SWITCH = 48,
    }

    /// <summary>The status record GetCommandStatus sends (KSOFF_) and gets back (KSOFF_R_).</summary>
    internal enum KsApiConstants
    {
        KSOFF_HANDLE = 8,
        KSOFF_VALUE_LENGTH = 24,
        KSOFF_DONE = 28,
        KSOFF_IN_SYNC_LATCH = 32,
        KSOFF_IN_VELOCITY = 36,
        KSOFF_BUSY = 40,
        KSOFF_ACTIVE = 44,
        KSOFF_COMMAND_ABORTED = 48,
        KSOFF_ERROR = 52,
        KSOFF_ERROR_ID = 56,
        KSOFF_R_HANDLE = 64,
        KSOFF_R_VALUE_LENGTH = 80,
        KSOFF_R_DONE = 84,
        KSOFF_R_IN_SYNC_LATCH = 88,
        KSOFF_R_IN_VELOCITY = 92,
        KSOFF_R_BUSY = 96,
        KSOFF_R_ACTIVE = 100,
        KSOFF_R_COMMAND_ABORTED = 104,
        KSOFF_R_ERROR = 108,
        KSOFF_R_ERROR_ID = 112,
        KSOFF_R_VALUE = 120,
    }

    /// <summary>Int-slot indexes of the variable replies.</summary>
    internal enum KsMemoryIndex
    {
        _3_KS_MEMORY_INDEX_RECALC_VARIABLES = 3,
        _6_KS_MEMORY_INDEX_GET_VARIABLES_RET = 6,
        _42_KS_MEMORY_INDEX_GET_VARIABLES_RET_TYPE = 42,
    }

    internal static class KsConstValues
    {
        /// <summary>Int slots of one variable entry in the GetVariables reply.</summary>
        internal const int _38_VARIABLE_DATA_SIZE = 38;
    }

    /// <summary>The handle of a status whose value is a buffer.</summary>
    internal enum KsType : ulong
    {
        KS_TYPE_BUFFER = 6,
    }
}
