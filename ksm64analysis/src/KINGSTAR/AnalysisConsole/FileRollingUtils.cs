/*
 * Builds names for rolling log files and picks which old ones to delete, with no state kept
 * between calls. A new name is the prefix, a dash and the minute-resolution timestamp; if files
 * already start with that, a dot and a serial one above the highest found is added. Cleanup
 * matches files either by a timestamp regex or by the plain prefix-plus-extension name. It then
 * ranks them newest first by turning timestamp and serial into a decimal and returns every name
 * beyond the count limit. Both public methods read the directory listing afresh each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class FileRollingUtils
    {
        const string TIME_FORMAT = "yyyy-MM-dd-HHmm";
        const string SEPARATOR = "-";
        const string SERIAL_SEPARATOR = ".";

        /// <summary>
        /// Example: with "log-T.log" and "log-T.2.log" present, the serials are 0 and 2, so the
        /// result is "log-T.3.log". With only "log-T.log" present, the result is "log-T.1.log".
        /// </summary>
        public static string GetUniqueNmae(string fileNamePrefix, string logDirectory, DateTime currentTime, string extension)
        {
            var nameAndTime = GetNameAndTime(fileNamePrefix, currentTime);
            var namesForCurrentTime = new DirectoryInfo(logDirectory).
                GetFiles().Select(d => d.Name).
                Where(d => d.StartsWith(nameAndTime));
            if (namesForCurrentTime.Count() == 0)
                return nameAndTime+ extension;
            // The base file without a serial yields 0, so the first clash produces serial 1.
            var serials = namesForCurrentTime.Select(d => GetSerial(nameAndTime,d, extension));
            return GetFullNameWithSerial(nameAndTime, serials.Max() + 1, extension);

        }
        static string GetFullNameWithSerial(string nameAndTime, int serial, string extension)
        {
            return $"{nameAndTime}{SERIAL_SEPARATOR}{serial}{extension}";
        }
        static string GetNameAndTime(string fileNamePrefix, DateTime currentTime)
        {
            return $"{fileNamePrefix}{SEPARATOR}{currentTime.ToString(TIME_FORMAT)}";
        }

        /// <summary>
        /// ToList materialises the ranked order before Skip, so the first countLimit names are kept
        /// and only the rest are returned. The default file and any name that fails to parse rank
        /// as decimal.MaxValue and sort to the front.
        /// </summary>
        public static IEnumerable<string> GetFileNamesExceedLimit(string fileNamePrefix, string logDirectory, int countLimit, string extension)
        {
            return new DirectoryInfo(logDirectory).
                GetFiles().
                Where(d => IsLogFile(d.Name, fileNamePrefix, extension)).
                OrderByDescending(d => GetRanking(d.Name, fileNamePrefix, extension)).
                ToList().
                Skip(countLimit).
                Select(d => d.Name);
        }

        static bool IsLogFile(string fileName, string fileNamePrefix, string extension)
        {
            // The pattern expects four, two, two and four digits joined by dashes, then any dots
            // and digits for the serial, then the extension.
            var pattern = $"{fileNamePrefix}{SEPARATOR}\\d\\d\\d\\d{SEPARATOR}\\d\\d{SEPARATOR}\\d\\d{SEPARATOR}\\d\\d\\d\\d\\.*\\d*{extension}";
            return fileName == GetDefaultFileName(fileNamePrefix, extension) || Regex.IsMatch(fileName, pattern);
        }

        static decimal GetRanking(string name, string fileNamePrefix, string extension)
        {
            try
            {
                // Removing the prefix, every dash and the extension leaves twelve timestamp digits
                // plus an optional ".serial". For example, "…1230.3" splits into part0 from the
                // digits and part1 = 3 / 1000000 = 0.000003. The serial therefore orders files
                // within the same minute without reaching the next minute.
                var timeName = name.
                    Replace(fileNamePrefix,"").
                    Replace(SEPARATOR, "").
                    Replace(extension, "");
                // An empty remainder means the name was exactly prefix plus extension, the default
                // file, which is ranked above every dated file.
                if (timeName == "")
                    return decimal.MaxValue;
                var tokens = timeName.Split(new[] { SERIAL_SEPARATOR }, StringSplitOptions.None);
                var part0 = decimal.Parse(tokens[0]);
                var part1 = tokens.Length > 1 ? decimal.Parse(tokens[1]) / 1000000m : 0m;
                return part0 + part1;
            }
            catch(Exception)
            {

                return decimal.MaxValue;
            }
        }

        /// <summary>
        /// Any text left after stripping that does not parse as an int is treated as serial 0
        /// instead of failing the name lookup.
        /// </summary>
        static int GetSerial(string nameAndTime, string fileName, string extension)
        {
            try
            {
                var s = fileName.Replace(nameAndTime, "").Replace(extension, "").Replace(SERIAL_SEPARATOR,"");
                return s == "" ? 0 : int.Parse(s);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static string GetDefaultFileName(string fileNamePrefix, string extension)
        {
            return $"{fileNamePrefix}{extension}";
        }
    }
}
