using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using KsLanguage;
using log4net;
using log4net.Config;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The start of the Tuning Console. The LogicLab plug-in shares the static part (AppInit, the
    /// settings and the connection info) without creating this application.
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The runtime instance and connection choices; the start fills it from the command line
        /// (-instance N) and the saved settings.
        /// </summary>
        public static RuntimeConnectionInfo RuntimeConnectionInfo { get; } = new RuntimeConnectionInfo();

        /// <summary>
        /// The user settings, kept in %LOCALAPPDATA%\RennoLix\KINGSTAR\ConfigurationTool\ConfigToolSettings.xml
        /// and written when the main window closes.
        /// </summary>
        public static SettingsManager<ConfigToolSettings> SettingsManager { get; } =
            new SettingsManager<ConfigToolSettings>(null, "ConfigurationTool", "ConfigToolSettings.xml");

        /// <summary>
        /// What both starts need before any view model: the handler of unhandled exceptions (not
        /// hooked under a debugger), the UI dispatcher for MVVM Light, and the theme, which reads
        /// AppConfig.DarkTheme.
        /// </summary>
        public static void AppInit(UnhandledExceptionEventHandler unhandledExceptionHandler)
        {
            if (!Debugger.IsAttached)
            {
                AppDomain.CurrentDomain.UnhandledException += unhandledExceptionHandler;
            }
            DispatcherHelper.Initialize();
            SkinConfig.IsDarkTheme = AppConfig.DarkTheme;
        }

        public App()
        {
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Directories.GetPath("log4net.config")));
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            _logger.Info("Log configured successfully");

            InitializeLanguage();
            KMessageBox.MessageBoxTitle = LAN.CONFIGURATION_TOOL;

            AppInit(CurrentDomain_UnhandledException);
        }

        /// <summary>
        /// The installed runtime's language (registry) wins; without a runtime the settings file's,
        /// filled with the default when empty.
        /// </summary>
        private static void InitializeLanguage()
        {
            var lanFromRegistry = new KsRuntimeDetector().IsKsRuntimeInstalled() ? RegistryHelper.GetLanguage() : null;
            if (lanFromRegistry != null)
            {
                LanManager.Initialize(lanFromRegistry.Value);
                return;
            }

            if (string.IsNullOrEmpty(SettingsManager.Settings.Language))
            {
                SettingsManager.Settings.Language = LanManager.GetDefaultLanguage();
            }
            LanManager.Initialize((LanManager.SupportedLanguages)Enum.Parse(typeof(LanManager.SupportedLanguages), SettingsManager.Settings.Language));
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.Error(e.ExceptionObject.ToString());
            MessageBox.Show(e.ExceptionObject.ToString());
        }

        /// <summary>
        /// The instance comes first (the window title and the runtime connection read it), then
        /// the single-instance check, the container and the main window. The window's Loaded
        /// handler runs the launch steps (function selection, the runtime connection dialog).
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            RuntimeConnectionInfo.Initialize(e.Args, new ConnectionUserSettings(SettingsManager.Settings));
            AppConfig.KingStarInstance = RuntimeConnectionInfo.KingStarLocalInstance;

            LaunchManager.VerifyLaunch();

            // The alias support chosen in the options holds for the whole run.
            SettingsManager.Settings.IsAliasSupportEnabledProcessCache = SettingsManager.Settings.IsAliasSupportEnabled;

            CompositionRoot.Register(AppConfig.IsAxelOffline);

            var mainWindow = CompositionRoot.Ioc.GetInstance<KsTuning.MainWindow>();
            Current.MainWindow = mainWindow;
            mainWindow.Show();
        }
    }
}
