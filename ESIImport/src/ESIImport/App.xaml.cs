using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using KsLanguage;
using log4net;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// Starts the tool: ESIImport.exe [file.xml ...]. ESI or KESI files named on the command line are
    /// added once the main window is shown, with every device in them selected for import.
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static SettingsManager<ImportToolSettings> SettingsManager { get; } =
            new SettingsManager<ImportToolSettings>(null, "ESIImport", "ESIImportSettings.xml");

        public App()
        {
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            LanManager.Initialize(default(LanManager.SupportedLanguages));
            KMessageBox.MessageBoxTitle = LAN.ESI_IMPORT_TOOL;
            DispatcherUnhandledException += (s, e) =>
            {
                _logger.Error(e.Exception.ToString());
                MessageBox.Show(e.Exception.Message, LAN.ESI_IMPORT_TOOL);
                e.Handled = true;
            };
        }

        /// <summary>
        /// The ESI files given on the command line.
        /// </summary>
        public string[] StartupFiles { get; private set; } = new string[0];

        /// <summary>
        /// True when files were given on the command line: the import dialog then takes every item
        /// in them without waiting for the user, once.
        /// </summary>
        public bool AutoLoadAtStartup => StartupFiles.Any();

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            StartupFiles = e.Args.Select(Path.GetFullPath).ToArray();
            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            SettingsManager.SaveUserSettings();
        }
    }
}
