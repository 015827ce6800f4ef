/*
 * Boots the diagnostic window: it sets up logging, language and crash reporting when constructed,
 * then on startup builds the whole object graph by hand and shows the main window. The startup
 * path reads an instance id from the command line and takes a per-instance mutex before creating
 * anything else. It then picks a diagnostics source from settings, wires one shared node selector
 * into the device, tree and UI managers, and binds the resulting view model to a new main window.
 */
using DiagnosticTool;
using DiagnosticTool.Properties;

using RennoLix.KINGSTAR.AppCore;

using KsLanguage;

using log4net;

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

using LAN = KsLanguage.LAN;

namespace DiagnosticTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private AppMutexHolder _appMutexHolder;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public App()
        {
            // ConfigureAndWatch reloads the log4net settings whenever the config file changes, so
            // logging can be adjusted without a restart.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(Directories.GetPath("log4net.config")));
            // Storing the process id as a global context property lets log layouts tag each line
            // with the process, which separates output from several running instances.
            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            _logger.Info("Log configured successfully");

            LanManager.Initialize(default(LanManager.SupportedLanguages));
            KMessageBox.MessageBoxTitle = LAN.DIAGNOSTIC_TOOL;

            // The crash handler is attached only without a debugger, so while debugging, unhandled
            // exceptions still break into the debugger instead of ending in a message box.
            if (!Debugger.IsAttached)
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            }
        }

        /// <summary>
        /// Logs the full exception text and shows it; the AppDomain event cannot keep the process
        /// from terminating afterwards.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.Error(e.ExceptionObject.ToString());
            MessageBox.Show(e.ExceptionObject.ToString());
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // No instance id in the arguments yields 0 through GetValueOrDefault.
            int instanceId = AppConstants.GetInstanceIdFromStartArgs(e.Args).GetValueOrDefault();

            // The mutex name carries the instance id, so instances with different ids run side by
            // side, while a second launch with the same id brings the existing window forward and
            // exits.
            _appMutexHolder = new AppMutexHolder($"RennoLix.KINGSTAR.DiagnosticTool_{instanceId}", MainWindowVM.GetTitle(instanceId));
            _appMutexHolder.AcquireMutexOrShowExistingWindowAndExit();

            var nodeSelector = new NodeSelection();
            var appShutdownNotifier = new NotifyAppShutdown();

            // A non-empty subsystemDiagnosticXmlFile setting swaps the live KSApi for a
            // FakeFixedKSApi built from that file path; an empty setting selects KSApi.
            string subsystemDiagnosticXmlFile = DiagnosticTool.Properties.Settings.Default.subsystemDiagnosticXmlFile;
            IKSApi ksapi = !string.IsNullOrEmpty(subsystemDiagnosticXmlFile)
                ? new FakeFixedKSApi(subsystemDiagnosticXmlFile)
                : (IKSApi)new KSApi(instanceId, appShutdownNotifier);

            // The same nodeSelector goes to DeviceManager, UIManager and twice to TreeManager, so
            // a selection made in one place is seen by all of them.
            var deviceManager = new DeviceManager(new DispatcherInvoker2(Dispatcher), nodeSelector);

            var mainWindowVM = new MainWindowVM(
                instanceId,
                DiagnosticTool.Properties.Settings.Default.diagnosticDataPollingIntervalInMs,
                ksapi,
                new UIManager(
                    nodeSelector,
                    deviceManager,
                    new TreeManager(new TreeBuilder(), nodeSelector, nodeSelector),
                    new ErrorCounterManager(new DispatcherInvoker2(Dispatcher)),
                    new ErrorCodeManager(new DispatcherInvoker2(Dispatcher)),
                    new StateMismatchManager(new DispatcherInvoker2(Dispatcher)),
                    new OfflineRowManager(new DispatcherInvoker2(Dispatcher)),
                    new PortDisconnectedRowManager(new DispatcherInvoker2(Dispatcher))),
                appShutdownNotifier);

            Current.MainWindow = new MainWindow();
            Current.MainWindow.DataContext = mainWindowVM;
            Current.MainWindow.Show();
        }
    }
}
