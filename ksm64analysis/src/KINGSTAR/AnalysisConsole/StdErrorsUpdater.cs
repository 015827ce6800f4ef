/*
 * Walks a sequence of log entries once, in order, and records timestamps for error-like entries in
 * counters passed in through the constructor. Runtime errors and user fatal or error entries go to
 * the standard counter, and buffer-full events go to the buffer counters. Each add runs inside the
 * lock object that its counter exposes. The lock is taken per entry, not once per batch, so
 * another thread can see a batch that is only partly counted.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Counts runtime errors, user fatal and error entries by UTC time, and buffer-full events,
    /// which are split into user and analysis memory. Every update takes the matching lock.
    /// </summary>
    public class StdErrorsUpdater : IStdErrorsUpdater
    {
        private readonly StdErrorCounter _standardErrorCounter;
        private readonly BufferErrorCounters _bufferErrorCounters;

        public StdErrorsUpdater(StdErrorCounter standardErrorCounter, BufferErrorCounters bufferErrorCounters)
        {
            _standardErrorCounter = standardErrorCounter;
            _bufferErrorCounters = bufferErrorCounters;
        }

        /// <summary>
        /// An empty sequence changes nothing. Entries are counted in the order they are listed.
        /// </summary>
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
                // Runtime errors keep UTC time, while buffer-full events below keep local time.
                case DbgMsgType.dbgError:
                    lock (_standardErrorCounter.AccessLock)
                    {
                        _standardErrorCounter.KsErrors.Add(entry.UtcTime);
                    }

                    break;
                // Only fatal and error severities are counted. Any other user severity reaches
                // break without taking a lock or adding anything.
                case DbgMsgType.dbgUser:
                    if (entry.UserLogSeverity == KsLogSeverity.logFatal)
                    {
                        lock (_standardErrorCounter.AccessLock)
                        {
                            _standardErrorCounter.UserFatalErrors.Add(entry.UtcTime);
                        }
                    }
                    else if (entry.UserLogSeverity == KsLogSeverity.logError)
                    {
                        lock (_standardErrorCounter.AccessLock)
                        {
                            _standardErrorCounter.UserNormalErrors.Add(entry.UtcTime);
                        }
                    }
                    break;
                case DbgMsgType.dbgBufferFull:
                    lock (_bufferErrorCounters.StandardBufferFullErrorCounter.AccessLock)
                    {
                        // The source decides the memory type: a user source maps to User, and
                        // every other source maps to Status.
                        _bufferErrorCounters.StandardBufferFullErrorCounter.BufferFullErrors.Add(new BufferFullInfo(entry.LocalTime, entry.Source == KsLogSource.logUser ? LogMemoryType.User : LogMemoryType.Status));
                    }

                    break;
                // Any other message type is skipped without taking a lock.
                default:
                    break;
            }
        }
    }
}
