/*
 * Two log-entry holders of identical shape: each instance creates its own ConcurrentQueue of
 * LogEntry once and hands out that same queue, so separate threads can enqueue and dequeue entries
 * without extra locking.
 */
using System.Collections.Concurrent;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class StandardEntriesForFile: IEntriesForFile
    {
        ConcurrentQueue<LogEntry> _entries = new ConcurrentQueue<LogEntry>();
        public ConcurrentQueue<LogEntry> Entries
        {
            get { return _entries; }
        }
    }

    public class TraceEntriesForFile: IEntriesForFile
    {
        ConcurrentQueue<LogEntry> _entries = new ConcurrentQueue<LogEntry>();
        public ConcurrentQueue<LogEntry> Entries
        {
            get { return _entries; }
        }
    }
}
