/*
 * Groups the standard and trace filter window view models with the status, trace and user log
 * filters, all read-only.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IFilterContainer
  {
    StdFilterWindowVM StandardFilterVM { get; }
    TraceFilterWindowVM TraceFilterVM { get; }

    LogFilter StatusFilter { get; }
    LogFilter TraceFilter { get; }
    UserLogFilter UserFilter { get; }
  }
}
