/*
 * Builds the application's object graph in the MVVM Light SimpleIoc default container and exposes
 * often-used services as static shortcuts. Register must run before any shortcut is read, and it
 * does nothing in the designer. Most registrations are type mappings or lazy factories. Several
 * interfaces resolve through a factory to one concrete instance, so a single ChannelsOwner,
 * GroupingManager or SciChartVM fills each of its roles. The AppConfig.SkipInitKS switch chooses
 * between the real Api and a scripted NSubstitute fake for IApi, and between the real and the test
 * log memory owner.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using NSubstitute;
using System.Configuration;

namespace RennoLix.KINGSTAR.Scope
{
    public static class Locator
    {
        public static void Register()
        {
            if (ViewModelBase.IsInDesignModeStatic) return;

            // Both certificate settings fall back to 120 and 60 months when the app config gives
            // no value, and they feed the Controller and Api constructors.
            var defaultCertificateLifeTimeInMonths =
                AppConfigUtils.GetUshort("DefaultCertificateLifeTimeInMonths", 120);

            var certificateRecreationThresholdInMonths =
                AppConfigUtils.GetUshort("CertificateRecreationThresholdInMonths", 60);

            _ioc.Register(() => App.RuntimeConnectionInfo);

            _ioc.Register(() => new Controller(defaultCertificateLifeTimeInMonths,
                certificateRecreationThresholdInMonths));
            _ioc.Register<IRemoteController, RemoteController>();
            // The connection watches the OPC UA client, so it is registered in both modes.
            _ioc.Register(() => new Api(defaultCertificateLifeTimeInMonths,
                certificateRecreationThresholdInMonths));
            _ioc.Register<IRuntimeConnector, RuntimeConnector>();
            _ioc.Register<IOpcUaConnectionDialogService, OpcUaConnectionDialogService>();
            _ioc.Register<IOpcUaConnection>(() => new OpcUaConnection(_ioc.GetInstance<Api>(),
                _ioc.GetInstance<IRemoteController>(), null));
            _ioc.Register<MainWindow>();
            // Resolving through the MainWindow registration, instead of mapping a second type,
            // makes IWindow and MainWindow resolve to the same object.
            _ioc.Register<IWindow>(() => _ioc.GetInstance<MainWindow>());
            _ioc.Register<IProgressWindow, ProgressWindow>();
            _ioc.Register<IKMessageBoxService,DefaultKMessageBoxService>();
            _ioc.Register<IUserVariables, UserVariables>();
            _ioc.Register<ISciChartVM, SciChartVM>();
            // Chart logging and X-axis queries both go to the single chart view model.
            _ioc.Register<ILoggableChart>(()=> _ioc.GetInstance<ISciChartVM>());
            _ioc.Register<IXAxisInfo>(() => _ioc.GetInstance<ISciChartVM>());
            _ioc.Register<ChannelsOwnerVM>();
            // The factory runs on first resolve, so these app settings are read only then.
            // int.Parse throws if a key is missing or not an integer. The update interval is
            // stored in units of 100 ms: a setting of 5 gives 500 ms.
            _ioc.Register<IKLogger>(() =>
            {
                return new KLogger(_ioc.GetInstance<IApi>(), _ioc.GetInstance<ILoggableChart>(), new ChartUpdateParam
                {
                    CHART_UPDATE_INTERVAL_IN_MS = 100 * int.Parse(ConfigurationManager.AppSettings["ChartUpdateIntervalIn100Ms"]),
                    MAX_INTERVAL_WAITED_FOR_LOG_DATA = int.Parse(ConfigurationManager.AppSettings["MaxIntervalsWaited"]),
                    ALLOWED_DRIFT_INTERVAL_COUNT = int.Parse(ConfigurationManager.AppSettings["AllowedDriftIntervalCount"])
                });
            });
            _ioc.Register<IKsRuntimeDetector, KsRuntimeDetector>();
            _ioc.Register<IRecorderVM, RecorderVM>();
            _ioc.Register<MainWindowVM>();
            _ioc.Register<IKsModel, KsModel>();
            _ioc.Register<SidebarVM>();
            _ioc.Register<IZoomPanTargetManager, ZoomPanTargetManager>();
            _ioc.Register<IYAxesManager, YAxesManager>();
            _ioc.Register<ChannelsOwner>();
            _ioc.Register<GroupingManager>();
            // These three lines alias interfaces to the concrete ChannelsOwner and GroupingManager
            // registered just above.
            _ioc.Register<IChannelsOwner>(() => _ioc.GetInstance<ChannelsOwner>());
            _ioc.Register<IGroupChangedNotifier>(() => _ioc.GetInstance<GroupingManager>());
            _ioc.Register<IChannelAddedRemovedNotifier>(() => _ioc.GetInstance<ChannelsOwner>());

            if (AppConfig.SkipInitKS)
            {
                _ioc.Register(() =>
                {
                    // The fake reports success for creation and status and returns an empty
                    // user-variable list. It writes the EtherCAT OP state into the status object
                    // the caller passes.
                    var fakeApi = Substitute.For<IApi>();
                    fakeApi.Create(default, default).ReturnsForAnyArgs(KsError.errNoError);
                    fakeApi.GetVariables(default).Returns(ApiReflectionBuilder.ReflectionCreateKsReturn(new UserVariable[] { }));
                    fakeApi.GetStatus(Arg.Do<SubsystemStatus>(status => status.State = EthercatState.ecatOP), default).ReturnsForAnyArgs(KsError.errNoError);
                    // Only the default feature value (the cycle time) gets 0.001.
                    fakeApi.GetFeatureStatus(default).Returns(ApiReflectionBuilder.ReflectionCreateKsReturn(0.001));
                    // The log status is built and filled through reflection. Every Log call
                    // returns this same object, with InSyncLatch 10000 and Active true.
                    var logStatus = ApiReflectionBuilder.ReflectionCreateKsCommandStatus(0);
                    logStatus.GetType().GetProperty(nameof(logStatus.InSyncLatch)).SetValue(logStatus, 10000);
                    logStatus.GetType().GetProperty(nameof(logStatus.Active)).SetValue(logStatus, true);
                    fakeApi.Log(default, default, default, default, default).ReturnsForAnyArgs(logStatus);
                    return fakeApi;
                });
                _ioc.Register<ILogMemoryOwner, TestLogMemoryOwner>();
            }
            else
            {
                // Forwards to the Api registered earlier, so IApi, KLogger and the OPC UA
                // connection share one instance.
                _ioc.Register<IApi>(() => _ioc.GetInstance<Api>());
                _ioc.Register<ILogMemoryOwner, KsLogMemoryOwner>();
            }
        }

        /// <summary>
        /// Static readonly initialisation runs before Register can execute, although this line
        /// comes after it.
        /// </summary>
        private static readonly SimpleIoc _ioc = SimpleIoc.Default;


        #region Public properties

        /// <summary>
        /// Each shortcut asks the container on every read, and the container hands back its cached
        /// instance.
        /// </summary>
        public static IOpcUaConnection OpcUaConnection
        {
            get { return _ioc.GetInstance<IOpcUaConnection>(); }
        }

        public static MainWindow MainWindow
        {
            get { return _ioc.GetInstance<MainWindow>(); }
        }

        public static IRuntimeConnector RuntimeConnector
        {
            get { return _ioc.GetInstance<IRuntimeConnector>(); }
        }

        public static RuntimeConnectionInfo RuntimeConnectionInfo
        {
            get { return _ioc.GetInstance<RuntimeConnectionInfo>(); }
        }

        public static IUserVariables UserVariables
        {
            get { return _ioc.GetInstance<IUserVariables>(); }
        }
        public static IChannelsOwner ChannelsOwner
        {
            get { return _ioc.GetInstance<IChannelsOwner>(); }
        }
        public static MainWindowVM MainWindowVM
        {
            get { return _ioc.GetInstance<MainWindowVM>(); }
        }

        public static ISciChartVM SciChartVM
        {
            get { return _ioc.GetInstance<ISciChartVM>(); }
        }

        public static SidebarVM SidebarVM
        {
            get { return _ioc.GetInstance<SidebarVM>(); }
        }

        public static IZoomPanTargetManager ZoomPanTargetManager
        {
            get { return _ioc.GetInstance<IZoomPanTargetManager>(); }
        }
        #endregion
    }
}
