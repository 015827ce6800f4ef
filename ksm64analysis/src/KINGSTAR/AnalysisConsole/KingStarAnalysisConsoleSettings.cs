/*
 * Holds the console's user settings: which log entries to select from status, user and trace
 * memory, time and number formatting, log-file limits and the export folder. The constructor fills
 * every property with defaults, and each setter notifies only when the new value differs. The data
 * classes below do not override Equals, so that check compares references. Changing a property
 * inside an existing selection object therefore raises no notification, while assigning a new
 * object does.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class KingStarAnalysisConsoleSettings : PropertyChangedBase, ISettings
    {
        public KingStarAnalysisConsoleSettings()
        {
            // Defaults are set here, so a fresh object never has null selection, format or
            // settings objects.
            this.SetToDefaultValues();
        }

        private void SetToDefaultValues()
        {
            // All bits set selects every message type and source. The maps are 32-bit, matching
            // the 4-byte fields at the start of the log memory header.
            this.StatusLogSelectionData = new LogSelectionData()
            {
                MessageTypeMap = uint.MaxValue,
                SourceMap = uint.MaxValue,
            };

            // The user selection uses category and severity maps instead of message type and
            // source, with all bits set by default.
            this.UserLogSelectionData = new UserLogSelectionData()
            {
                CategoryMap = uint.MaxValue,
                SeverityMap = uint.MaxValue,
            };

            // Trace starts with no message types selected but with every source selected.
            this.TraceLogSelectionData = new LogSelectionData()
            {
                MessageTypeMap = 0,
                SourceMap = uint.MaxValue,
            };

            // The user selection has no index sets, so only status and trace get them.
            SetToAllIndexes(this.StatusLogSelectionData);
            SetToAllIndexes(this.TraceLogSelectionData);

            LogFormatData = new LogFormatData()
            {
                TimeFormatData = new TimeFormatData(YearMonthDay.YMD, true, true, true, true, true, true, SubSecondFormat.Microsecond),
                DecimalPlaces = 3,
            };

            // The limits come from Constants: 10 MB per file and 5 files, in the default directory
            // under the documents folder.
            LogSettingsData = new LogSettingsData()
            {
                Directory = Constants.DEFAULT_DIRECTORY,
                FileSizeLimitInMB = Constants.DEFAULT_LOG_FILE_SIZE_LIMIT_IN_MB,
                FileCountLimit = Constants.DEFAULT_FILE_COUNT_LIMIT,
            };

            // Export defaults to the desktop, separate from the log directory.
            ExportUiDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }

        /// <summary>
        /// Sets all 64 bits of each index set, matching the 8-byte index fields in the log memory
        /// header.
        /// </summary>
        private void SetToAllIndexes(LogSelectionData logSelectionData)
        {
            logSelectionData.SlaveIndexes = ulong.MaxValue;
            logSelectionData.ModuleIndexes = ulong.MaxValue;
            logSelectionData.AxisIndexes = ulong.MaxValue;
            logSelectionData.GroupIndexes = ulong.MaxValue;
            logSelectionData.CamIndexes = ulong.MaxValue;
        }


        private LogSelectionData _statusLogSelectionData;
        public LogSelectionData StatusLogSelectionData
        {
            get => _statusLogSelectionData;
            set
            {
                // Object.Equals on these classes compares references, so a new instance with equal
                // contents still notifies.
                if (Object.Equals(_statusLogSelectionData, value))
                    return;

                _statusLogSelectionData = value;
                RaisePropertyChanged(nameof(StatusLogSelectionData));
            }
        }

        private UserLogSelectionData _userLogSelectionData;
        public UserLogSelectionData UserLogSelectionData
        {
            get => _userLogSelectionData;
            set
            {
                if (Object.Equals(_userLogSelectionData, value))
                    return;

                _userLogSelectionData = value;
                RaisePropertyChanged(nameof(UserLogSelectionData));
            }
        }

        private LogSelectionData _traceLogSelectionData;
        public LogSelectionData TraceLogSelectionData
        {
            get => _traceLogSelectionData;
            set
            {
                if (Object.Equals(_traceLogSelectionData, value))
                    return;

                _traceLogSelectionData = value;
                RaisePropertyChanged(nameof(TraceLogSelectionData));
            }
        }

        private LogFormatData _logFormatData;
        public LogFormatData LogFormatData
        {
            get => _logFormatData;
            set
            {
                if (Object.Equals(_logFormatData, value))
                    return;

                _logFormatData = value;
                RaisePropertyChanged(nameof(LogFormatData));
            }
        }

        private LogSettingsData _logSettingsData;
        public LogSettingsData LogSettingsData
        {
            get => _logSettingsData;
            set
            {
                if (Object.Equals(_logSettingsData, value))
                    return;

                _logSettingsData = value;
                RaisePropertyChanged(nameof(LogSettingsData));
            }
        }

        private string _exportUiDataDirectory;
        public string ExportUiDataDirectory
        {
            get => _exportUiDataDirectory;
            set
            {
                // Ordinal comparison, so a path that differs only in letter case counts as a
                // change.
                if (string.Equals(_exportUiDataDirectory, value, StringComparison.Ordinal))
                    return;

                _exportUiDataDirectory = value;
                RaisePropertyChanged(nameof(ExportUiDataDirectory));
            }
        }
    }

    public class UserLogSelectionData
    {
        public uint CategoryMap { get; set; }
        public uint SeverityMap { get; set; }
    }

    public class LogSelectionData
    {
        public uint MessageTypeMap { get; set; }
        public uint SourceMap { get; set; }
        public ulong AxisIndexes { get; set; }
        public ulong CamIndexes { get; set; }
        public ulong GroupIndexes { get; set; }
        public ulong ModuleIndexes { get; set; }
        public ulong SlaveIndexes { get; set; }
    }

    public class LogFormatData
    {
        public TimeFormatData TimeFormatData { get; set; }
        public int DecimalPlaces { get; set; }
    }

    public class TimeFormatData
    {
        /// <summary>
        /// Leaves every part at its default: false flags and zero-valued enums.
        /// </summary>
        public TimeFormatData()
        {

        }

        /// <summary>
        /// Copies all eight parts from a TimeFormatInfo.
        /// </summary>
        public TimeFormatData(TimeFormatInfo info)
        {
            this.YearMonthDay = info.YearMonthDay;
            this.ShowYear = info.ShowYear;
            this.ShowMonth = info.ShowMonth;
            this.ShowDay = info.ShowDay;
            this.ShowHour = info.ShowHour;
            this.ShowMinute = info.ShowMinute;
            this.ShowSecond = info.ShowSecond;
            this.SubSecondFormat = info.SubSecondFormat;
        }

        /// <summary>
        /// The arguments map one to one onto the properties, in declaration order.
        /// </summary>
        public TimeFormatData(YearMonthDay yearMonthDay, bool showYear, bool showMonth, bool showDay, bool showHour, bool showMinute, bool showSecond, SubSecondFormat subSecondFormat)
        {
            this.YearMonthDay = yearMonthDay;
            this.ShowYear = showYear;
            this.ShowMonth = showMonth;
            this.ShowDay = showDay;
            this.ShowHour = showHour;
            this.ShowMinute = showMinute;
            this.ShowSecond = showSecond;
            this.SubSecondFormat = subSecondFormat;

        }

        public YearMonthDay YearMonthDay { get; set; }
        public bool ShowYear { get; set; }
        public bool ShowMonth { get; set; }
        public bool ShowDay { get; set; }
        public bool ShowHour { get; set; }
        public bool ShowMinute { get; set; }
        public bool ShowSecond { get; set; }
        public SubSecondFormat SubSecondFormat { get; set; }
    }

    public class LogSettingsData
    {
        public string Directory { get; set; }
        public double FileSizeLimitInMB { get; set; }
        /// <summary>
        /// Nullable, unlike the size limit, so the count can be left unset.
        /// </summary>
        public int? FileCountLimit { get; set; }
    }
}
