/*
 * Connects the scope to a remote runtime over OPC UA through a connection dialog, and prompts the
 * user to reconnect after the link drops. The constructor subscribes to the connection's
 * unexpected-disconnect event. Its handler closes any open EcatDisconnectedDialogue windows,
 * brings the main window forward, shows the connection-lost message and reopens the same dialog
 * through ConnectToRemoteRuntimeWithDialog. A dialog that reports a connection leads to
 * OnConnected, which adjusts the live session. A dialog that reports none changes nothing.
 */
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using static RennoLix.KINGSTAR.AppCore.StringExtensions;

namespace RennoLix.KINGSTAR.Scope {
    public class RuntimeConnector : IRuntimeConnector {
        private readonly IOpcUaConnectionDialogService _connectDialogService;
        private readonly IRemoteController _remoteController;
        private readonly IOpcUaConnection _opcUaConnection;
        private readonly IWindow _mainWindow;
        private readonly RuntimeConnectionInfo _runtimeConnectionInfo;
        private readonly IKMessageBoxService _kMessageBoxService;


        public RuntimeConnector(IOpcUaConnectionDialogService connectDialogService, IRemoteController remoteController,
                                IOpcUaConnection opcUaConnection, IWindow mainWindow,
                                RuntimeConnectionInfo runtimeConnectionInfo, IKMessageBoxService kMessageBoxService) {
            _connectDialogService = connectDialogService;
            _remoteController = remoteController;
            _opcUaConnection = opcUaConnection;
            _mainWindow = mainWindow;
            _runtimeConnectionInfo = runtimeConnectionInfo;
            _kMessageBoxService = kMessageBoxService;
            _opcUaConnection.OnDisconnectedUnexpectedly += () => {
                                                               // Window work is queued on the application
                                                               // dispatcher, which WPF requires for touching
                                                               // windows; InvokeAsync returns at once without
                                                               // waiting for it to run.
                                                               Application.Current.Dispatcher.InvokeAsync(() => {
                                                                                                              
                                                                                                              var EcatMassageDiags = 
                                                                                                                 from w in Application.Current.Windows.OfType<EcatDisconnectedDialogue>()
                                                                                                                 select w;
                                                                                                             
                                                                                                             // Any disconnect dialog still open is closed before
                                                                                                             // the reconnect prompt appears.
                                                                                                             foreach (var EcatMassageDiag in EcatMassageDiags)
                                                                                                             {
                                                                                                                 EcatMassageDiag.Close();
                                                                                                             }
                                                                                                              
                                                                                                              Application.Current.MainWindow.Activate();
                                                                                                              _kMessageBoxService.ShowDialogue(LAN.CONNECTION_LOST_RECONNECT);
                                                                                                              // The message comes first, then the connection
                                                                                                              // dialog. Reconnecting takes the same path as a
                                                                                                              // manual connect, so OnConnected runs again on
                                                                                                              // success.
                                                                                                              ConnectToRemoteRuntimeWithDialog();
                                                                                                          });
                                                           };
        }

        public void ConnectToRemoteRuntimeWithDialog() {
            // The two null arguments are passed to the dialog unchanged; a false result ends the
            // method without touching the session.
            var isConnected = _connectDialogService.ShowOpcUaConnectionDialog(_mainWindow, _runtimeConnectionInfo, null, null);
            if (!isConnected) {
                return;
            }          

            OnConnected();
        }

        private void OnConnected() {
            // The controller is disconnected before the timeout is set. The timeout, in
            // milliseconds from AppConfig, is written onto the current session and applies to its
            // later OPC UA operations.
            _opcUaConnection.DisconnectController();

            _opcUaConnection.Api.Session.OperationTimeout = AppConfig.OpcuaOperationTimeoutInMs;
        }
    }
}
