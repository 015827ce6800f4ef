using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Rolling text file for storing Trace messages, with additional sub-folders and headers
    /// </summary>
    public class TraceFile : LogFile
    {
        private readonly string _headerRow;
        private readonly string _subFolder;

        /// <summary>
        /// Based on the keyword that was given, decide Folder name and file name 
        /// </summary>
        public TraceFile(TraceCsvFormatKey traceMsgFormat, ILogRollingInfo logRollingInfo, string headerRow, string fileExtension)
            : base(logRollingInfo, fileExtension, TraceCsvFormatKeyExtensions.GetFileInfo(traceMsgFormat).Item2)
        {
            _headerRow = headerRow;
            _subFolder = TraceCsvFormatKeyExtensions.GetFileInfo(traceMsgFormat).Item1;
        }

        protected override string GetCurrentDirectory()
        {
            // Each trace format writes under its own sub-folder of the configured directory, so
            // rolling and counting happen per format.
            return Path.Combine(base.GetCurrentDirectory(), _subFolder);
        }

        protected override void WriteInitialData()
        {
            // The header is written only when the file already exists but is too small to hold
            // one, so a reopened file that already has data gets no second header row.
            if (IsEmptyFile(CurrentPath))
            {
                Writer.WriteLine(_headerRow);
            }
        }

        private static bool IsEmptyFile(string filePath)
        {
            // A length shorter than the TIME column name means not even one header word was
            // written; a missing file counts as not empty here.
            return File.Exists(filePath) && new FileInfo(filePath).Length < ColumnNames.TIME.Length;
        }
    }
}
