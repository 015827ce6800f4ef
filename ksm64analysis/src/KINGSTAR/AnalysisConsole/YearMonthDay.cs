/*
 * Date component orders: month-day-year, day-month-year or year-month-day.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public enum YearMonthDay
  {
    MDY,
    DMY,
    YMD
  }
}
