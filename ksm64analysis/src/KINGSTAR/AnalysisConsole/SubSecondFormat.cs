/*
 * Sub-second precision for times: milliseconds, microseconds or none.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public enum SubSecondFormat
  {
    Millisecond,
    Microsecond,
    None
  }
}
