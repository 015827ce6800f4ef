/*
 * Starts reading, stops it asynchronously as a Task, reports interruptions with a message string,
 * and stops runtime logging.
 */
using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IReadLogWorker
  {
    void StartReading();
    Task StopReading();
    event EventHandler<string> ReadingInterrupted;

    void StopKsRuntimeLogging();
  }
}
