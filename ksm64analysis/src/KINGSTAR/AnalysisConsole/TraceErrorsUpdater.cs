/*
 * Scans trace entries and records only buffer-full events in the trace buffer-full counter. The
 * lock is taken per matching entry, so an empty sequence, or one with no buffer-full entry, never
 * takes it.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Records each buffer-full trace entry with its local time under the counter's lock.
    /// </summary>
    public class TraceErrorsUpdater : ITraceErrorsUpdater
    {
        private readonly BufferErrorCounters _bufferErrorCounters;

        public TraceErrorsUpdater(BufferErrorCounters bufferErrorCounters)
        {
            _bufferErrorCounters = bufferErrorCounters;
        }

        public void UpdateErrorCount(IEnumerable<LogEntry> entries)
        {
            foreach (var entry in entries)
            {
                UpdateErrorCounter(entry);
            }
        }

        private void UpdateErrorCounter(LogEntry entry)
        {
            switch (entry.MessageType)
            {
                case DbgMsgType.dbgBufferFull:
                    lock (_bufferErrorCounters.TraceBufferFullErrorCounter.AccessLock)
                    {
                        // The memory type here is always Trace, and the time stored is local time.
                        _bufferErrorCounters.TraceBufferFullErrorCounter.BufferFullErrors.Add(new BufferFullInfo(entry.LocalTime, LogMemoryType.Trace));
                    }

                    break;
                default:
                    break;
            }
        }
    }
}
