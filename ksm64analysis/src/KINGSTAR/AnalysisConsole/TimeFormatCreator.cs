/*
 * Builds a custom date-time format string from display flags. It picks a specifier for each shown
 * part, orders the date parts by the chosen YearMonthDay layout and joins the groups with
 * separators that skip omitted parts. For example, YMD with every part shown and milliseconds
 * gives "yyyy-MM-dd HH:mm:ss.fff".
 */
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class TimeFormatCreator
    {
        public static string GetDateTimeFormat(TimeFormatInfo info)
        {
            var year = info.ShowYear ? "yyyy" : "";
            var month = info.ShowMonth ? "MM" : "";
            var day = info.ShowDay ? "dd" : "";

            var hour = info.ShowHour ? "HH" : "";
            var minute = info.ShowMinute ? "mm" : "";
            var second = info.ShowSecond ? "ss" : "";
            // Any sub-second setting other than None or Millisecond gives six fraction digits.
            var subSecond = info.SubSecondFormat == SubSecondFormat.None ? "" : 
                info.SubSecondFormat == SubSecondFormat.Millisecond ? "fff" : "ffffff";

            var yearMonthDay = string.Empty;
            switch(info.YearMonthDay)
            {
                case YearMonthDay.MDY:
                    yearMonthDay = ConnectParts("-", month, day, year);
                    break;
                case YearMonthDay.DMY:
                    yearMonthDay = ConnectParts("-", day, month, year);
                    break;
                case YearMonthDay.YMD:
                    yearMonthDay = ConnectParts("-", year, month, day);
                    break;
                default:
                    // A YearMonthDay value outside the three handled layouts throws instead of
                    // producing a format.
                    throw new Exception();
            }

            // Example: showing only seconds with a sub-second format gives "ss.fff" or
            // "ss.ffffff". With no clock parts, the clock is empty and the result is just the
            // date.
            var clock = ConnectParts(".", ConnectParts(":", hour, minute, second), subSecond);

            return ConnectParts(" ", yearMonthDay, clock);
        }

        static string ConnectParts(string connector, params string[] values)
        {
            // Empty parts are filtered out before joining, so no doubled or trailing separators
            // appear, and all-empty input yields "".
            return string.Join(connector, values.Where(d => d.Length > 0));
        }
    }
}
