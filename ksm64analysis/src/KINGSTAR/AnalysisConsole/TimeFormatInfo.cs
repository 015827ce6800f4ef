/*
 * An immutable set of time display choices: a YearMonthDay value, flags for showing the year,
 * month, day, hour, minute and second, and the sub-second format. It can be built from individual
 * values or copied from a TimeFormatData, and LogFormat turns it into a format string.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TimeFormatInfo
    {
        public TimeFormatInfo(YearMonthDay yearMonthDay, bool showYear, bool showMonth, bool showDay, bool showHour,
            bool showMinute, bool showSecond, SubSecondFormat subSecondFormat)
        {
            YearMonthDay = yearMonthDay;
            ShowYear = showYear;
            ShowMonth = showMonth;
            ShowDay = showDay;
            ShowHour = showHour;
            ShowMinute = showMinute;
            ShowSecond = showSecond;
            SubSecondFormat = subSecondFormat;
        }

        public TimeFormatInfo(TimeFormatData data)
        {
            YearMonthDay = data.YearMonthDay;
            ShowYear = data.ShowYear;
            ShowMonth = data.ShowMonth;
            ShowDay = data.ShowDay;
            ShowHour = data.ShowHour;
            ShowMinute = data.ShowMinute;
            ShowSecond = data.ShowSecond;
            SubSecondFormat = data.SubSecondFormat;
        }

        /// <summary>
        /// Because the properties are get-only, a change needs a new instance. Equals is not
        /// overridden, so two instances with equal values still compare unequal.
        /// </summary>
        public YearMonthDay YearMonthDay { get; }

        public bool ShowYear { get; }

        public bool ShowMonth { get; }

        public bool ShowDay { get; }

        public bool ShowHour { get; }

        public bool ShowMinute { get; }

        public bool ShowSecond { get; }

        public SubSecondFormat SubSecondFormat { get; }
    }
}
