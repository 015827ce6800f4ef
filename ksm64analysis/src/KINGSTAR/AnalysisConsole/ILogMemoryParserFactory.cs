/*
 * Creates a parser over a log memory stream of a given type; the second overload also takes an
 * entry buffer queue and a flag for reading user logs.
 */
using System.Collections.Generic;
using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogMemoryParserFactory
  {
    ILogMemoryParser Create(Stream logMemory, LogMemoryType type);
    ILogMemoryParser Create(Stream logMemory, LogMemoryType type, Queue<LogEntry> entriesBuffer, bool readUserLogs);
  }
}
