/*
 * Builds the full text of one LogEntry, either for the UI of a given log type or as a CSV row.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IFullMessageGetter
  {
    string GetUiMessage(LogType logType, LogEntry entry);
    string GetCsvRow(LogEntry entry);
  }
}
