/*
 * Main explicit registration step, called once from CompositionRoot.Register after overriding is
 * enabled. It reads two certificate settings and registers Api, Controller and the runtime
 * connection info. It then runs shared groups for app core, API, license, framework and UI nodes,
 * and a mode-specific branch. Last come the module, view-model and cam registrations. Because a
 * later registration replaces an earlier one, order matters: IWindow is registered twice in
 * RegisterAppCoreTypes and again by the mode branch, and the branch's registration is the one that
 * takes effect.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.KINGSTAR.TuningCore;
using SimpleInjector;
using RennoLix.KINGSTAR.ChartControls;

namespace KsTuning
{
    public static class SingletonRegister
    {
        static Container _ioc => CompositionRoot.Ioc;

        public static void RegisterSingletons(bool isAxelOffline)
        {
            //type取得時に初期化する対象の型をLifestyleで設定する。
            //その設定値によってインスタンスの生成有無が決まる。

            ushort defaultCertificateLifeTimeInMonths
                = AppConfigUtils.GetUshort("DefaultCertificateLifeTimeInMonths", 120);
            // Both values are read once here and captured by the Api and Controller factories, so
            // those factories do not see later configuration changes.
            ushort certificateRecreationThresholdInMonths
                = AppConfigUtils.GetUshort("CertificateRecreationThresholdInMonths", 60);

            // Each factory runs on first resolve and, as a singleton, is cached. Online, IApi and
            // OpcUaConnection both use this one Api.
            _ioc.Register(() => new Api(defaultCertificateLifeTimeInMonths, certificateRecreationThresholdInMonths));
            _ioc.Register(() => new Controller(defaultCertificateLifeTimeInMonths, certificateRecreationThresholdInMonths));

            // App.RuntimeConnectionInfo is read when first requested, not at registration. The
            // interface below forwards to the same object.
            _ioc.Register(() => App.RuntimeConnectionInfo);
            _ioc.Register<IRuntimeConnectionInstanceInfo>(() => _ioc.GetInstance<RuntimeConnectionInfo>());

            // These groups run before the mode branch so that the branch can replace shared
            // registrations such as IWindow and IApi.
            RegisterAppCoreTypes();
            RegisterKsApi(isAxelOffline);
            RegisterLicenseStore(isAxelOffline);
            RegisterAlframework();
            RegisterUiNodes();

            if (isAxelOffline)
                RennoToSingletons.RegisterForLogicLab();
            else
                TuningSingletons.RegisterForTuningConsole();

            // A single Modules instance is exposed both directly and through the two interfaces
            // that forward to it.
            _ioc.Register<ModuleConfigValidatorFactory>();
            _ioc.Register<Modules>();
            _ioc.Register<IModulesInternalAccess>(() => _ioc.GetInstance<Modules>());
            _ioc.Register<IModuleConfigs>(() => _ioc.GetInstance<Modules>());

            _ioc.Register<AxisConfigs>();
            _ioc.Register<IoConfigs>();
            _ioc.Register<FunctionSelection>();

            _ioc.Register<MainWindowVM>();
            _ioc.Register<MainContentVM>();
            _ioc.Register<ConnectionSettingsVM>();
            _ioc.Register<HardwareListVM>();
            _ioc.Register<IIOsDownloadUploadVM, IoModulesDownloadUploadVM>();
            _ioc.Register<SidebarVM>();
            _ioc.Register<DevicePanelVM>();

            _ioc.Register<CamObjectRepository>();
            _ioc.Register<ICamObjectRepositoryInternalAccess>(
                () => _ioc.GetInstance<CamObjectRepository>());

            // The cam settings are copied from AppConfig on first resolve and are not refreshed
            // afterwards.
            _ioc.Register<AppConfigForCam>(() =>
            {
                var config = new AppConfigForCam()
                {
                    CamChartAntiAliasing = AppConfig.CamChartAntiAliasing,
                    CamPositionDecimalPlaceCount = AppConfig.CamPositionDecimalPlaceCount,
                };
                return config;
            });
        }

        private static void RegisterAppCoreTypes()
        {
            // Outside unit tests this needs the WPF Application.Current dispatcher at the time of
            // first resolve.
            _ioc.Register<IUiActionInvoker>(() => 
            { 
                return KDebugger.IsUnitTesting 
                ? new DebugUiActionInvoker() 
                : new UiActionInvoker(System.Windows.Application.Current.Dispatcher); 
            });

            _ioc.Register<IKMessageBoxService, KsTuningMessageBoxService>();
            _ioc.Register<IAppUiSuspender, AppUiSuspender>();
            _ioc.Register<IDispatcherInvoker, DispatcherInvoker>();
            _ioc.Register<IWindow, MainWindow>();
            // Replaces the MainWindow entry on the previous line, and both are later replaced by
            // the mode branch.
            _ioc.Register<IWindow, LogicLabMainWindow>();
            _ioc.Register<IProgressWindow, RennoLix.KINGSTAR.AppCore.ProgressWindow>();
            _ioc.Register<IKsRuntimeDetector, KsRuntimeDetector>();
        }

        private static void RegisterLicenseStore(bool isAxelOffline)
        {
            // Offline mode gets UnlimitedLicenseStore and online mode gets DynamicLicenseStore.
            if (isAxelOffline)
                _ioc.Register<ILicenseStore, UnlimitedLicenseStore>();
            else
                _ioc.Register<ILicenseStore, DynamicLicenseStore>();
        }

        private static void RegisterKsApi(bool isAxelOffline)
        {
            // Offline mode uses TestApi. Online mode forwards to the certificate-configured Api
            // singleton registered above.
            if (isAxelOffline)
                _ioc.Register<IApi>(() => new TestApi());
            else
                //KS6から統合TuningConsoleのためApiの登録をOpcUa使用に変更。
                _ioc.Register<IApi>(() => _ioc.GetInstance<Api>());
        }

        private static void RegisterAlframework()
        {
            // One AlFramework instance serves all nine interfaces, so every consumer sees the same
            // state.
            _ioc.Register<AlFramework>();
            _ioc.Register<IGlobalVariableGetter>(() => _ioc.GetInstance<AlFramework>());
            _ioc.Register<IGlobalVariableManager>(() => _ioc.GetInstance<AlFramework>());
            _ioc.Register<IGlobalVariableAdder>(() => _ioc.GetInstance<AlFramework>());
            _ioc.Register<ICustomGlobalVariableGetter>(() => _ioc.GetInstance<AlFramework>());
            _ioc.Register<IHmiElementManager>(() => _ioc.GetInstance<AlFramework>());
            _ioc.Register<IProjectXmlAccessor>(() => _ioc.GetInstance<AlFramework>());
            _ioc.Register<IDeviceLinkHelper>(() => _ioc.GetInstance<AlFramework>());
            _ioc.Register<ILogicLabProjectInfo>(() => _ioc.GetInstance<AlFramework>());
            _ioc.Register<IProjectScriptAccessor>(() => _ioc.GetInstance<AlFramework>());
        }

        private static void RegisterUiNodes()
        {
            _ioc.Register<AxesUI>();
            _ioc.Register<IoModulesUI>();
            _ioc.Register<DevicesUI>();
            _ioc.Register<ProjectUI>();
            _ioc.Register<IUiNode, TestUiNode>(); //注入で使われるだけで直接は使われない。
            // SubsystemUI is built with null as its first argument and an ISubsystemConfig
            // resolved on first request.
            _ioc.Register(() => new SubsystemUI(null, _ioc.GetInstance<ISubsystemConfig>()));
        }
    }
}
