/*
 * Decodes one fixed-size record from a log memory stream into a LogEntry. ParseEntry seeks to the
 * record's type field and then reads, in order, the type, format id, timestamp, two source-or-user
 * ints, the 256-byte message and the 128-byte data block. That is 408 bytes, and with the 8 bytes
 * before the type field it makes up the 416-byte slot. Entries are either created new or recycled
 * from a caller-supplied queue. If reading or decoding fails, the entry is marked MSG_PARSE_ERROR
 * and carries a hex dump in place of its text.
 */
using RennoLix.KINGSTAR.Base;
using KsLanguage;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using static RennoLix.KINGSTAR.AppCore.BinaryHelper;
using static RennoLix.KINGSTAR.AnalysisConsole.LogMemoryConstants;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// チャンネルメモリに格納された、まだ読み出されていない Message を Entry に解析する処理
    /// </summary>
    public class EntryParser
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly Queue<LogEntry> _entriesBuffer;
        private readonly Stream _logMemory;
        private readonly bool _readRuntimeLogEntry;

        /// <summary>
        /// Scratch buffers reused by every call, so one parser must not be used from two threads at
        /// once.
        /// </summary>
        private readonly byte[] msgbuff = new byte[RAW_MESSAGE_SIZE];
        private readonly byte[] intbuff = new byte[4];
        private readonly byte[] doublebuff = new byte[8];
        private readonly byte[] dbgMsgBuff = new byte[LogMemoryConstants.DEBUG_MESSAGE_SIZE];

        public EntryParser(Stream logMemory, bool readUserLogEntry, Queue<LogEntry> entriesBuffer = null)
        {
            _logMemory = logMemory;
            // Stored inverted: true reads the two header ints as source and source index, false
            // reads them as user severity and category.
            _readRuntimeLogEntry = !readUserLogEntry;
            _entriesBuffer = entriesBuffer;
        }

        /// <summary>
        /// チャンネルメモリ DBGMSG[index] の logEntry
        /// </summary>
        public LogEntry ParseEntry(int index, bool readFromDbgMessageDirectly = false)
        {
            // Called outside the try block, so an empty recycle queue throws to the caller instead
            // of producing a parse-error entry.
            var logEntry = GetEntry(_entriesBuffer);
            // For index 2 the type field is at 72 + 2 * 416 = 904. With readFromDbgMessageDirectly
            // set, the stream is read from offset 0 instead.
            var dbgMsgTypeOffset = readFromDbgMessageDirectly
                ? 0
                : DBGMSGTYPE_OFFSET + index * DEBUG_MESSAGE_SIZE;

            try
            {
                _logMemory.Seek(dbgMsgTypeOffset, SeekOrigin.Begin);
                _logMemory.Read(intbuff, 0, 4);
                logEntry.MessageType = (DbgMsgType)(BitConverter.ToInt32(intbuff, 0));

                _logMemory.Read(intbuff, 0, 4);
                logEntry.FormatId = BitConverter.ToInt32(intbuff, 0);

                _logMemory.Read(doublebuff, 0, 8);
                var ticks = EntryParser.GetUtcTicks(doublebuff);

                logEntry.UtcTime = new DateTime(ticks);
                // Adds the local zone's UTC offset as it is now, not as it was at the entry's
                // time.
                logEntry.LocalTime = new DateTime(ticks + TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Ticks);

                _logMemory.Read(intbuff, 0, 4);

                if (_readRuntimeLogEntry)
                {
                    logEntry.Source = (KsLogSource)BitConverter.ToInt32(intbuff, 0);
                }
                else
                {
                    logEntry.Source = KsLogSource.logUser;
                    logEntry.UserLogSeverity = (KsLogSeverity)BitConverter.ToInt32(intbuff, 0);
                }

                _logMemory.Read(intbuff, 0, 4);

                if (_readRuntimeLogEntry)
                {
                    logEntry.SourceIndex = BitConverter.ToInt32(intbuff, 0);
                }
                else
                {
                    logEntry.UserCategory = BitConverter.ToInt32(intbuff, 0);
                }

                _logMemory.Read(msgbuff, 0, RAW_MESSAGE_SIZE);

                logEntry.RawMessage = Constants.Encoding.GetString(msgbuff).TrimEnd('\0'); // fill with NULL

                // Reads into the entry's existing Data array, which must hold at least DATA_SIZE
                // bytes.
                _logMemory.Read(logEntry.Data, 0, DATA_SIZE);

                logEntry.UpdateReadonlyProperties();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());

                logEntry.MessageType = DbgMsgType.MSG_PARSE_ERROR;
                // Dumps DEBUG_MESSAGE_SIZE bytes starting at the type field as hex. If that read
                // also throws, the exception leaves this method.
                logEntry.RawMessage = GetMessageStartedFromDbgMsgType(dbgMsgTypeOffset);

                _logger.Error("message (from DbgMsgType to Data): " + logEntry.RawMessage);
            }

            return logEntry;
        }

        public static long GetUtcTicks(byte[] doublebuff)
        {
            // Reads the 8 bytes as a 64-bit integer, not a double, and adds a fixed tick offset. A
            // result outside the DateTime tick range becomes 0, which is DateTime.MinValue.
            var ticks = BitConverter.ToInt64(doublebuff, 0) + 504911232000000000;

            // Log4net requires DateTime between DateTime.MinValue and  DateTime.MaxValue
            if (ticks > 3155378975999999999 || ticks < 0)
                ticks = 0;

            return ticks;
        }

        private string GetMessageStartedFromDbgMsgType(int dbgMsgTypeOffset)
        {
            _logMemory.Seek(dbgMsgTypeOffset, SeekOrigin.Begin);
            _logMemory.Read(dbgMsgBuff, 0, DEBUG_MESSAGE_SIZE);

            return dbgMsgBuff.ToHexString();
        }

        public static LogEntry GetEntry(Queue<LogEntry> buffer)
        {
            LogEntry entry;

            // A null buffer means a new entry is allocated. Otherwise a pooled entry is taken, and
            // an empty pool throws with a localized message.
            if (buffer == null)
            {
                entry = new LogEntry();
            }
            else if (buffer.Count > 0)
            {
                entry = buffer.Dequeue();
            }
            else
            {
                throw new Exception(KsLanguage.LAN.THE_TRACE_MESSAGE_BUFFER_IS_USED_UP_PLEASE_REDUCE_THE_ITEMS_TO_BE_LOGGED);
            }

            return entry;
        }
    }
}
