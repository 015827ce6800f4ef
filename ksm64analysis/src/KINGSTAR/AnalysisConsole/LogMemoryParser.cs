/*
 * Reads log entries out of a ring of slots in a shared-memory stream and controls whether the
 * runtime writes to it. Construction first clears the runtime's selection maps, then moves the
 * read index onto the oldest pending slot. ParseEntries then walks forward from the read index and
 * consumes each used slot: it parses the slot, clears its used flag and advances the index.
 * EnableSelectedRuntimeLogging writes the chosen selection maps back so the runtime starts logging
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogMemoryParser : LogMemoryBasicParser, ILogMemoryParser
    {
        private readonly ILogSelectionMaps _logSelectionMaps;
        private readonly EntryParser _entryParser;

        public LogMemoryParser(Stream logMemory, ILogSelectionMaps logSelectionMaps, EntryParser entryParser) : base(logMemory)
        {
            _logSelectionMaps = logSelectionMaps;
            _entryParser = entryParser;

            // Logging is cleared before the read index is adjusted, so new writes do not move the
            // ring while it is being scanned.
            DisableRuntimeLogging();
            FixReadIndexIfNecessary();
        }

        /// <summary>
        /// Parse entries until
        /// 1. Time stamp > maxUtcTime
        /// 2. Entry not used
        /// 3. Read back to entry that has been read before
        /// </summary>
        /// <param name="maxUtcTime"></param>
        /// <returns></returns>
        public List<LogEntry> ParseEntries(DateTime maxUtcTime)
        {
            // An entry newer than maxUtcTime is not consumed: its slot stays used and the read
            // index stays on it, so the next call starts there. Passing DateTime.MaxValue makes an
            // unused slot the only stop.
            var result = new List<LogEntry>();

            while (true)
            {
                var index = GetIndexToRead();

                if (!IsIndexUsed(index))
                {
                    break;
                }

                var entry = _entryParser.ParseEntry(index, false);

                if (entry.UtcTime > maxUtcTime)
                {
                    break;
                }

                result.Add(entry);

                // Clear entry
                WriteIndexUsedToFalse(index);

                // Move read index to next
                SetIndexToRead(GetNextIndex(index));
            }

            return result;
        }

        public void EnableSelectedRuntimeLogging()
        {
            LogSelectionWriter.WriteLogSelection(_logSelectionMaps, _logMemory);
        }

        public void DisableRuntimeLogging()
        {
            LogSelectionWriter.ClearLogSelection(_logMemory);
        }

        /// <summary>
        /// If the read slot is used, the method steps back while earlier slots are used and not
        /// newer. Example: slots 3, 4 and 5 hold times 10, 11 and 12, and the read index is 5; the
        /// index moves back to 3 unless slot 2 is used with a time of 10 or less. If the read slot
        /// is free, the method scans forward to the first used slot.
        /// </summary>
        private void FixReadIndexIfNecessary()
        {
            var lastReadIndex = GetIndexToRead();

            if (IsIndexUsed(lastReadIndex))
            {
                // Make sure ReadCurorIndex won't be behind the other indexes -- in case one of the indexes restarts a new Queue
                var prevIndex = GetPreviousIndex(lastReadIndex);
                while (IsIndexUsed(prevIndex) && ReadTime(prevIndex) <= ReadTime(lastReadIndex))
                {
                    lastReadIndex = prevIndex;
                    prevIndex = GetPreviousIndex(lastReadIndex);
                }
                SetIndexToRead(lastReadIndex);

                return;
            }

            var start = lastReadIndex;
            var next = GetNextIndex(lastReadIndex);

            // Stops at the first used slot, or after going once around the ring back to the
            // starting slot.
            while (!IsIndexUsed(next) && next != start)
            {
                lastReadIndex = next;
                next = GetNextIndex(lastReadIndex);
            }

            // Happens only when: in shared memory only 1 entry is used.
            if (next == start)
            {
                // After a full circle with no used slot found, the read index moves to the write
                // index, provided they differ.
                if (GetIndexToRead() != GetIndexToWrite() && !IsIndexUsed(GetIndexToRead()))
                {
                    SetIndexToRead(GetIndexToWrite());
                    return;
                }
            }
            else
            {
                SetIndexToRead(next);
            }
        }
    }
}
