/*
 * Sets up the MvvmLight SimpleIoc container that builds the view models and services, and exposes
 * the main ones as static properties. Register must run before any property is read, because each
 * property asks the container for an instance. The container fills constructor parameters from the
 * other registrations. For example, VirtualNetworkVM receives Network, IRtxConfigurator,
 * Application, IConfigIpDialogueService and IKMessageBoxService, all registered here. Without a
 * key, SimpleIoc returns one cached instance per type, so repeated reads give the same object.
 */
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public static class Locator
    {
        private static readonly SimpleIoc _ioc = SimpleIoc.Default;

        public static void Register()
        {
            _ioc.Register<IRtxConfigurator, RtxConfigurator>();

            _ioc.Register<GeneralSettingsVM>();
            _ioc.Register<IKMessageBoxService, KMessageBoxService>();
            _ioc.Register<INicScanner, NicScanner>();
            _ioc.Register<MainWindowVM>();
            _ioc.Register<NicSettingsVM>();
            _ioc.Register<IRtxSupportedNicsCache, RtxSupportedNicsCache>();
            _ioc.Register<IKsRecommendedNics, KsRecommendedNics>();
            _ioc.Register<INicToKs, NicToKs>();

            // Concrete registrations, so every constructor that asks for Network, ServerConsole or
            // Subsystem gets the same cached object.
            _ioc.Register<Network>();
            _ioc.Register<ServerConsole>();
            _ioc.Register<Subsystem>();

            _ioc.Register<INicPropertiesSelectionDialogueService, NicPropertiesSelectionDialogueService>();
            _ioc.Register<INicToWindows, NicToWindows>();
            _ioc.Register<IWinNicDriverDataManager, WinNicDriverDataManager>();

            // The factory reads Application.Current.MainWindow when the instance is resolved, so
            // this is usable only once the main window exists. MainWindow implements IWindow to
            // make the cast valid.
            _ioc.Register<IWindow>(() => (IWindow)Application.Current.MainWindow);
            _ioc.Register<IProgressWindow, ProgressWindow>();

            // Hands out the running WPF Application, whose Dispatcher the view models use to queue
            // work on the UI thread.
            _ioc.Register<Application>(() => Application.Current);

            _ioc.Register<IToKsNicDialogueService, ToKsNicDialogueService>();
            _ioc.Register<IMultipleToKsNicDialogueService, MultipleToKsNicDialogueService>();
            _ioc.Register<IMultipleToWindowsNicDialogueService, MultipleToWindowsNicDialogueService>();

            _ioc.Register<VirtualNetworkVM>();

            _ioc.Register<IConfigIpDialogueService, ConfigIpDialogueService>();

            _ioc.Register<StartupVM>();
            _ioc.Register<OpcUaVM>();

            _ioc.Register<IAddRuntimeDialogueService, AddRuntimeDialogueService>();
            // Points the repository interface at the GeneralSettingsVM instance, so both names
            // share one object instead of two.
            _ioc.Register<IRuntimeDataRepository>(() => _ioc.GetInstance<GeneralSettingsVM>());

            _ioc.Register<IDispatcherInvoker, DispatcherInvoker>();

            _ioc.Register<ILicenseStatus, LicenseStatus>();
            _ioc.Register<IRtLicenseChangeDetector, RtLicenseChangeDetector>();

            _ioc.Register<ISystemDeviceInfoGetter, SystemDeviceInfoGetter>();
        }

        public static GeneralSettingsVM GeneralSettingsVM => _ioc.GetInstance<GeneralSettingsVM>();
        public static MainWindowVM MainWindowVM => _ioc.GetInstance<MainWindowVM>();
        public static NicSettingsVM NicSettingsVM => _ioc.GetInstance<NicSettingsVM>();
        public static Network Network => _ioc.GetInstance<Network>();
        public static VirtualNetworkVM VirtualNetworkVM => _ioc.GetInstance<VirtualNetworkVM>();
        public static IKMessageBoxService KMessageBoxService => _ioc.GetInstance<IKMessageBoxService>();
        public static StartupVM StartupVM => _ioc.GetInstance<StartupVM>();
        public static OpcUaVM OpcUaVM => _ioc.GetInstance<OpcUaVM>();

        public static ILicenseStatus LicenseStatus => _ioc.GetInstance<ILicenseStatus>();
    }
}
