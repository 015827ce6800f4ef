/*
 * Reads new entries from the KINGSTAR status and user log memory buffers on each cycle, builds
 * their UI messages on the background thread, and hands them to the UI thread for display, file
 * queuing and error counting. The constructor creates two parsers from the supplied factory, one
 * per buffer, and the start and stop methods switch them on and off together.
 */
using System;
using System.Linq;

using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Represents classes that read kingstar log entries in a KS memory, and display them in UI
    /// </summary>
    public class StdReadWorker : ReadLogWorker
    {
        private readonly ILogMemoryParser _statusLogParser;

        private readonly ILogMemoryParser _userLogParser;

        private readonly IFullMessageGetter _fullMessageGetter;
        private readonly IStdEntriesProcessor _stdEntriesProcessor;
        private readonly IStdErrorsUpdater _stdErrorsUpdater;

        public StdReadWorker(IDispatcherInvoker dispatcherInvoker, ILogMemoryParserFactory logParserFactory,
            IFullMessageGetter fullMessageGetter, ILogMemoryContainer logMemoryContainer,
            IStdEntriesProcessor stdEntriesProcessor, IStdErrorsUpdater stdErrorsUpdater)
            : base(AppConfig.StandardReaderCycleTimeMillisecond, dispatcherInvoker)
        {
            _statusLogParser = logParserFactory.Create(logMemoryContainer.KsStatusBuffer, LogMemoryType.Status);
            _userLogParser = logParserFactory.Create(logMemoryContainer.KsUserBuffer, LogMemoryType.User);

            _fullMessageGetter = fullMessageGetter;
            _stdEntriesProcessor = stdEntriesProcessor;
            _stdErrorsUpdater = stdErrorsUpdater;
        }

        protected override void StartSelectedKsRuntimeLogging()
        {
            _statusLogParser.EnableSelectedRuntimeLogging();
            _userLogParser.EnableSelectedRuntimeLogging();
        }

        public override void StopKsRuntimeLogging()
        {
            _statusLogParser.DisableRuntimeLogging();
            _userLogParser.DisableRuntimeLogging();
        }

        protected override void OnStartReading()
        {
            _stdEntriesProcessor.UpdateUiEntryCountLimits();
        }

        protected override void Background_ReadFromSharedMemoryAndAddToTargetLists()
        {
            // Both parsers receive the same cutoff, a fixed configured delay behind the current
            // UTC time, so status and user entries are read against one time limit per cycle.
            var maxUtcTime = DateTime.UtcNow - TimeSpan.FromMilliseconds(AppConfig.StandardMessageReadDelayMillisecond);
            var statusList = _statusLogParser.ParseEntries(maxUtcTime);
            var userList = _userLogParser.ParseEntries(maxUtcTime);

            // Skips the UI dispatch entirely when neither buffer produced entries.
            if (statusList.Count == 0 && userList.Count == 0)
                return;

            foreach (var entry in statusList.Union(userList))
            {
                // Message text is built here, off the UI thread, so the dispatched work only adds
                // entries that are already formatted.
                entry.UiMessage = _fullMessageGetter.GetUiMessage(LogType.Standard, entry);
            }

            InvokeAsyncOnUiThread(() =>
            {
                _stdEntriesProcessor.AddToUiAndFile(statusList, userList);
                // Union is a set operation, so an entry that compares equal in both lists is
                // counted once.
                _stdErrorsUpdater.UpdateErrorCount(statusList.Union(userList));
            });
        }
    }
}
