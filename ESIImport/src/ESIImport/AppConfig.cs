using System.Configuration;

namespace ESIImport
{
    /// <summary>
    /// The program's settings from its .exe.config appSettings.
    /// </summary>
    public class AppConfig : IAppConfig
    {
        /// <summary>
        /// "ShowDictionaryByDefault": true loads a device's dictionary as soon as its CoE tab is
        /// shown; false or missing waits for the show button.
        /// </summary>
        public bool ShowDictionaryByDefault =>
            bool.TryParse(ConfigurationManager.AppSettings["ShowDictionaryByDefault"], out var value) && value;
    }
}
