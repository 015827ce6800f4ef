/*
 * Rebuilds the program's shared static container for a test class, in a fixed order. First it
 * resets the container, then registers by convention every exported class whose interface is named
 * "I" plus the class's name, then adds the conditional and scoped registrations. Explicit
 * registrations follow, split by isAxelOffline between the LogicLab plug-in's set and the Tuning
 * Console's. Last come the UI services resolved as null, the recording toasts and the caller's
 * dialogs. Get resolves from that same container, so a test class calls Register in its
 * constructor before resolving anything, and each call discards the previous test's instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using KsTuning.RennoTo;
using KsTuning.Test;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.ChartControls;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.TuningCore.LogicLab;
using SimpleInjector;
using SimpleInjector.Lifestyles;

namespace KsTuning.Tests
{
    /// <summary>
    /// The program's container (CompositionRoot.Ioc), filled as CompositionRoot.Register fills it for the Tuning Console
    /// or the LogicLab plug-in, but for what needs WPF, which Mono lacks. App, the WPF application, holds the connection
    /// info and the user settings: a new RuntimeConnectionInfo, the plug-in's settings (RennoToToolSettings) and a new
    /// user's project settings stand for them. The main windows are not registered; the window, message box, progress
    /// window and UI suspender services answer nothing (they are resolved as null, so a job that would show one fails
    /// the test), since their interfaces declare WPF types or their classes hold them. The toasts, whose interface
    /// declares none, are kept by Toasts, new for each registration. The convention
    /// registration skips the classes that do not load, and ScopeDeviceRegister stops at the axis view model (AxisVM),
    /// whose base declares WPF types. The dialogs a test answers are handed in last.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// A property, not a field: each use reads CompositionRoot.Ioc afresh, so it follows
        /// whatever container the reset leaves there.
        /// </summary>
        private static Container _ioc => CompositionRoot.Ioc;

        /// <summary>
        /// Services registered without an explicit lifestyle are singletons here, so repeated calls
        /// within one registration return the same instance.
        /// </summary>
        public static T Get<T>() where T : class => _ioc.GetInstance<T>();

        /// <summary>The toasts shown since the last registration.</summary>
        public static RecordingToasts Toasts { get; private set; }

        /// <summary>
        /// True takes the LogicLab path (TestApi, UnlimitedLicenseStore, RegisterForLogicLab);
        /// false takes the console path (Api, DynamicLicenseStore, RegisterForTuningConsole).
        /// </summary>
        public static void Register(bool isAxelOffline, Action<Container> dialogs)
        {
            CompositionRoot.ResetContainerForUnitTest();
            // Makes every Register call below without a lifestyle argument a singleton, one
            // instance per container.
            _ioc.Options.DefaultLifestyle = Lifestyle.Singleton;
            _ioc.Options.DefaultScopedLifestyle = new AsyncScopedLifestyle();
            // With verification off, a registration whose type cannot be built under Mono fails
            // only when something resolves it, not on the first GetInstance.
            _ioc.Options.EnableAutoVerification = false;
            AutoRegisterIAtoA(typeof(Locator).Assembly);
            AutoRegisterIAtoA(typeof(IAxisModel).Assembly);
            ConditionalRegister.RegisterConditional();
            // Switched on only after the convention and conditional passes, where a duplicate
            // still throws. From here on, a later registration of the same service replaces an
            // earlier one.
            _ioc.Options.AllowOverridingRegistrations = true;
            try
            {
                // Registrations it made before the exception stay in the container.
                ScopeDeviceRegister.RegisterScopedDevice();
            }
            catch (TypeLoadException)
            {
                // Its axis view models (AxisVM, the axis pages) and what follows them need WPF.
            }
            RegisterSingletons(isAxelOffline);
            _ioc.Register<IOpcUaConnectionDialogService, OpcUaConnectionDialogService>(Lifestyle.Singleton);

            // These come after every other registration, so with overriding allowed they replace
            // any convention or explicit registration of the same interface.
            Answer<IWindow>();
            Answer<IKMessageBoxService>();
            Answer<IProgressWindow>();
            Answer<IAppUiSuspender>();
            Toasts = new RecordingToasts();
            // Registered as a singleton, so the instance the container hands out is the one Toasts
            // exposes until the next Register.
            _ioc.Register<IToastMessageShower>(() => Toasts);
            // Called last, so the test's own registrations override any earlier one for the same
            // service.
            dialogs(_ioc);
        }

        /// <summary>A service that answers nothing: it is resolved as null.</summary>
        private static void Answer<T>() where T : class => _ioc.Register<T>(() => null, new Nothing());

        /// <summary>
        /// A lifestyle whose registrations ignore both the concrete type and the creator delegate
        /// and always produce Null.
        /// </summary>
        private sealed class Nothing : Lifestyle
        {
            public Nothing() : base("Nothing")
            {
            }

            /// <summary>
            /// Reports the same length as Singleton, so lifestyle comparisons treat a null service
            /// like a singleton dependency.
            /// </summary>
            public override int Length => Singleton.Length;

            protected override Registration CreateRegistrationCore(Type concreteType, Container container) => new Null(this, container, concreteType);

            protected override Registration CreateRegistrationCore<TService>(Func<TService> instanceCreator, Container container) =>
                new Null(this, container, typeof(TService));
        }

        private sealed class Null : Registration
        {
            /// <summary>
            /// No instance creator is given; the instance comes only from BuildExpression.
            /// </summary>
            public Null(Lifestyle lifestyle, Container container, Type type) : base(lifestyle, container, type, null)
            {
            }

            /// <summary>
            /// A constant typed as the registered type, so the compiled resolver returns null of
            /// that type and any consumer gets null injected.
            /// </summary>
            public override Expression BuildExpression() => Expression.Constant(null, ImplementationType);
        }

        /// <summary>
        /// Convention registration: for a class named Modules, an exported interface named IModules
        /// is bound to it; classes without such an interface are skipped.
        /// </summary>
        private static void AutoRegisterIAtoA(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the exception's Types array holds null in their
                // place; the loaded, visible ones are kept.
                types = e.Types.Where(t => t != null && t.IsVisible).ToArray();
            }
            // Some of these are registered explicitly below with constructor arguments
            // (SubsystemModel, SubsystemFactory, DBRepository, DBUsageRecorder), and
            // ConfigToolSettings is replaced by RennoToToolSettings.
            var excluded = new[] { typeof(ModbusSlaveVar), typeof(AxisConfig), typeof(IoConfig), typeof(ModuleConfig), typeof(SubsystemModel),
                typeof(TuningMoveExecutor), typeof(DBRepository), typeof(DBUsageRecorder), typeof(AxisModel), typeof(IoModel), typeof(SubsystemFactory),
                typeof(ConfigToolSettings) };
            // Classes with two or more public constructors are left out, since auto-wiring needs a
            // single constructor to choose.
            foreach (var type in types.Where(t => !t.IsAbstract && t.GetConstructors().Count(c => c.IsPublic) < 2 && !excluded.Contains(t)))
            {
                // If two interfaces with that name were implemented, SingleOrDefault would throw.
                var service = type.GetInterfaces().SingleOrDefault(i => i.Name == "I" + type.Name);
                if (service == null)
                    continue;
                try
                {
                    // The progress dialog service is transient, so each resolution builds a new
                    // one; every other match is a singleton.
                    _ioc.Register(service, type, type == typeof(TuningProgressDialogService) ? Lifestyle.Transient : Lifestyle.Singleton);
                }
                catch (TypeLoadException)
                {
                    // A class that needs WPF.
                }
            }
        }

        private static void RegisterSingletons(bool isAxelOffline)
        {
            // Read from the application configuration, defaulting to 120 and 60 months, and
            // captured by the Api and Controller creators.
            ushort lifeTime = AppConfigUtils.GetUshort("DefaultCertificateLifeTimeInMonths", 120);
            ushort recreationThreshold = AppConfigUtils.GetUshort("CertificateRecreationThresholdInMonths", 60);
            _ioc.Register(() => new Api(lifeTime, recreationThreshold));
            _ioc.Register(() => new Controller(lifeTime, recreationThreshold));
            _ioc.Register(() => new RuntimeConnectionInfo());
            // Both registrations are singletons, so the interface and the concrete type resolve to
            // the same RuntimeConnectionInfo.
            _ioc.Register<IRuntimeConnectionInstanceInfo>(() => _ioc.GetInstance<RuntimeConnectionInfo>());

            _ioc.Register<IUiActionInvoker>(() => new DebugUiActionInvoker());
            _ioc.Register<IDispatcherInvoker, DispatcherInvoker>();
            _ioc.Register<IKsRuntimeDetector, KsRuntimeDetector>();

            if (isAxelOffline)
            {
                _ioc.Register<IApi>(() => new TestApi());
                _ioc.Register<ILicenseStore, UnlimitedLicenseStore>();
            }
            else
            {
                _ioc.Register<IApi>(() => _ioc.GetInstance<Api>());
                _ioc.Register<ILicenseStore, DynamicLicenseStore>();
            }

            // One AlFramework singleton stands behind all nine interfaces below, so state set
            // through one of them is seen through the others.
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

            _ioc.Register<AxesUI>();
            _ioc.Register<IoModulesUI>();
            _ioc.Register<DevicesUI>();
            _ioc.Register<ProjectUI>();
            _ioc.Register<IUiNode, TestUiNode>();
            // Built by hand with null as its first argument and the container's subsystem config
            // as the second.
            _ioc.Register(() => new SubsystemUI(null, _ioc.GetInstance<ISubsystemConfig>()));

            if (isAxelOffline)
                RegisterForLogicLab();
            else
                RegisterForTuningConsole();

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
            _ioc.Register<ICamObjectRepositoryInternalAccess>(() => _ioc.GetInstance<CamObjectRepository>());
            _ioc.Register<AppConfigForCam>(() => new AppConfigForCam
            {
                CamChartAntiAliasing = AppConfig.CamChartAntiAliasing,
                CamPositionDecimalPlaceCount = AppConfig.CamPositionDecimalPlaceCount,
            });
        }

        private static void RegisterForTuningConsole()
        {
            // SubsystemFactory is excluded from the convention pass so that it gets the configured
            // update interval here.
            _ioc.Register<ISubsystemFactory>(() => new SubsystemFactory(updateInterval: AppConfig.SubsystemUpdateInterval));
            _ioc.Register<IRuntimeSubsystemContainer>(() => new RuntimeSubsystemContainer(_ioc.GetInstance<ISubsystemFactory>()));
            _ioc.Register<ISubsystemModel>(() => new SubsystemModel(_ioc.GetInstance<IRuntimeSubsystemContainer>(), _ioc.GetInstance<IOpcUaConnection>()));
            _ioc.Register<IRemoteController, RemoteController>();
            _ioc.Register<IOpcUaConnection>(() => new OpcUaConnection(_ioc.GetInstance<Api>(), _ioc.GetInstance<IRemoteController>(),
                _ioc.GetInstance<IRuntimeSubsystemContainer>()));

            _ioc.Register<StartPageVM>();
            _ioc.Register<SelectAxisFromDbVM>();
            _ioc.Register<SelectIoFromDbVM>();
            // The product's major and minor version (ProductVersion.MAJOR_MINOR, internal to the program).
            string esidbDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "RennoLix/KINGSTAR/4.5/ConfigurationTool/ESIDB/");
            _ioc.Register<IRemoteDBAccess>(() => _ioc.GetInstance<IRemoteController>());
            _ioc.Register<IDBUsageRecorder>(() => new DBUsageRecorder(esidbDir));
            _ioc.Register<IDBRepository>(() => new DBRepository(esidbDir, remoteDbAccess: _ioc.GetInstance<IRemoteDBAccess>(),
                usageRecorder: _ioc.GetInstance<IDBUsageRecorder>(), AppConfig.MaxIZDBCacheCount, AppConfig.MaxUserDBCacheCount));
            // Forwarded, so IESIData and IESIDataRepository resolve to the same singleton.
            _ioc.Register<IESIData>(() => _ioc.GetInstance<IESIDataRepository>());
            _ioc.Register<IGlobalVariableNameChecker, TuningConsoleGlobalVariableNameChecker>();
            _ioc.Register<IUiUpdatablesRepository, UiUpdatablesRepository>();
            _ioc.Register<IUiUpdatablesGetter>(() => _ioc.GetInstance<IUiUpdatablesRepository>());
            _ioc.Register<IUiValuesUpdater, UiValuesUpdater>();
            // The user settings are App's (ConfigToolSettings, which keeps the main window's WindowState): a new user's
            // settings stand for them.
            _ioc.Register<IConfigToolSettings, RennoToToolSettings>();
            // A fresh settings object on each creation, though the singleton lifestyle builds it
            // only once per container.
            _ioc.Register<IProjectSettings>(() => new NewUserSettings());
            _ioc.Register<IAutoTunerFactory, AutoTunerFactory>();
        }

        private static void RegisterForLogicLab()
        {
            // Offline: the OPC UA connection is the test one, and the subsystem model is the
            // single OfflineSubsystem instance.
            _ioc.Register<IOpcUaConnection>(() => new TestOpcUaConnection());
            _ioc.Register<OfflineSubsystem>();
            _ioc.Register<ISubsystemModel>(() => _ioc.GetInstance<OfflineSubsystem>());
            _ioc.Register<IGlobalVariableNameChecker, LogicLabGlobalVariableNameChecker>();
            _ioc.Register<ScanBusVM>();
            _ioc.Register<AddSlaveWizardVM>();
            _ioc.Register<SelectSlaveVM>();
            _ioc.Register<BusAutoMatchingVM>();
            _ioc.Register<MatchingVM>();
            _ioc.Register<ConfigSlaveVM>();
            _ioc.Register<ModbusSlaveVM>();
            _ioc.Register<PairSaver>();
            _ioc.Register<IKLabSlavesConfigChangeHandler, RennoToSlavesConfigChangeHandler>();
            _ioc.Register<IKLabSubsystemConfigChangeHandler, RennoToSubsystemConfigChangeHandler>();
            _ioc.Register<IKLabModbusSlaveVarChangeHandler, RennoToModbusSlaveVarChangeHandler>();
            _ioc.Register<IKLabCamProfileChangeHandler, RennoToCamProfileChangeHandler>();
            _ioc.Register<IKLabCamTablePointsChangeHandler, RennoToCamTablePointsChangeHandler>();
            // The plug-in path has no ESI database; EmptyESIData answers for it.
            _ioc.Register<IESIData>(() => new EmptyESIData());
            _ioc.Register<IConfigToolSettings, RennoToToolSettings>();
        }

        /// <summary>The toast service (the main window's), keeping the messages it was told to show.</summary>
        public sealed class RecordingToasts : IToastMessageShower
        {
            /// <summary>
            /// Messages in the order they were shown; the list is not cleared, only replaced with
            /// Toasts on the next Register.
            /// </summary>
            public List<string> Shown { get; } = new List<string>();

            public void ShowToastMessage(string msg, MessageDuration time = MessageDuration.Short) => Shown.Add(msg);
        }

        /// <summary>
        /// Not in debug mode and with no recent files.
        /// </summary>
        private class NewUserSettings : IProjectSettings
        {
            public bool IsDebugMode => false;

            public IEnumerable<string> RecentFilesData => Enumerable.Empty<string>();
        }
    }
}
