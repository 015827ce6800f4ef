/*
 * Writes queued standard log entries as text lines to a rolling file with the prefix Standard and
 * the extension .txt, and forces a flush every few save cycles.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Save log
    /// </summary>
    public class StdSaveWorker : SaveLogWorker
    {
        private const string FILE_NAME_PREFIX = "Standard";
        private const string EXT = ".txt";

        private readonly IEntriesForFile _entriesForFile;

        private readonly LogFile _logFile;

        public StdSaveWorker(StandardEntriesForFile entriesForFile, ILogRollingInfo logRollingInfo, IKMessageBoxService kMessageBoxService)
            : base(logRollingInfo, AppConfig.StandardSaverCycleTimeMillisecond, kMessageBoxService)
        {
            _entriesForFile = entriesForFile;
            _logFile = new LogFile(logRollingInfo, EXT, FILE_NAME_PREFIX);
        }

        private static readonly int LOOP_COUNT_FOR_FLUSH = AppConfig.CycleCountForStandardSaverToForceFlushMessagesToFile;

        private int _loopCount;

        protected override void Background_SaveLoopCore()
        {
            base.Background_SaveLoopCore();

            // Counts cycles on the loop thread. When the count reaches the configured value it
            // resets and flushes, so with a value of 5 the file is flushed on every fifth cycle.
            _loopCount += 1;
            if (_loopCount == LOOP_COUNT_FOR_FLUSH)
            {
                _loopCount = 0;
                if (_logFile.IsCreated)
                {
                    _logFile.Flush();
                }
            }
        }

        protected override void WriteAllEntriesInQueue()
        {
            // Dequeues until the queue is empty and writes each entry's UiMessage as one line.
            while (_entriesForFile.Entries.TryDequeue(out var entry))
            {
                _logFile.CreateAndWriteLine(entry.UiMessage);
            }
        }

        protected override void FlushMessagesAndClose()
        {
            // When no file has been created, the queue is left untouched and nothing is flushed.
            if (_logFile.IsCreated)
            {
                WriteAllEntriesInQueue();
                _logFile.Flush();
                _logFile.Close();
            }
        }
    }
}
