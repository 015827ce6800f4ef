/*
 * Read-only expected buffer sizes, one for trace entries and one for standard-log UI entries.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IEntryBufferInfo
  {
    int TraceBufferExpectedSize { get; }
    int StandardLogUiBufferExpectedSize { get; }
  }
}
