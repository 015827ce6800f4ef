/*
 * Gives separate controllers for the standard log and the trace log.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogControllerContainer
  {
    ILogController StandardLogController { get; }
    ILogController TraceLogController { get; }
  }
}
