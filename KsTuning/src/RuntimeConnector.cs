using System.Threading.Tasks;
using System.Windows;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Connects the console to a runtime through the OPC UA connection dialog. Once the controller
    /// answers, the runtime's device databases are taken (from the local cache, or fetched) for the
    /// hardware list. After an unexpected disconnect it says so and offers the dialog again.
    /// </summary>
    public class RuntimeConnector : IRuntimeConnector
    {
        private readonly IOpcUaConnectionDialogService _connectDialogService;
        private readonly IOpcUaConnection _opcUaConnection;
        private readonly IWindow _mainWindow;
        private readonly RuntimeConnectionInfo _runtimeConnectionInfo;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IDBGetter _dbGetter;
        private readonly IESIDataRepository _esiDataRepository;

        public RuntimeConnector(IOpcUaConnectionDialogService connectDialogService, IOpcUaConnection opcUaConnection,
                                IWindow mainWindow, RuntimeConnectionInfo runtimeConnectionInfo,
                                IKMessageBoxService kMessageBoxService, IDBGetter dbGetter, IESIDataRepository esiDataRepository)
        {
            _connectDialogService = connectDialogService;
            _opcUaConnection = opcUaConnection;
            _mainWindow = mainWindow;
            _runtimeConnectionInfo = runtimeConnectionInfo;
            _kMessageBoxService = kMessageBoxService;
            _dbGetter = dbGetter;
            _esiDataRepository = esiDataRepository;

            // Windows are closed and shown on the UI thread only.
            _opcUaConnection.OnDisconnectedUnexpectedly += () =>
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Application.Current.MainWindow?.Activate();
                    _kMessageBoxService.ShowDialogue(LAN.CONNECTION_LOST_RECONNECT);
                    ConnectToRemoteRuntimeWithDialog();
                });
            };
        }

        /// <summary>
        /// A cancelled dialog leaves the console disconnected.
        /// </summary>
        public void ConnectToRemoteRuntimeWithDialog()
        {
            var isConnected = _connectDialogService.ShowOpcUaConnectionDialog(_mainWindow, _runtimeConnectionInfo, UseRuntimeDBs, LAN.GETTING_ESI_DB);
            if (!isConnected)
            {
                return;
            }

            _opcUaConnection.DisconnectController();
            _opcUaConnection.Api.Session.OperationTimeout = AppConfig.OpcuaOperationTimeoutInMs;
        }

        private async Task UseRuntimeDBs()
        {
            var dbs = await _dbGetter.GetDBsForConnectedRuntime();
            _esiDataRepository.InitializeWithDownloadedDBs(dbs[ESIBase.DBType.IZDevices], dbs[ESIBase.DBType.UserDevices]);
        }
    }
}
