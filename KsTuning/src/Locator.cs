/*
 * Exposes the application's services and view models as static properties, each of which resolves
 * its type from the SimpleInjector container held by CompositionRoot.Ioc. The static constructor
 * runs once, before the first property is read. Only when AppConfig.IsAxelOffline is set does it
 * load the configuration and register the container; otherwise it does no setup of its own.
 * Because every getter calls GetInstance again, whether two reads return the same object depends
 * on how that type was registered, not on this class.
 */
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsTuning.RennoTo;
using SimpleInjector;

namespace KsTuning
{
    public static class Locator
    {
        static Locator()
        {
            // ReadConfiguration runs before Register, so registration happens with the
            // configuration already loaded, and the same offline flag is passed on to Register.
            if (AppConfig.IsAxelOffline)
            {
                AppConfigHelper.ReadConfiguration();
                CompositionRoot.Register(AppConfig.IsAxelOffline);
            }
        }

        /// <summary>
        /// This is read on every access rather than cached, so each property resolves from whatever
        /// container CompositionRoot holds at that moment.
        /// </summary>
        private static Container _ioc => CompositionRoot.Ioc;
        public static IConfiguration Configuration => _ioc.GetInstance<IConfiguration>();
        public static RuntimeConnectionInfo RuntimeConnectionInfo => _ioc.GetInstance<RuntimeConnectionInfo>();
        public static IRuntimeConnector RuntimeConnector => _ioc.GetInstance<IRuntimeConnector>();
        public static IKsRuntimeDetector KsRuntimeDetector => _ioc.GetInstance<IKsRuntimeDetector>();
        public static ILaunchStateConfigurator LaunchStateConfigurator => _ioc.GetInstance<ILaunchStateConfigurator>();
        public static IModules Modules => _ioc.GetInstance<IModules>();
        public static IModulesAdder SlavesAdder => _ioc.GetInstance<IModulesAdder>();
        public static IModulesRemover SlavesRemover => _ioc.GetInstance<IModulesRemover>();
        public static IModuleUsageChecker SlaveUsageChecker => _ioc.GetInstance<IModuleUsageChecker>();
        public static IVariableNameValidator VariableNameValidator => _ioc.GetInstance<IVariableNameValidator>();
        
        public static MainWindowVM MainWindowVM => _ioc.GetInstance<MainWindowVM>();

        public static MainContentVM MainContentVM => _ioc.GetInstance<MainContentVM>();

        public static ConnectionSettingsVM ConnectionSettingsVM => _ioc.GetInstance<ConnectionSettingsVM>();

        public static HardwareListVM HardwareListVM => _ioc.GetInstance<HardwareListVM>();

        public static SidebarVM SidebarVM => _ioc.GetInstance<SidebarVM>();

        public static StartPageVM StartPageVM => _ioc.GetInstance<StartPageVM>();

        /// <summary>
        /// The main window is resolved through its IWindow registration. MainWindowVM uses this
        /// same property as the owner of the message boxes it shows.
        /// </summary>
        public static IWindow MainWindow => _ioc.GetInstance<IWindow>();

        public static IToastMessageShower ToastMessageShower => _ioc.GetInstance<IToastMessageShower>();

        public static IProgressWindow ProgressWindow => _ioc.GetInstance<IProgressWindow>();

        public static DevicePanelVM DevicePanelVM => _ioc.GetInstance<DevicePanelVM>();
        public static SelectAxisFromDbVM SelectAxisFromDbVM => _ioc.GetInstance<SelectAxisFromDbVM>();
        public static SelectIoFromDbVM SelectIoFromDbVM => _ioc.GetInstance<SelectIoFromDbVM>();
  
        public static IDataGenerator DataGenerator => _ioc.GetInstance<IDataGenerator>();
        public static IProjectSaver ProjectSaver => _ioc.GetInstance<IProjectSaver>();
        public static IProjectLoader ProjectLoader => _ioc.GetInstance<IProjectLoader>();
        public static ISubsystemConfig SubsystemConfig => _ioc.GetInstance<ISubsystemConfig>();
        public static ISubsystemModel SubsystemModel => _ioc.GetInstance<ISubsystemModel>();
        public static ICamObjectAdder CamObjectAdder => _ioc.GetInstance<ICamObjectAdder>();
        public static ICamObjectRepository CamObjectRepository => _ioc.GetInstance<ICamObjectRepository>();
        public static IKMessageBoxService KMessageBoxService => _ioc.GetInstance<IKMessageBoxService>();
        public static ILicenseErrorDialogueService LicenseErrorDialogueService => _ioc.GetInstance<ILicenseErrorDialogueService>();
    }
}
