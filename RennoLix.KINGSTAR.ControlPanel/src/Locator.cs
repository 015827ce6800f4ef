/*
 * Registers the control panel's services and view models in MvvmLight's default SimpleIoc
 * container and offers static getters that resolve a few of them. Register must run before any
 * getter is used, and later calls return at once. SimpleIoc hands out one shared instance per
 * registered type. Dependencies such as the shared locks and the status cache therefore reach
 * every consumer as the same object. The factory registrations map several interfaces onto one
 * existing instance.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Local;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public static class Locator
    {
        private static readonly SimpleIoc _ioc = SimpleIoc.Default;

        /// <summary>
        /// Makes every call to Register after the first a no-op.
        /// </summary>
        private static bool _registered = false;
        public static void Register()
        {
            if (_registered) return;
            _registered = true;

            // OPC UA Server
            _ioc.Register<IOpcUaServerController, OpcUaServerController>();

            // AppCore
            _ioc.Register<IRtNetwork, RtNetwork>();
            _ioc.Register<RtApiLock>();

            _ioc.Register<UpdateConnectionStateLock>();
            _ioc.Register<UpdateKsProcessesLock>();

            _ioc.Register<ILicenseCache, LicenseCache>();
            // Resolves to the same LicenseCache object as ILicenseCache, so both interfaces share
            // one state.
            _ioc.Register<ILicenseInfoOwner>(() => _ioc.GetInstance<ILicenseCache>());

            _ioc.Register<RtControlSubsystem>();
            // Wraps the concrete subsystem with the two update locks; KsApi's poll thread takes
            // the same UpdateConnectionStateLock instance.
            _ioc.Register<IRtControlSubsystem>(() => new RtControlSubsystemWithUpdateLocks(
            _ioc.GetInstance<RtControlSubsystem>(),
            _ioc.GetInstance<UpdateConnectionStateLock>(),
            _ioc.GetInstance<UpdateKsProcessesLock>()));

            _ioc.Register<RtxStatusCache, RtxStatusCache>();
            _ioc.Register<IRtxStatusCache>(() => _ioc.GetInstance<RtxStatusCache>());
            // One RtxStatusCache serves as both IRtxStatusCache and IKsPlcMutex, so the mutex
            // state seen by KsApi, KingstarSystem and PlcSystem all comes from that cache.
            _ioc.Register<IKsPlcMutex>(() => _ioc.GetInstance<RtxStatusCache>());

            _ioc.Register<IRtAsyncOperator, RtAsyncOperator>();

            _ioc.Register<IKsApi, KsApi>();

            _ioc.Register<IRtxMessageBus, RtxMessageBus>();
            _ioc.Register<IRtxErrorDetector, RtxErrorDetector>();

            _ioc.Register<IRtConfigSubsystem, RtConfigSubsystem>();

            // system
            _ioc.Register<IRealTimeSystem, RealTimeSystem>();
            _ioc.Register<IKingstarSystem, KingstarSystem>();
            _ioc.Register<IPlcSystem, PlcSystem>();
            // These AppCore-qualified registrations are the starter and stopper PlcSystem takes.
            // They are separate registrations from the unqualified IPlcStarter and IPlcStopper
            // further down.
            _ioc.Register<AppCore.IPlcStarter, AppCore.PlcStarter>();
            _ioc.Register<AppCore.IPlcStopper, AppCore.PlcStopper>();
            _ioc.Register<IOpcUaSystem, OpcUaSystem>();

            // utilities
            _ioc.Register<IKMessageBoxService, KMessageBoxService>();

            // main window
            _ioc.Register<MainVM, MainVM>();

            // sub-view models
            _ioc.Register<Rtx64PanelVM, Rtx64PanelVM>();
            _ioc.Register<KsPanelVM, KsPanelVM>();
            _ioc.Register<PlcPanelVM, PlcPanelVM>();

            _ioc.Register<ISwitchingCounter, SwitchingCounter>();

            _ioc.Register<IPlcCode, PlcCode>();
            _ioc.Register<IPlcStarter, PlcStarter>();
            _ioc.Register<IPlcState, PlcState>();
            _ioc.Register<IPlcStopper, PlcStopper>();
            _ioc.Register<IPlcOpcUA, PlcOpcUA>();

            _ioc.Register<IKsStarter, KsStarter>();
            _ioc.Register<IKsState, KsState>();
            _ioc.Register<IKsStopper, KsStopper>();

            _ioc.Register<IRtx64Starter, Rtx64Starter>();
            _ioc.Register<IRtx64State, Rtx64State>();
            _ioc.Register<IRtx64Stopper, Rtx64Stopper>();

            _ioc.Register<IMainWindowVisibility, MainWindowVisibility>();

            // The settings file path is the entry assembly's folder combined with
            // KingStarControlPanelSettings.xml.
            _ioc.Register<ISettingsManager<KingStarControlPanelSettings>>(() =>
                new SettingsManager<KingStarControlPanelSettings>(Path.Combine(
                    Directory.GetParent(Assembly.GetEntryAssembly().Location).ToString(),
                    "KingStarControlPanelSettings.xml"), "KingStarControlPanel", "KingStarControlPanelSettings.xml"));
        }

        /// <summary>
        /// Each getter resolves from the container on every read and returns the shared instance,
        /// which requires Register to have run first.
        /// </summary>
        public static IOpcUaServerController OpcUaServerStateProvider
        {
            get
            {
                return _ioc.GetInstance<IOpcUaServerController>();
            }
        }

        public static IRealTimeSystem RealTimeSystem
        {
            get { return _ioc.GetInstance<IRealTimeSystem>(); }
        }

        public static MainVM MainVM
        {
            get { return _ioc.GetInstance<MainVM>(); }
        }

        public static IKMessageBoxService KMessageBoxService
        {
            get { return _ioc.GetInstance<IKMessageBoxService>(); }
        }

        public static ISettingsManager<KingStarControlPanelSettings> SettingsManager
        {
            get { return _ioc.GetInstance<ISettingsManager<KingStarControlPanelSettings>>(); }
        }

        public static ILicenseInfoOwner LicenseInfoOwner
        {
            get { return _ioc.GetInstance<ILicenseInfoOwner>(); }
        }
    }
}
