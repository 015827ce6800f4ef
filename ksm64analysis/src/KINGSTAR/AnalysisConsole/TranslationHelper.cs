/*
 * Turns logging enums into display text. Message types and sources use the localized strings in
 * KsLanguage.LAN. Coordinate systems and severities use fixed English words. Every overload
 * handles a value it does not list the same way: it calls
 * KDebugger.ThrowExceptionIfDebugOrUnitTest and, if that call returns, falls back to the enum's
 * own name.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class TranslationHelper
    {
        /// <summary>
        /// This also covers dbgBufferFull and MSG_PARSE_ERROR, which neither list in
        /// GetMessageTypes contains, so entries of those types still get text.
        /// </summary>
        public static string ToTranslation(this DbgMsgType value)
        {
            switch (value)
            {
                case DbgMsgType.dbgError: return KsLanguage.LAN.DBG_ERROR;
                case DbgMsgType.dbgStatus: return KsLanguage.LAN.DBG_STATUS;
                case DbgMsgType.dbgScanBus: return KsLanguage.LAN.DBG_SCANBUS;
                case DbgMsgType.dbgConfig: return KsLanguage.LAN.DBG_CONFIG;
                case DbgMsgType.dbgMailbox: return KsLanguage.LAN.DBG_MAILBOX;
                case DbgMsgType.dbgSynchronization: return KsLanguage.LAN.DBG_SYNCHRONIZATION;
                case DbgMsgType.dbgCommand: return KsLanguage.LAN.DBG_COMMAND;
                case DbgMsgType.dbgBufferFull: return KsLanguage.LAN.BUFFER_FULL;
                case DbgMsgType.dbgTraceAcyXmit: return KsLanguage.LAN.DBG_TRACE_ACY_XMIT;
                case DbgMsgType.dbgTraceAcyRcv: return KsLanguage.LAN.DBG_TRACE_ACY_RCV;
                case DbgMsgType.dbgTraceMbXmit: return KsLanguage.LAN.DBG_TRACE_MB_XMIT;
                case DbgMsgType.dbgTraceMbRcv: return KsLanguage.LAN.DBG_TRACE_MB_RCV;
                case DbgMsgType.dbgTraceDcXmit: return KsLanguage.LAN.DBG_TRACE_DC_XMIT;
                case DbgMsgType.dbgTraceDcRecv: return KsLanguage.LAN.DBG_TRACE_DC_RECV;
                case DbgMsgType.dbgTraceCyXmit: return KsLanguage.LAN.DBG_TRACE_CY_XMIT;
                case DbgMsgType.dbgTraceCyRcv: return KsLanguage.LAN.DBG_TRACE_CY_RCV;
                case DbgMsgType.dbgTraceWr: return KsLanguage.LAN.DBG_TRACE_WR;
                case DbgMsgType.dbgTraceRd: return KsLanguage.LAN.DBG_TRACE_RD;
                case DbgMsgType.dbgTraceRwXmit: return KsLanguage.LAN.DBG_TRACE_RW_XMIT;
                case DbgMsgType.dbgTraceRwRcv: return KsLanguage.LAN.DBG_TRACE_RW_RCV;
                case DbgMsgType.dbgTraceApi: return KsLanguage.LAN.DBG_TRACE_API;
                case DbgMsgType.dbgTraceInterpolation: return KsLanguage.LAN.DBG_TRACE_INTERPOLATION;
                case DbgMsgType.dbgTracePid: return KsLanguage.LAN.DBG_TRACE_PID;
                case DbgMsgType.dbgTraceSynchronization: return KsLanguage.LAN.DBG_TRACE_SYNCHRONIZATION;
                case DbgMsgType.dbgUser: return KsLanguage.LAN.DBG_USER;
                case DbgMsgType.MSG_PARSE_ERROR: return KsLanguage.LAN.MSG_PARSE_ERROR;
            }

            // If the debugger call returns, the raw enum name is shown instead of a translation.
            KDebugger.ThrowExceptionIfDebugOrUnitTest();
            return value.ToString();
        }

        /// <summary>
        /// Each source listed, logUser included, maps to a localized label;
        /// GetSourceTypesExceptUser leaves logUser out only where sources are listed.
        /// </summary>
        public static string ToTranslation(this KsLogSource value)
        {
            switch (value)
            {
                case KsLogSource.logEthercat: return KsLanguage.LAN.LOG_ETHERCAT;
                case KsLogSource.logAxis: return KsLanguage.LAN.LOG_AXIS;
                case KsLogSource.logGroup: return KsLanguage.LAN.LOG_GROUP;
                case KsLogSource.logInput: return KsLanguage.LAN.LOG_INPUT_VAL;
                case KsLogSource.logOutput: return KsLanguage.LAN.LOG_OUTPUT_VAL;
                case KsLogSource.logSlave: return KsLanguage.LAN.LOG_SLAVE;
                case KsLogSource.logModule: return KsLanguage.LAN.LOG_MODULE;
                case KsLogSource.logCam: return KsLanguage.LAN.LOG_CAM;
                case KsLogSource.logUser: return KsLanguage.LAN.LOG_USER;
            }

            KDebugger.ThrowExceptionIfDebugOrUnitTest();
            return value.ToString();
        }

        /// <summary>
        /// These names are fixed English words, not taken from the language table.
        /// </summary>
        public static string ToTranslation(this McCoordSystem value)
        {
            switch (value)
            {
                case McCoordSystem.mcAxisCoordSystem: return "Axis";
                case McCoordSystem.mcMachineCoordSystem: return "Machine";
                case McCoordSystem.mcProductCoordSystem: return "Product";
            }

            KDebugger.ThrowExceptionIfDebugOrUnitTest();
            return value.ToString();
        }

        /// <summary>
        /// Fixed English words, independent of the language table; ToBindingItem uses them as the
        /// text for severity choices.
        /// </summary>
        public static string ToTranslation(this KsLogSeverity value)
        {
            switch (value)
            {
                case KsLogSeverity.logDebug: return "Debug";
                case KsLogSeverity.logError: return "Error";
                case KsLogSeverity.logFatal: return "Fatal";
                case KsLogSeverity.logInfo: return "Info";
                case KsLogSeverity.logWarning: return "Warning";
            }

            KDebugger.ThrowExceptionIfDebugOrUnitTest();
            return value.ToString();
        }
    }
}
