namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// This enum defines each data type which will be recorded as a LogEntry field.
  /// Their values are listed in a KsLogDataType C++ enum, which is defined in 
  /// Kingstar.api.log.h, as of Kingstar 4.5.4.1. 
  /// This enum is crucial to CAT log, as each data field will need to refer to it
  /// for their serialization / deserialization.
  /// </summary>
  public enum CppLogDataType
  {
    // Actual error info is of 4 bytes each, and is handled specially - VisibilityValues.cs
    [ByteLength(4)]
    t_KsError,

    /// <summary>
    /// Each enum value here is written as a 4-byte data type code, so members must keep their
    /// declared order; inserting one shifts every later value.
    /// </summary>
    [ByteLength(4)]
    t_AoeError,

    [ByteLength(4)]
    t_CoeError,

    [ByteLength(4)]
    t_FoeError,

    [ByteLength(4)]
    t_SoeError,

    [ByteLength(4)]
    t_EscError,

    #region Standard types

    /// <summary>
    /// The ByteLength values give how many bytes a field takes in log memory; a wrong length
    /// desynchronises every field after it in the record.
    /// </summary>
    [ByteLength(4)]
    t_ULONG,

    [ByteLength(2)]
    t_USHORT,

    [ByteLength(1)]
    t_UCHAR,

    [ByteLength(1)]
    t_CHAR,

    [ByteLength(4)]
    t_int,

    [ByteLength(8)]
    t_INT64,

    #endregion Standard types

    /// <summary>
    /// The data type code itself is logged as a 4-byte value, matching the width of the C++ enum.
    /// </summary>
    [ByteLength(4)]
    t_KsLogDataType,

    // t_KsPrintFormat determines how the next data is displayed.
    // Supported format types are listed in KsPrintFormat.
    // CAT only need Read and use KS75 display if t_KsPrintFormat is not specified.
    [ByteLength(4)]
    t_KsPrintFormat,

    /// <summary>
    /// Eight bytes, an IEEE double as written by the C++ side.
    /// </summary>
    [ByteLength(8)]
    t_double,

    // Stored as 4 bytes in C++ but as one byte in Kingstar C SDK.
    // See Kingstar.api.log.h.
    // Always use 4, as CAT only deals with C++ logging data output.
    // Not padded, stored as 4-byte to increment memory read by 4-byte chunks
    [ByteLength(4)]
    t_BOOL,

    #region Added in CAT

    /// <summary>
    /// Members added here are placed after the C++ values, so existing codes keep their numbers.
    /// </summary>
    [ByteLength(8)]
    t_ULONGLONG,

    [ByteLength(4)]
    t_McCoordSystem,

    [ByteLength(4)]
    t_EthercatState,

    [ByteLength(4)]
    t_AxisState,

    [ByteLength(4)]
    t_McControlMode,

    [ByteLength(4)]
    t_GroupState,

    [ByteLength(4)]
    t_McKinType,

    #endregion
  }
}
