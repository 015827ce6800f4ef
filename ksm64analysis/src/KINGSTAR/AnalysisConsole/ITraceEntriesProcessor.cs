/*
 * Sets the trace entry buffer queue and updates its size, adds entries to the UI, file and buffer,
 * and shows buffered messages on the UI.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ITraceEntriesProcessor
  {
    void SetEntryBufferAndUpdateSize(Queue<LogEntry> bufferQueue);

    /// <summary>
    /// The delegate takes an action and returns a Task, so the caller supplies how UI-thread work
    /// is run and awaited.
    /// </summary>
    void AddToUiFileAndBuffer(List<LogEntry> entries, System.Func<System.Action, Task> invokeAsyncOnUiThread);

    Task ShowBufferMessagesOnUI(System.Func<System.Action, Task> invokeAsyncOnUiThread);
  }
}
