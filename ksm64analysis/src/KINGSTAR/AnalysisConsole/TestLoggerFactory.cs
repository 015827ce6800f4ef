/*
 * Supplies fake log memory parsers that generate synthetic status and user entries instead of
 * reading the given stream. The factory picks the user or status reader by memory type or by the
 * readUserLogs flag. Each reader runs a background loop that resets its parse counter every 100
 * ms, and ParseEntries yields at most two batches of 3000 entries in each window. Subclasses
 * supply the time offset, the message type and the message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TestLoggerFactory : ILogMemoryParserFactory
    {
        public ILogMemoryParser Create(Stream logMemory, LogMemoryType type)
        {
            if (type == LogMemoryType.User)
                return new TestUserLogReader();
            return new TestStatusLogReader();
        }

        /// <summary>
        /// The entries buffer is not passed on, so readers from this overload are built with the
        /// parameterless constructor.
        /// </summary>
        public ILogMemoryParser Create(Stream logMemory, LogMemoryType type, Queue<LogEntry> entriesBuffer, bool readUserLogs)
        {
            if (readUserLogs)
                return new TestUserLogReader();
            return new TestStatusLogReader();
        }
    }

    /// <summary>
    /// Class that can be used to generate a large amount of test data without connecting to server
    /// </summary>
    public abstract class TestLogReaderBase
    {
        private static readonly int PARSE_COUNT_LIMIT = 2;
        private static readonly int MESSAGE_PER_READ = 3000;

        private readonly Queue<LogEntry> _entriesBuffer;

        private int _parseCount;
        private int _msgCount;

        private DateTime StartTime = new DateTime(2010, 01, 01);

        public TestLogReaderBase()
        {
            // This loop never ends. Resetting the counter every 100 ms lets at most two batches
            // through per window, which is up to 60,000 entries a second per reader.
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(100);
                    _parseCount = 0;
                }
            });
        }

        public TestLogReaderBase(Queue<LogEntry> entriesBuffer) : this()
        {
            _entriesBuffer = entriesBuffer;
        }

        public List<LogEntry> ParseEntries(DateTime maxUtcTime)
        {
            var filteredEntries = new List<LogEntry>();
            // maxUtcTime is ignored; only the call count limits output.
            if (_parseCount >= PARSE_COUNT_LIMIT) return filteredEntries;
            _parseCount += 1;

            // Each batch starts a year after the previous one. A batch spans about 52 days, so
            // batches never overlap in time.
            StartTime += TimeSpan.FromDays(365);
            var time = StartTime;
            for (int i = 0; i < MESSAGE_PER_READ; i++)
            {
                // The step grows with i, so entry k falls k(k+1)/2 seconds after the batch start:
                // 0, 1, 3, 6 seconds, and so on.
                time += TimeSpan.FromSeconds(i);
                // Even indexes are errors, so each batch holds 1500 errors and 1500 non-errors.
                var isError = i % 2 == 0;
                var entry = EntryParser.GetEntry(_entriesBuffer);
                entry.UtcTime = time + GetTimeOffset();
                entry.MessageType = GetMessageType(isError);
                entry.UserLogSeverity = isError ? KsLogSeverity.logError : KsLogSeverity.logInfo;
                // The running counter keeps every message text from this reader unique across
                // batches.
                entry.RawMessage = $"{GetRawMessage()}{_msgCount}";
                entry.UpdateReadonlyProperties();
                filteredEntries.Add(entry);
                _msgCount += 1;
            }
            return filteredEntries;
        }

        public void DisableRuntimeLogging()
        {
        }

        public void EnableSelectedRuntimeLogging()
        {
        }

        protected abstract TimeSpan GetTimeOffset();

        protected abstract DbgMsgType GetMessageType(bool isError);

        protected abstract string GetRawMessage();
    }

    /// <summary>
    /// Read status log entries, compute bp times, and filter them
    /// </summary>
    public class TestStatusLogReader : TestLogReaderBase, ILogMemoryParser
    {
        public TestStatusLogReader()
        {
        }

        public TestStatusLogReader(Queue<LogEntry> entriesBuffer) : base(entriesBuffer)
        {
        }

        protected override TimeSpan GetTimeOffset()
        {
            return TimeSpan.FromSeconds(0);
        }

        protected override DbgMsgType GetMessageType(bool isError)
        {
            return isError ? DbgMsgType.dbgError : DbgMsgType.dbgStatus;
        }

        protected override string GetRawMessage()
        {
            return "Status message ";
        }
    }

    /// <summary>
    /// Read user log entries and filter them
    /// </summary>
    public class TestUserLogReader : TestLogReaderBase, ILogMemoryParser
    {
        public TestUserLogReader()
        {
        }

        public TestUserLogReader(Queue<LogEntry> entriesBuffer) : base(entriesBuffer)
        {
        }

        protected override TimeSpan GetTimeOffset()
        {
            // User entries are shifted half a second after status entries generated at the same
            // index.
            return TimeSpan.FromSeconds(0.5);
        }

        protected override DbgMsgType GetMessageType(bool isError)
        {
            return DbgMsgType.dbgUser;
        }

        protected override string GetRawMessage()
        {
            return "User message ";
        }
    }
}
