/*
 * Keeps the number and time display settings chosen in the format UI and derives format strings
 * from them. Setting DecimalPlaces rebuilds DecimalFormatString, and setting TimeFormatInfo
 * rebuilds TimeFormatString through TimeFormatCreator. The two derived strings are read and
 * written under AccessLock, so other threads can read them while the UI changes settings. When the
 * object is built from a LogFormatData, every later property change is written back into that data
 * object.
 */
using System;
using KsLanguage;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Represents data that can be changed through user manipulating the Format UI
    /// </summary>
    public class LogFormat : AppCore.PropertyChangedBase, ILogFormatManager, ILogFormatGetter
    {
        private string _timeFormatString;
        private TimeFormatInfo _timeFormatInfo;
        private int _decimalPlaces;

        /// <summary>
        /// Lock object to ensure single access to member variables that are accessed by multiple threads
        /// </summary>
        private object AccessLock { get; } = new object();

        public LogFormat()
        {
        }

        public LogFormat(LogFormatData data)
        {
            DecimalPlaces = data.DecimalPlaces;
            TimeFormatInfo = new TimeFormatInfo(data.TimeFormatData);
            // The handler is attached after the initial assignments, so loading from data does not
            // write anything back. After that, any property change copies both settings into data.
            PropertyChanged += (s, e) =>
            {
                data.DecimalPlaces = DecimalPlaces;
                data.TimeFormatData = new TimeFormatData(TimeFormatInfo);
            };
        }

        private string _decimalFormatString = "0.#####";
        public string DecimalFormatString
        {
            get
            {
                lock (AccessLock)
                {
                    return _decimalFormatString;
                }
            }
            private set
            {
                if (string.Equals(_decimalFormatString, value, StringComparison.Ordinal))
                    return;

                lock (AccessLock)
                {
                    _decimalFormatString = value;
                    RaisePropertyChanged(nameof(DecimalFormatString));
                }                
            }
        }

        public string TimeFormatString
        {
            get
            {
                lock (AccessLock)
                {
                    return _timeFormatString;
                }
            }
            private set
            {
                if (string.Equals(_timeFormatString, value, StringComparison.Ordinal))
                    return;

                lock (AccessLock)
                {
                    _timeFormatString = value;
                    RaisePropertyChanged(nameof(TimeFormatString));
                }
            }
        }

        public TimeFormatInfo TimeFormatInfo
        {
            get => _timeFormatInfo;

            set
            {
                if (Equals(_timeFormatInfo, value))
                    return;

                _timeFormatInfo = value;
                RaisePropertyChanged(nameof(TimeFormatInfo));
                // TimeFormatInfo does not override Equals, so each new instance counts as a change
                // and the time format string is rebuilt.
                TimeFormatString = TimeFormatCreator.GetDateTimeFormat(_timeFormatInfo);
            }
        }

        public int DecimalPlaces
        {
            get => _decimalPlaces;

            set
            {
                if (_decimalPlaces != value)
                {
                    _decimalPlaces = value;
                    RaisePropertyChanged(nameof(DecimalPlaces));
                }
                // This runs even when the value is unchanged, so the format string stays in step
                // with DecimalPlaces; for example, 3 gives "0.###".
                DecimalFormatString = "0." + new string('#', _decimalPlaces);
            }
        }
    }
}
