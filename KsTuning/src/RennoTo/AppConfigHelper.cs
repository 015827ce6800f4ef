/*
 * Loads the FakeScanWhenDebugging switch from the config file beside the executing assembly.
 * ReadConfiguration must run before the flag is read, and if reading throws, the flag keeps its
 * prior value (false by default).
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

namespace KsTuning.RennoTo
{
    public static class AppConfigHelper
    {
        public static void ReadConfiguration()
        {
            try
            {
                // The path is the assembly location with ".config" appended, so App.dll maps to
                // App.dll.config.
                ExeConfigurationFileMap exeMap = new ExeConfigurationFileMap()
                {
                    ExeConfigFilename = Assembly.GetExecutingAssembly().Location + ".config"
                };
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(exeMap, ConfigurationUserLevel.None);
                AppSettingsSection appSettingsSection = config.GetSection("appSettings") as AppSettingsSection;
                // Unit testing forces true without parsing. Otherwise the setting is parsed only
                // while a debugger is attached, and a missing key or non-boolean text throws.
                FakeScanWhenDebugging = KDebugger.IsUnitTesting || (Debugger.IsAttached ? bool.Parse(appSettingsSection.Settings["FakeScanWhenDebugging"].Value) : false);
            }
            catch (Exception)
            {
                return;
            }
        }

        public static bool FakeScanWhenDebugging { get; private set; }
    }
}
