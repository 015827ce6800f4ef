/*
 * Registrations for online Tuning Console mode, used when isAxelOffline is false. The subsystem
 * and OPC UA chain is registered first. Window and view-model registrations follow, then database
 * access rooted in a versioned ESIDB folder under roaming application data, and finally ESI,
 * settings, UI update and auto-tuner services. Most entries are factory lambdas that forward to
 * other singletons, so one object can stand behind several interfaces.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.TuningCore;
using log4net;
using SimpleInjector;
using System;
using System.IO;
using System.Reflection;
using RennoLix.KINGSTAR.VersionInternal;
using RennoLix.KINGSTAR.Base;

namespace KsTuning
{
    public static class TuningSingletons
    {
        static Container _ioc => CompositionRoot.Ioc;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void RegisterForTuningConsole()
        {
            RegisterISubsystemModelAndOpcUaTypes();

            _ioc.Register<MainWindow>();
            // Outside unit tests, IWindow and IToastMessageShower both resolve to the one
            // MainWindow. Under tests, each singleton registration creates its own UnitTestWindow,
            // so the two services return different objects.
            _ioc.Register<IWindow>(() =>
            {
                return KDebugger.IsUnitTesting
                       ? (IWindow) new UnitTestWindow()
                       : _ioc.GetInstance<MainWindow>();
            });
            _ioc.Register<IToastMessageShower>(() =>
            {
                return KDebugger.IsUnitTesting
                       ? (IToastMessageShower)new UnitTestWindow()
                       : _ioc.GetInstance<MainWindow>();
            });
            
            _ioc.Register<StartPageVM>();
            _ioc.Register<SelectAxisFromDbVM>();
            _ioc.Register<SelectIoFromDbVM>();

            // Computed once here. The folder depends on ProductVersion.MAJOR_MINOR, so each
            // major.minor version uses its own ESIDB folder.
            string esidbDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "RennoLix/KINGSTAR/" + ProductVersion.MAJOR_MINOR + "/ConfigurationTool/ESIDB/"
                );

            // Database access goes through the same RemoteController singleton that
            // OpcUaConnection receives.
            _ioc.Register<IRemoteDBAccess>(() => _ioc.GetInstance<IRemoteController>());
            // DBUsageRecorder and DBRepository are excluded from auto-registration and built here
            // with esidbDir. The repository shares the recorder singleton and uses the cache
            // limits from AppConfig.
            _ioc.Register<IDBUsageRecorder>(() => new DBUsageRecorder(esidbDir));
            _ioc.Register<IDBRepository>(() => new DBRepository(
                esidbDir,
                remoteDbAccess: _ioc.GetInstance<IRemoteDBAccess>(),
                usageRecorder: _ioc.GetInstance<IDBUsageRecorder>(),
                AppConfig.MaxIZDBCacheCount,
                AppConfig.MaxUserDBCacheCount)
            );

            // IESIData forwards to whatever IESIDataRepository resolves to.
            _ioc.Register<IESIData>(()=>_ioc.GetInstance<IESIDataRepository>());
            _ioc.Register<IGlobalVariableNameChecker, TuningConsoleGlobalVariableNameChecker>();

            _ioc.Register<IUiUpdatablesRepository, UiUpdatablesRepository>();
            // The getter and the repository are one object, so updatables added through the
            // repository are visible through the getter.
            _ioc.Register<IUiUpdatablesGetter>(() => _ioc.GetInstance<IUiUpdatablesRepository>());
            _ioc.Register<IUiValuesUpdater, UiValuesUpdater>();
            // Returns App.SettingsManager.Settings as it is when first requested, and then keeps
            // that object.
            _ioc.Register<IConfigToolSettings>(() => App.SettingsManager.Settings);
            _ioc.Register<IAutoTunerFactory,AutoTunerFactory>();
        }

        private static void RegisterISubsystemModelAndOpcUaTypes()
        {
            // SubsystemFactory is excluded from auto-registration so that it can receive the
            // update interval from AppConfig.
            _ioc.Register<ISubsystemFactory>(() =>
            {
                return new SubsystemFactory(
                    updateInterval: AppConfig.SubsystemUpdateInterval);
            });
            _ioc.Register<IRuntimeSubsystemContainer>(() =>
            {
                return new RuntimeSubsystemContainer(
                    _ioc.GetInstance<ISubsystemFactory>());
            });
            // SubsystemModel and OpcUaConnection both receive the single
            // RuntimeSubsystemContainer, so they work on the same subsystem set.
            _ioc.Register<ISubsystemModel>(() =>
            {
                return new SubsystemModel(
                    _ioc.GetInstance<IRuntimeSubsystemContainer>(),
                    _ioc.GetInstance<IOpcUaConnection>());
            });

            _ioc.Register<IRemoteController, RemoteController>();

            _ioc.Register<IOpcUaConnection>(() =>
            {
                return new OpcUaConnection(
                    _ioc.GetInstance<Api>(),
                    _ioc.GetInstance<IRemoteController>(),
                    _ioc.GetInstance<IRuntimeSubsystemContainer>());
            });
        }
    }
}
