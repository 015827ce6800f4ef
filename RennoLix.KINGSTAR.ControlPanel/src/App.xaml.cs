/*
 * Starts the WPF control panel. The constructor sets up log4net, the registrations behind Locator,
 * the language and the theme. OnStartup then shows a launch progress window, picks which KINGSTAR
 * instance this process serves, verifies the launch, sets up the tray icon, opens a named-pipe
 * service and shows the main window. The instance is chosen before the service opens because the
 * pipe address embeds AppConfig.KingStarInstance, so each instance gets its own endpoint. OnExit
 * stops OPC UA monitoring and closes the tray icon and service host that startup created.
 */
using log4net;
using log4net.Config;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using Reflect=System.Reflection;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class App : Application
    {
        private static readonly ILog _logger = LogManager.GetLogger(Reflect.MethodBase.GetCurrentMethod().DeclaringType);
        private TaskbarIcon _notifyIcon;
        private ServiceHost _controlPanelServiceHost;
        private LaunchProgressView _lauchProgressView;

        public App()
        {
            // ConfigureAndWatch also reloads the logging settings whenever log4net.config changes.
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Directories.GetPath("log4net.config")));
            // Stored as a log4net global property so log output can carry the id of this process.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;

            // Must run before anything reads Locator members, such as LicenseInfoOwner in
            // setKingstarInstance, OpcUaServerStateProvider in OnExit or SettingsManager in
            // MainWindow.
            Locator.Register();

            // LanManager is initialized before any LAN string is read, including the message box
            // title on the next line.
            LanManager.Initialize(RegistryHelper.GetLanguageOrDefault());
            KMessageBox.MessageBoxTitle = LAN.KINGSTAR_CONTROL_PANEL;

            // The global handler is attached only when no debugger is attached; with a debugger,
            // unhandled exceptions are neither logged nor shown by this class.
            if (!Debugger.IsAttached) AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            SkinConfig.IsDarkTheme = AppConfig.DarkTheme;
        }
        
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Console.WriteLine(Constants.RTX64Dir);
            if (Constants.FailedToGetEnvironmentVariables)
            {
                KMessageBox.Show(Current.MainWindow, LAN.REBOOT_AND_TRY_AGAIN);
                Environment.Exit(1);
            }
            _lauchProgressView = new LaunchProgressView(true)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            _lauchProgressView.Show();
            // The progress window is closed by this handler when a LicenseUpdatedOnLaunch message
            // arrives over the MvvmLight messenger.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<LicenseUpdatedOnLaunch>(this, (_) => _lauchProgressView.Close());
            
            // Instance selection has to come before the tooltip text and startControlPanelService,
            // both of which read AppConfig.KingStarInstance.
            setKingstarInstance(e.Args);
            LaunchManager.VerifyLaunch();

            _notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
            _notifyIcon.ToolTipText = string.Format(LAN.KINGSTAR_WITH_INSTANCE, AppConfig.KingStarInstance) + " \n" + LAN.DOUBLE_CLICKE_FOR_CONTROL_PANEL;

            startControlPanelService();

            if (Constants.FailedToGetEnvironmentVariables)
            {
                MessageBox.Show(LAN.REBOOT_AND_TRY_AGAIN);
                Environment.Exit(1);
            }

            Current.MainWindow = new MainWindow();
            Current.MainWindow.Show();
        }

        /// <summary>
        /// Without a multi-master license, the instance keeps its AppConfig value. Otherwise the
        /// order is a valid start argument, then a single configured instance, then a selection
        /// dialog; the first step that returns true ends the search.
        /// </summary>
        private static void setKingstarInstance(string[] startArgs)
        {
            if (!Locator.LicenseInfoOwner.LicenseInfo.IsMultiMasterLicensed) return;

            var configuredInstances = KsInstanceRegistryManager.GetKsInstances().Select(d => d.InstanceId).ToList();

            if (setInstanceFromStartupArgs(startArgs, configuredInstances)) return;
            if (setInstanceFromConfiguredInstance(configuredInstances)) return;
            
            setInstanceFromDialog(configuredInstances);
        }

        /// <summary>
        /// Returns false when the arguments hold no instance id, so the caller falls through. An id
        /// that is not among the registered instances shows an error and ends the process with exit
        /// code 1.
        /// </summary>
        private static bool setInstanceFromStartupArgs(string[] startArgs, List<int> configuredInstances)
        {
            var instanceFromStartArgs = AppConstants.GetInstanceIdFromStartArgs(startArgs);
            if (!instanceFromStartArgs.HasValue) return false;

            if (!configuredInstances.Contains(instanceFromStartArgs.Value))
            {
                KMessageBox.Show(Current.MainWindow,
                    string.Format(LAN.INSTANCE_NOT_CONFIGURED, instanceFromStartArgs.Value));
                Environment.Exit(1);
                return false;
            }

            AppConfig.KingStarInstance = instanceFromStartArgs.Value;
            return true;
        }

        /// <summary>
        /// Example: instances [3] sets 3 and returns true. Instances [2, 5] sets 2 but returns
        /// false, so the dialog runs and overwrites it. An empty list sets nothing and also leads
        /// to the dialog.
        /// </summary>
        private static bool setInstanceFromConfiguredInstance(List<int> configuredInstances)
        {
            if (configuredInstances.Any()) AppConfig.KingStarInstance = configuredInstances.First();
            return configuredInstances.Count() == 1;
        }

        /// <summary>
        /// Cancelling the dialog ends the process with code 1. A failure while creating the desktop
        /// shortcut is only shown to the user and does not stop startup, since the instance is
        /// already set.
        /// </summary>
        private static void setInstanceFromDialog(List<int> configuredInstances)
        {
            var vm = new InstanceSelectionDialogVM(configuredInstances);
            new InstanceSelectionDialog() { DataContext = vm }.ShowDialog();
            if (!vm.IsOkClicked)
                Environment.Exit(1);

            AppConfig.KingStarInstance = vm.SelectedInstance;

            if (vm.CreateDesktopShortcut)
            {
                try
                {
                    createShortcut(vm.SelectedInstance);
                }
                catch (Exception e)
                {
                    KMessageBox.Show(Current.MainWindow, e.Message);
                }
            }
        }

        /// <summary>
        /// For instance 2 the desktop file is "(2) &lt;localized panel name&gt;.lnk", pointing at
        /// this executable with the arguments "-instance 2". An existing file is deleted and
        /// replaced only if the user answers Yes; otherwise nothing is created.
        /// </summary>
        private static void createShortcut(int instance)
        {
            var shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), string.Format("({0}) {1}.lnk", instance, LAN.KINGSTAR_CONTROL_PANEL));
            if (File.Exists(shortcutPath))
            {
                if (KMessageBox.Show(Current.MainWindow, LAN.REPLACE_EXISTING_SHORTCUT, MessageBoxButton.YesNo) !=
                    MessageBoxResult.Yes)
                    return;

                File.Delete(shortcutPath);
            }

            var shortcutCreator = new ShortcutCreator();
            shortcutCreator.AddShortcut(shortcutPath, Process.GetCurrentProcess().MainModule.FileName,
                string.Format("{0} {1}", "-instance", instance),
                string.Format(LAN.CONTROL_PANEL_FOR_INSTANCE_X, instance));
        }

        private void startControlPanelService()
        {
            _controlPanelServiceHost = new ServiceHost(typeof(KingStarControlPanelImpl));
            _controlPanelServiceHost.AddServiceEndpoint(typeof(IKingStarControlPanel), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), ControlPanelServiceFullAddress);
            _controlPanelServiceHost.Open();
        }

        /// <summary>
        /// Computed on every access, so it reflects whatever AppConfig.KingStarInstance holds at
        /// that moment.
        /// </summary>
        public static string ControlPanelServiceFullAddress => $"net.pipe://KingStarControlPanel/KingStarControlPanel_{AppConfig.KingStarInstance}";

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.Error(e.ExceptionObject.ToString());
            MessageBox.Show(e.ExceptionObject.ToString());
        }
        
        /// <summary>
        /// OPC UA server monitoring is stopped, the tray icon is disposed so it leaves the
        /// notification area, and the pipe host is closed before the base class finishes exiting.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            Locator.OpcUaServerStateProvider.StopMonitoringOpcUaServer();
            _notifyIcon.Dispose();
            _controlPanelServiceHost.Close();
            base.OnExit(e);
        }
    }
}
