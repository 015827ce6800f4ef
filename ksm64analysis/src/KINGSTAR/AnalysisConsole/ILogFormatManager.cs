/*
 * Extends the format getter with settable time-format info and a decimal place count.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogFormatManager : ILogFormatGetter
  {
    TimeFormatInfo TimeFormatInfo { get; set; }
    int DecimalPlaces { get; set; }
  }
}
