/*
 * Names the trace CSV layouts, one PID, one general and eleven interpolation variants numbered 0
 * to 10, and returns the column headers string for a chosen layout.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public enum TraceCsvFormatKey
  {
    Pid1,
    General,
    Interpolation0,
    Interpolation1,
    Interpolation2,
    Interpolation3,
    Interpolation4,
    Interpolation5,
    Interpolation6,
    Interpolation7,
    Interpolation8,
    Interpolation9,
    Interpolation10
  }

  public interface ITraceCsvHeader
  {
    string GetColumnHeaders(TraceCsvFormatKey traceMsgFormat);
  }
}
