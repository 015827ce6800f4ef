/*
 * Starts and stops saving, raising an event with a message string when saving is interrupted.
 */
using System;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ISaveLogWorker
  {
    void StartSaving();
    void StopSaving();
    event EventHandler<string> FileSavingInterrupted;
  }
}
