using System.Collections.Concurrent;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// This interface is to let the dependee to only access the (entries) data, while hiding 
  /// the property and/or parsing-specific members (defined in the interface definition).
  /// </summary>
  public interface IEntriesForFile
  {
    /// <summary>
    /// A concurrent queue lets the reading side enqueue while the file-saving side dequeues.
    /// </summary>
    ConcurrentQueue<LogEntry> Entries { get; }
  }
}
