/*
 * Loads one XML-serialized settings object of type T and saves edits to a per-user file under
 * LocalApplicationData\RennoLix\KINGSTAR plus the given directory and file names. The constructor
 * takes the first available source: the user file if it exists, otherwise the default path if one
 * was given, otherwise a new T. Any read failure is logged and also falls back to a new T.
 * Settings is assigned only once, so callers modify that instance and then call SaveUserSettings
 * to persist it.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.AppCore
{
    public class SettingsManager<T> : ISettingsManager<T>
        where T : ISettings, new()
    {
        private readonly string _defaultSettingsPath;
        private readonly string _userSettingsPath;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SettingsManager(string defaultSettingsFilePath, string userSettingsDirectoryName, string userSettingsFileName)
        {
            _defaultSettingsPath = defaultSettingsFilePath;
            _userSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RennoLix", "KINGSTAR", userSettingsDirectoryName, userSettingsFileName);

            try
            {
                if (File.Exists(_userSettingsPath))
                {
                    Settings = ReadSettings(_userSettingsPath);
                }
                else if (!string.IsNullOrEmpty(_defaultSettingsPath))
                {
                    Settings = ReadSettings(_defaultSettingsPath);
                }
                else
                {
                    Settings = new T();
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception.ToString());
                Settings = new T();
            }
        }

        public T Settings { get; }

        public void SaveUserSettings()
        {
            try
            {
                // Missing directories are created first, because StreamWriter cannot create them.
                var folderPath = Directory.GetParent(_userSettingsPath).ToString();
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                if (!File.Exists(_userSettingsPath))
                {
                    File.Create(_userSettingsPath).Close();
                }
                using (var stream = new StreamWriter(_userSettingsPath))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(stream, Settings);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception.ToString());
                // A failed write may leave a partial file, so deleting it lets the next
                // construction fall back to the default source instead of failing to parse.
                if (File.Exists(_userSettingsPath))
                {
                    File.Delete(_userSettingsPath);
                }
            }
        }

        private T ReadSettings(string filename)
        {
            // Deserialization errors propagate to the constructor's catch, which replaces the
            // result with a new T.
            using (var sr = new StreamReader(filename))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(sr);
            }
        }
    }
}
