using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IStdEntriesProcessor
  {
    /// <summary>
    /// Re-reads the UI entry limits, after buffer settings change.
    /// </summary>
    void UpdateUiEntryCountLimits();

    // userList is passed when we are trying to insert time-synchronously with Status messages
    // By default, it is null and basically ignored.
    void AddToUiAndFile(List<LogEntry> statusList, List<LogEntry> userList);
  }
}
