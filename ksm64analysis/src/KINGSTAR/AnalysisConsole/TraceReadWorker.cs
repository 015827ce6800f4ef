/*
 * Reads the runtime trace buffer on the trace cycle time. The parser is built over the trace
 * memory together with _bufferQueue, and the same queue is handed to the entries processor when
 * reading starts. Each cycle parses every pending entry, passes the batch to the processor for UI,
 * file and buffer handling, and updates the error count. On stop, the buffered messages are shown
 * on the UI.
 */
using RennoLix.KINGSTAR.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TraceReadWorker : ReadLogWorker
    {
        private readonly ILogMemoryParser _traceLogParser;
        private readonly ITraceErrorsUpdater _traceErrorsUpdater;
        private readonly ITraceEntriesProcessor _traceEntriesProcessor;

        /// <summary>
        /// One queue is shared by the parser and the entries processor, so both work on the same
        /// buffered entries.
        /// </summary>
        private readonly Queue<LogEntry> _bufferQueue = new Queue<LogEntry>();

        public TraceReadWorker(
            IDispatcherInvoker dispatcherInvoker,
            ILogMemoryParserFactory logParserFactory,
            ITraceErrorsUpdater traceErrorsUpdater,
            ILogMemoryContainer logMemoryContainer,
            ITraceEntriesProcessor traceEntriesProcessor)
            : base(AppConfig.TraceReaderCycleTimeMillisecond, dispatcherInvoker)
        {
            _traceLogParser = logParserFactory.Create(
               logMemoryContainer.KsTraceBuffer,
                LogMemoryType.Trace,
                _bufferQueue,
                false);
            _traceErrorsUpdater = traceErrorsUpdater;
            _traceEntriesProcessor = traceEntriesProcessor;
       }

        #region  Log selection

        protected override void StartSelectedKsRuntimeLogging()
        {
            _traceLogParser.EnableSelectedRuntimeLogging();
        }

        public override void StopKsRuntimeLogging()
        {
            _traceLogParser.DisableRuntimeLogging();
        }
        #endregion

        protected override void OnStartReading()
        {
            _traceEntriesProcessor.SetEntryBufferAndUpdateSize(_bufferQueue);
        }

        protected override Task OnReadingStopped() => _traceEntriesProcessor.ShowBufferMessagesOnUI(InvokeAsyncOnUiThread);

        /// <summary>
        /// DateTime.MaxValue removes the time cutoff, so each cycle drains every used slot. The
        /// same batch goes to the processor first and then to the error counter.
        /// </summary>
        protected override void Background_ReadFromSharedMemoryAndAddToTargetLists()
        {
            var newRawEntries = _traceLogParser.ParseEntries(DateTime.MaxValue);
            _traceEntriesProcessor.AddToUiFileAndBuffer(newRawEntries, InvokeAsyncOnUiThread);
            _traceErrorsUpdater.UpdateErrorCount(newRawEntries);
        }
    }
}
