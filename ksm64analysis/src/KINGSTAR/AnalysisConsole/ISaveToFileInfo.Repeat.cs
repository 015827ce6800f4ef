/*
 * Settable flag deciding whether entries are pushed to the queue for saving.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ISaveToFileInfo
  {
    bool PushToQueueForSaving { get; set; }
  }
}
