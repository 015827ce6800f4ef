/*
 * Updates the standard log's error count from a sequence of log entries.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IStdErrorsUpdater
  {
    void UpdateErrorCount(IEnumerable<LogEntry> entries);
  }
}
