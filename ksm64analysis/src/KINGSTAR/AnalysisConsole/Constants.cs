/*
 * Shared text encoding, field separators and default log-file limits for the console. Stored
 * messages are decoded as UTF-16 at two bytes per character, so a 256-byte message field holds 128
 * characters.
 */
using KsLanguage;
using System;
using System.IO;
using System.Text;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class Constants
    {
        public static readonly Encoding Encoding = Encoding.Unicode;

        public static readonly int BYTES_PER_CHARACTER =2;

        public const string UI_FIELD_SEPARATOR = ", ";

        public const char UI_FIELD_NAME_DATA_SEPARATOR = ' ';

        public const char CSV_FIELD_SEPARATOR = ',';

        public const string CSV_FIELD_SEPARATOR_STR = ",";

        public const char SEPARATOR_IN_SINGLE_CSV_COLUMN = ' ';

        /// <summary>
        /// Resolves under the user's personal documents folder, using a localized folder name.
        /// </summary>
        public static readonly string DEFAULT_DIRECTORY = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "KINGSTAR " + LAN.ANALYSIS_CONSOLE);

        public const double DEFAULT_LOG_FILE_SIZE_LIMIT_IN_MB = 10;

        public const int DEFAULT_FILE_COUNT_LIMIT = 5;
    }
}
