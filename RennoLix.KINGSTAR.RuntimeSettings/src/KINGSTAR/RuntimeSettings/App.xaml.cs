/*
 * Sets up logging, the user interface language and the single-instance check, then registers the
 * services, takes the cable-redundancy licence flag from the start arguments and shows the main
 * window.
 */
using KsLanguage;
using log4net;
using log4net.Config;
using RennoLix.KINGSTAR.AppCore;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class App : Application
    {
        /// <summary>
        /// The language comes first, since the window title, which the single-instance check looks
        /// for, is localized.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            XmlConfigurator.ConfigureAndWatch(new FileInfo(Directories.GetPath("log4net.config")));
            // Stored as the log4net global property pid, which the log layout can print.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;

            LanManager.Initialize(RegistryHelper.GetLanguageOrDefault());
            KMessageBox.MessageBoxTitle = LAN.RUNTIME_SETTINGS;

            LaunchManager.VerifyLaunch();

            Locator.Register();
            // Runs after Locator.Register, which supplies Locator.LicenseStatus; the arguments
            // {"True"} give true, while no arguments give false.
            Locator.LicenseStatus.IsCableRedundancyLicensed = LicenseStatus.IsCableRedundancyLicensedIn(e.Args);

            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
