/*
 * Editable view model for time format settings. The constructor copies a TimeFormatInfo into
 * bindable flags: three date-order flags, six field flags and a millisecond/microsecond pair.
 * GetInfo turns the current flags back into a new TimeFormatInfo. The sub-second pair follows the
 * rule that microseconds imply milliseconds: the constructor maps the enum that way, a handler
 * clears microseconds when milliseconds are switched off, and GetSubSecond reads microseconds only
 * when milliseconds are set.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TimeFormatSetterVM : PropertyChangedBase
    {
        public TimeFormatSetterVM(TimeFormatInfo formatInfo)
        {
            // For a value among the three known orders exactly one flag becomes true; for any
            // other value all three stay false, and GetInfo then reports DMY.
            this.IsYMD = formatInfo.YearMonthDay == YearMonthDay.YMD;
            this.IsMDY = formatInfo.YearMonthDay == YearMonthDay.MDY;
            this.IsDMY = formatInfo.YearMonthDay == YearMonthDay.DMY;
            this.ShowYear = formatInfo.ShowYear;
            this.ShowMonth = formatInfo.ShowMonth;
            this.ShowDay = formatInfo.ShowDay;
            this.ShowHour = formatInfo.ShowHour;
            this.ShowMinute = formatInfo.ShowMinute;
            this.ShowSecond = formatInfo.ShowSecond;

            // A SubSecondFormat outside these three cases leaves both flags at their default of
            // false.
            switch (formatInfo.SubSecondFormat)
            {
                case SubSecondFormat.None:
                    this.ShowMillisecond = false;
                    this.ShowMicrosecond = false;
                    break;
                case SubSecondFormat.Millisecond:
                    this.ShowMillisecond = true;
                    this.ShowMicrosecond = false;
                    break;
                case SubSecondFormat.Microsecond:
                    this.ShowMillisecond = true;
                    this.ShowMicrosecond = true;
                    break;
            }

            // Attached after the initial assignments, so loading the settings does not run it. It
            // returns unless ShowMillisecond has just become false; then it clears microseconds.
            // For example, with both flags on, turning milliseconds off also turns microseconds
            // off, and GetInfo yields None.
            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(this.ShowMillisecond) || this.ShowMillisecond != false)
                {
                    return;
                }

                this.ShowMicrosecond = false;
            };
        }

        private bool _isYMD;

        /// <summary>
        /// Setting one order flag does not clear the other two; GetYearMonthDay resolves any
        /// overlap by priority.
        /// </summary>
        public bool IsYMD
        {
            get => this._isYMD;
            set
            {
                if (this._isYMD == value)
                {
                    return;
                }

                this._isYMD = value;
                this.RaisePropertyChanged(nameof(this.IsYMD));
            }
        }

        private bool _isMDY;

        public bool IsMDY
        {
            get => this._isMDY;
            set
            {
                if (this._isMDY == value)
                {
                    return;
                }

                this._isMDY = value;
                this.RaisePropertyChanged(nameof(this.IsMDY));
            }
        }

        private bool _isDMY;

        public bool IsDMY
        {
            get => this._isDMY;
            set
            {
                if (this._isDMY == value)
                {
                    return;
                }

                this._isDMY = value;
                this.RaisePropertyChanged(nameof(this.IsDMY));
            }
        }

        private bool _showYear;

        public bool ShowYear
        {
            get => this._showYear;
            set
            {
                if (this._showYear == value)
                {
                    return;
                }

                this._showYear = value;
                this.RaisePropertyChanged(nameof(this.ShowYear));
            }
        }

        private bool _showMonth;

        public bool ShowMonth
        {
            get => this._showMonth;
            set
            {
                if (this._showMonth == value)
                {
                    return;
                }

                this._showMonth = value;
                this.RaisePropertyChanged(nameof(this.ShowMonth));
            }
        }

        private bool _showDay;

        public bool ShowDay
        {
            get => this._showDay;
            set
            {
                if (this._showDay == value)
                {
                    return;
                }

                this._showDay = value;
                this.RaisePropertyChanged(nameof(this.ShowDay));
            }
        }

        private bool _showHour;

        public bool ShowHour
        {
            get => this._showHour;
            set
            {
                if (this._showHour == value)
                {
                    return;
                }

                this._showHour = value;
                this.RaisePropertyChanged(nameof(this.ShowHour));
            }
        }

        private bool _showMinute;

        public bool ShowMinute
        {
            get => this._showMinute;
            set
            {
                if (this._showMinute == value)
                {
                    return;
                }

                this._showMinute = value;
                this.RaisePropertyChanged(nameof(this.ShowMinute));
            }
        }

        private bool _showSecond;

        public bool ShowSecond
        {
            get => this._showSecond;
            set
            {
                if (this._showSecond == value)
                {
                    return;
                }

                this._showSecond = value;
                this.RaisePropertyChanged(nameof(this.ShowSecond));
            }
        }

        private bool _showMillisecond;

        /// <summary>
        /// Turning this off also clears ShowMicrosecond, through the handler attached in the
        /// constructor.
        /// </summary>
        public bool ShowMillisecond
        {
            get => this._showMillisecond;
            set
            {
                if (this._showMillisecond == value)
                {
                    return;
                }

                this._showMillisecond = value;
                this.RaisePropertyChanged(nameof(this.ShowMillisecond));
            }
        }

        private bool _showMicrosecond;

        /// <summary>
        /// Can be set true while ShowMillisecond is false; GetSubSecond then ignores it and reports
        /// None.
        /// </summary>
        public bool ShowMicrosecond
        {
            get => this._showMicrosecond;
            set
            {
                if (this._showMicrosecond == value)
                {
                    return;
                }

                this._showMicrosecond = value;
                this.RaisePropertyChanged(nameof(this.ShowMicrosecond));
            }
        }

        /// <summary>
        /// Returns a new snapshot of the current flags; the arguments follow TimeFormatInfo's
        /// constructor order, with date order first and sub-second format last.
        /// </summary>
        public TimeFormatInfo GetInfo()
        {
            return new TimeFormatInfo(
                this.GetYearMonthDay(),
                this.ShowYear,
                this.ShowMonth,
                this.ShowDay,
                this.ShowHour,
                this.ShowMinute,
                this.ShowSecond,
                this.GetSubSecond());
        }

        /// <summary>
        /// Priority is YMD, then MDY, and DMY is the fallback, so all flags false, or only IsDMY
        /// true, both give DMY.
        /// </summary>
        private YearMonthDay GetYearMonthDay()
        {
            if (this.IsYMD)
            {
                return YearMonthDay.YMD;
            }

            if (this.IsMDY)
            {
                return YearMonthDay.MDY;
            }

            return YearMonthDay.DMY;
        }

        /// <summary>
        /// Milliseconds on with microseconds off gives Millisecond, both on gives Microsecond, and
        /// milliseconds off gives None whatever the microsecond flag says.
        /// </summary>
        private SubSecondFormat GetSubSecond()
        {
            if (this.ShowMillisecond)
            {
                if (!this.ShowMicrosecond)
                {
                    return SubSecondFormat.Millisecond;
                }

                return SubSecondFormat.Microsecond;
            }

            return SubSecondFormat.None;
        }
    }
}
