/*
 * Turns runtime logging on or off, and parses entries up to a UTC time limit into a list.
 */
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogMemoryParser
  {
    void EnableSelectedRuntimeLogging();

    void DisableRuntimeLogging();

    List<LogEntry> ParseEntries(DateTime maxUtcTime);
  }
}
