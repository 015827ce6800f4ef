using System;
using System.Configuration;
using System.Linq;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Settings from the program's App.config.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// Names of .inf files in %RTX64Dir%\inf that are not read for supported adapters
        /// (IgnoredInfFiles, separated by ';').
        /// </summary>
        public static string[] IgnoredInfFiles =>
            (ConfigurationManager.AppSettings["IgnoredInfFiles"] ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => name.Trim())
                .ToArray();
    }
}
