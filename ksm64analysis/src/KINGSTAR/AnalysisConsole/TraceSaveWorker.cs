/*
 * Saves queued trace entries as CSV rows, routing each entry to one of several rolling files
 * chosen by its TraceCsvFormatKey. The constructor builds one TraceFile, with its own header row,
 * for every enum value. Each entry is marked as saved once its row is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Represents classes that save log entries in queue to files using various formats
    /// </summary>
    public class TraceSaveWorker : SaveLogWorker
    {
        private const string FILE_EXTENSION = ".csv";

        private readonly IEntriesForFile _entriesForFile;
        private readonly IFullMessageGetter _fullMessageGetter;

        private readonly Dictionary<TraceCsvFormatKey, TraceFile> _files = new Dictionary<TraceCsvFormatKey, TraceFile>();

        public TraceSaveWorker(TraceEntriesForFile entriesForFile, ITraceCsvHeader traceCsvHeader, IFullMessageGetter fullMessageGetter, ILogRollingInfo logRollingInfo,
            AppCore.IKMessageBoxService kMessageBoxService)
            : base(logRollingInfo, AppConfig.TraceSaverCycleTimeMillisecond, kMessageBoxService)
        {
            _entriesForFile = entriesForFile;
            _fullMessageGetter = fullMessageGetter;
            // Covering every defined TraceCsvFormatKey means the lookup in WriteAllEntriesInQueue
            // finds a file for any defined key.
            foreach (var traceMsgFormat in Enum.GetValues(typeof(TraceCsvFormatKey)).OfType<TraceCsvFormatKey>())
                _files.Add(traceMsgFormat, new TraceFile(traceMsgFormat, logRollingInfo, traceCsvHeader.GetColumnHeaders(traceMsgFormat), FILE_EXTENSION));
        }

        protected override void WriteAllEntriesInQueue()
        {
            while (_entriesForFile.Entries.TryDequeue(out var entry))
            {
                _files[entry.TraceMsgFormat].CreateAndWriteLine(_fullMessageGetter.GetCsvRow(entry));
                entry.NeedToBeSaved = false;
            }
        }

        protected override void FlushMessagesAndClose()
        {
            // The queue is drained only if some file is already open. The created files are then
            // queried again, so files opened during the drain are also flushed and closed.
            var filesToWriteAndClose = _files.Values.Where(d => d.IsCreated).ToList();
            if (filesToWriteAndClose.Any())
            {
                WriteAllEntriesInQueue();
            }
            foreach (var file in _files.Values.Where(d => d.IsCreated).ToList())
            {
                file.Flush();
                file.Close();
            }
        }
    }
}
