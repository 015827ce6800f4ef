/*
 * Read-only format strings for decimal values and for times.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogFormatGetter
  {
    string DecimalFormatString { get; }
    string TimeFormatString { get; }
  }
}
