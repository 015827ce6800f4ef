/*
 * Starts the scope application and sets its language. A static constructor takes the language from
 * the registry when the runtime is installed, or from the saved settings otherwise, and then sets
 * up the dispatcher helper and log4net. The instance constructor shows the splash screen, hooks
 * the unhandled-exception handler and deletes a corrupt per-user configuration file.
 * Application_Startup fills the shared RuntimeConnectionInfo from the command line and settings,
 * registers the locator and shows its main window. SettingsManager and RuntimeConnectionInfo are
 * static, so every part of the program reads the same instances.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using log4net.Config;
using log4net.Util;
using SciChart.Charting.Visuals;

namespace RennoLix.KINGSTAR.Scope {
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App {
        private static readonly ILog _logger = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static RuntimeConnectionInfo RuntimeConnectionInfo { get; } = new RuntimeConnectionInfo();

        public static SettingsManager<ScopeSettings> SettingsManager { get; set; } =
            new SettingsManager<ScopeSettings>(null, "KingStarScope", "KingStarScopeSettings.xml");

        public static SplashScreen SplashScreen;

        /// <summary>
        /// Static field initializers run before this body, so SettingsManager already exists when
        /// its Language is read below. The language must be set before any LAN string, such as the
        /// message box title at the end, is read.
        /// </summary>
        static App()
        {
            var ksRuntimeDetector = new KsRuntimeDetector();
            // The registry is consulted only when the runtime is detected; a null result falls
            // through to the settings file.
            var lanFromRegistry = ksRuntimeDetector.IsKsRuntimeInstalled() ? RegistryHelper.GetLanguage() : null;
            if (lanFromRegistry != null)
            {
                KsLanguage.LanManager.Initialize(lanFromRegistry.Value);;
            }
            else
            {
                // Initialize language from setting file
                if (string.IsNullOrEmpty(SettingsManager.Settings.Language))
                {
                    // An empty saved language is replaced by the default and written back into the
                    // settings object, so Enum.Parse receives a name; a name that is not a
                    // SupportedLanguages member still makes Enum.Parse throw.
                    SettingsManager.Settings.Language = KsLanguage.LanManager.GetDefaultLanguage();
                }

                KsLanguage.LanManager.Initialize(
                    (KsLanguage.LanManager.SupportedLanguages)Enum.Parse(typeof(KsLanguage.LanManager.SupportedLanguages),
                                                                         SettingsManager.Settings.Language));
            }
            DispatcherHelper.Initialize();

            // ConfigureAndWatch also reloads the log4net configuration whenever the file changes.
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Directories.GetPath(@"log4net.config")));
            // The pid property lets log layouts include the process id.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            _logger.Info("Log configured successfully");
            KMessageBox.MessageBoxTitle = LAN.KINGSTAR_SCOPE;
        }

        public App() {
            SplashScreen = new SplashScreen(@"Images\KS_scope_splash.png");
            // Passing true lets WPF close the splash automatically once the application has
            // finished loading.
            SplashScreen.Show(true);

            var currentDomain = AppDomain.CurrentDomain;
            // Under a debugger the handler is not attached, so the debugger sees unhandled
            // exceptions itself.
            if (!Debugger.IsAttached ) {
                currentDomain.UnhandledException += CurrentDomain_UnhandledException;
            }

            DeleteSettingFilesIfInvalid();

            // https://www.scichart.com/documentation/winforms/v4.2/getting-started/GettingStartedWithSciChartWpfProjects/SciChart_WPF_Licensing.html
            SciChartSurface.SetRuntimeLicenseKey("YOUR_SCICHART_RUNTIME_LICENSE_KEY");
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            // Both the log and the message box get the full exception text, including the stack
            // trace.
            _logger.Error(e.ExceptionObject.ToString());
            MessageBox.Show(e.ExceptionObject.ToString());
        }


        private void Application_Startup(object sender, StartupEventArgs e) {
            // ConnectionUserSettings wraps the same settings object, so connection choices read or
            // written later go straight to ScopeSettings.
            RuntimeConnectionInfo.Initialize(e.Args, new ConnectionUserSettings(SettingsManager.Settings));
            Locator.Register();
            // The main window comes from the locator, so Locator.Register must run first.
            Current.MainWindow = Locator.MainWindow;
            Current.MainWindow.Show();
        }

        /// <summary>
        /// For QA test requirement only. Because of user password to auto-login QA tool need to be available.
        /// </summary>
        private static void DeleteSettingFilesIfInvalid() {
            try {
                // Exception will throw if the setting file is invalid.
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal); // OK
            }
            catch (ConfigurationErrorsException e) {
                // Deletes the file that the configuration system reported as malformed. The opened
                // configuration is discarded, because the call above serves only as a parse check.
                File.Delete(e.Filename);
            }
        }
    }
}
