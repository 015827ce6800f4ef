/*
 * Starts the WPF application. The constructor sets up log4net, the language, the message box title
 * and the theme before any window exists. Application_Startup then reads the instance number from
 * the command line, takes a mutex for that instance, registers the locator, shows the main window
 * and makes sure the default directory exists. The instance number must be applied before the
 * mutex is created, because GetMutexName reads it.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    using GalaSoft.MvvmLight;
    using RennoLix.KINGSTAR.AppCore;
    using KsLanguage;
    using log4net;
    using log4net.Config;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows;

    public partial class App : Application
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private AppMutexHolder _appMutexHolder;

        public App()
        {
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Directories.GetPath("log4net.config")));
            // Makes the process id available to log4net as the global "pid" property.
            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            _logger.Info("Log configured successfully");
            LanManager.Initialize(RegistryHelper.GetLanguageOrDefault());
            KMessageBox.MessageBoxTitle = LAN.ANALYSIS_CONSOLE;

            // With a debugger attached, no handler is added and unhandled exceptions go to the
            // debugger. Without one, the handler logs the exception, shows it and stops runtime
            // logging on both the standard and trace readers.
            if (!Debugger.IsAttached)
            {
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            }

            SkinConfig.IsDarkTheme = AppConfig.DarkTheme;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.Error(e.ExceptionObject.ToString());
            MessageBox.Show(e.ExceptionObject.ToString());
            Locator.StdReadWorker.StopKsRuntimeLogging();
            Locator.TraceReadWorker.StopKsRuntimeLogging();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ProcessStartupArgs(e.Args);
            // The mutex name contains the instance number, so each KINGSTAR instance gets its own
            // mutex.
            _appMutexHolder = new AppMutexHolder(GetMutexName(), RennoLix.KINGSTAR.AnalysisConsole.MainWindow.GetTitle());
            _appMutexHolder.AcquireMutexOrShowExistingWindowAndExit();

            Locator.Register();
            Application.Current.MainWindow = new MainWindow();
            Application.Current.MainWindow.Show();

            // If the directory cannot be created, the error is only logged and startup carries on
            // with the window already shown.
            if (!Directory.Exists(Constants.DEFAULT_DIRECTORY))
            {
                try
                {
                    Directory.CreateDirectory(Constants.DEFAULT_DIRECTORY);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                }
            }
        }

        private static void ProcessStartupArgs(string[] args)
        {
            int? instanceId = AppConstants.GetInstanceIdFromStartArgs(args);
            //If not set, do not change it.
            AppConfig.KingStarInstance = instanceId ?? AppConfig.KingStarInstance;
        }

        private string GetMutexName()
        {
            return $"RennoLix.KINGSTAR.AnalysisConsole_{AppConfig.KingStarInstance}";
        }
    }
}
