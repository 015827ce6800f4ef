/*
 * Holds separate save-to-file flags for the standard log and the trace log.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ISaveToFileInfoContainer
  {
    ISaveToFileInfo StdSaveToFileInfo { get; }
    ISaveToFileInfo TraceSaveToFileInfo { get; }
  }
}
