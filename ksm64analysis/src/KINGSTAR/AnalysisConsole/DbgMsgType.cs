namespace RennoLix.KINGSTAR.AnalysisConsole
{
  // Values from "LOG_MSGType.h".
  public enum DbgMsgType
  {
    /// <summary>
    /// Values are fixed numbers rather than implicit ones because there are gaps, e.g. 0x08 and
    /// 0x09 are unused and dbgUser jumps to 0x1E.
    /// </summary>
    dbgError = 0x00000000,
    dbgStatus = 0x00000001,
    dbgScanBus = 0x00000002,
    dbgConfig = 0x00000003,
    dbgMailbox = 0x0000004,
    dbgSynchronization = 0x00000005,
    dbgCommand = 0x00000006,
    dbgBufferFull = 0x00000007,
    /// <summary>
    /// Trace types start at 0x0A; the gap after dbgBufferFull keeps them apart from status types.
    /// </summary>
    dbgTraceAcyXmit = 0x0000000A,
    dbgTraceAcyRcv = 0x0000000B,
    dbgTraceMbXmit = 0x0000000C,
    dbgTraceMbRcv = 0x0000000D,
    dbgTraceDcXmit = 0x0000000E,
    dbgTraceDcRecv = 0x0000000F,
    dbgTraceCyXmit = 0x00000010,
    dbgTraceCyRcv = 0x00000011,
    dbgTraceWr = 0x00000012,
    dbgTraceRd = 0x00000013,
    dbgTraceRwXmit = 0x00000014,
    dbgTraceRwRcv = 0x00000015,
    dbgTraceApi = 0x00000016,
    dbgTraceInterpolation = 0x00000017,
    dbgTracePid = 0x00000018,
    dbgTraceSynchronization = 0x00000019,
    /// <summary>
    /// dbgUser is 30, which still fits a 32-bit type bitmap such as MessageTypeMap.
    /// </summary>
    dbgUser = 0x0000001E,

    /// <summary>
    /// This is NOT an actual KS in-built type.
    /// This value is intended to notify that the CAT/LOGR parser has issues
    /// and may not be firing as intended, so that it can be identified 
    /// and fixed as soon as possible.
    /// </summary>
    MSG_PARSE_ERROR = 99999,
  }
}
