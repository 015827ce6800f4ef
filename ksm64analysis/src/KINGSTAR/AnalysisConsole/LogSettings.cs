using System;
using GalaSoft.MvvmLight;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Represents data that can be changed through user manipulating the Settings UI
    /// </summary>
    public class LogSettings : AppCore.PropertyChangedBase, ILogRollingInfo, IEntryBufferInfo
    {
        public LogSettings(LogSettingsData data)
        {
            Directory = data.Directory;
            FileSizeLimitInMB = data.FileSizeLimitInMB;
            FileCountLimit = data.FileCountLimit;
            // Any property change writes all three values back to data, including changes to the
            // buffer sizes, which are not stored.
            PropertyChanged += (s, e) =>
            {
                data.Directory = Directory;
                data.FileSizeLimitInMB = FileSizeLimitInMB;
                data.FileCountLimit = FileCountLimit;
            };
        }

        /// <summary>
        /// Destination directory to save log file(s) under when logging is enabled
        /// (sub-directories may be created as needed)
        /// </summary>
        public string Directory
        {
            get => _directory;

            set
            {
                if (string.Equals(_directory, value, StringComparison.Ordinal))
                    return;

                _directory = value;
                RaisePropertyChanged(nameof(Directory));
            }
        }

        /// <summary>
        /// Maximum size of a single log file size in Megabytes,
        /// or Open File that size is deleted to make room for new one (based on FIFO)
        /// </summary>
        public double FileSizeLimitInMB
        {
            get => _limitInMB;

            set
            {
                // Exact double comparison; a value that differs only by rounding still counts as a
                // change.
                if (_limitInMB == value)
                    return;

                _limitInMB = value;
                RaisePropertyChanged(nameof(FileSizeLimitInMB));
                // Kept in step with the MB value; for example, 1.5 MB becomes 1.5 × 1024 × 1024 =
                // 1,572,864 bytes.
                FileSizeLimitInByte = _limitInMB * 1024 * 1024;
            }
        }

        /// <summary>
        /// Maximum size of a single log file size in Bytes,
        /// or Open File that size is deleted to make room for new one (based on FIFO)
        /// </summary>
        public double FileSizeLimitInByte
        {
            get => _limitInByte;

            private set
            {
                if (_limitInByte == value)
                    return;

                _limitInByte = value;
                RaisePropertyChanged(nameof(FileSizeLimitInByte));
            }
        }

        /// <summary>
        /// The number of old files that will be kept or Always (no limit)
        /// </summary>
        public int? FileCountLimit
        {
            // A null value means there is no limit on the number of old files.
            get => _fileCountLimit;

            set
            {
                if (Nullable.Equals(_fileCountLimit, value))
                    return;

                _fileCountLimit = value;
                RaisePropertyChanged(nameof(FileCountLimit));
            }
        }

        /// <summary>
        /// Max # of Entries that trace buffer can have (if this amount of space is needed is not guaranteed by system)
        /// </summary>
        public int TraceBufferExpectedSize
        {
            get => _traceBufferExpectedSize;

            set
            {
                if (_traceBufferExpectedSize == value)
                    return;

                _traceBufferExpectedSize = value;
                RaisePropertyChanged(nameof(TraceBufferExpectedSize));
            }
        }

        /// <summary>
        /// Max # of Entries that StandardUI buffer can have (if this amount of space is needed is not guaranteed by system)
        /// </summary>
        public int StandardLogUiBufferExpectedSize
        {
            get => _standardLogUiBufferExpectedSize;

            set
            {
                if (_standardLogUiBufferExpectedSize == value)
                    return;

                _standardLogUiBufferExpectedSize = value;
                RaisePropertyChanged(nameof(StandardLogUiBufferExpectedSize));
            }
        }

        private string _directory;
        private double _limitInMB;
        private double _limitInByte;
        private int? _fileCountLimit;
        private int _traceBufferExpectedSize = AppConfig.TraceBufferExpectedSize;
        private int _standardLogUiBufferExpectedSize = AppConfig.StandardLogUiBufferExpectedSize;
    }
}
