/*
 * Appends the message text of one standard log entry to a StringBuilder.
 */
using System.Text;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IStdEntryParser
  {
    void AppendMessage(StringBuilder sb, LogEntry entry);
  }
}
