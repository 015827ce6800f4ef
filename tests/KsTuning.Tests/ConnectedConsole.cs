using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.Tests;

namespace KsTuning.Tests
{
    /// <summary>
    /// The Tuning Console's objects, joined as its container joins them, and 017's server on a free port, over the
    /// runtime's stand-in. Launch is the main window's start (LaunchStateConfigurator: the licences read on every
    /// connect, then RuntimeConnector's connection dialog), with the dialog answered by ConnectionDialog and the
    /// licence dialogue by Licences. Start takes, for a stopped master, the steps the connection page's connect
    /// (Connector) takes once PreConnectProcessor has found the licences the project needs: the runtime's stand-in
    /// publishes none, so the console's own connect is refused (see LicenceTests).
    /// </summary>
    public sealed class ConnectedConsole : IDisposable
    {
        private readonly OpcUaServer _server = new OpcUaServer();
        private Task _launched;
        private Task<ISubsystemModel> _started;

        public ConnectedConsole()
        {
            Program.Register(false, ioc =>
            {
                ioc.Register<IOpcUaConnectionDialogService>(() => new ConnectionDialog(_server.Port));
                ioc.Register<ILicenseErrorDialogueService>(() => Licences);
            });
        }

        public RecordingLicenseErrorDialogue Licences { get; } = new RecordingLicenseErrorDialogue();

        public Task Launch() => _launched ?? (_launched = Program.Get<ILaunchStateConfigurator>().OnMainWindowLoaded());

        public Task<ISubsystemModel> Start() => _started ?? (_started = StartCore());

        /// <summary>A new project (the start page's), then Connector's StartEcat: its connection settings downloaded, then EtherCAT started.</summary>
        private async Task<ISubsystemModel> StartCore()
        {
            await Launch();
            Program.Get<StartPageVM>().NewProjectCommand.Execute(null);
            Program.Get<ISubsystemDownloader>().DownloadConnectionSettings();
            var subsystem = Program.Get<ISubsystemModel>();
            await subsystem.StartAsync((int)RuntimeMachine.Patience.TotalSeconds);
            return subsystem;
        }

        public void Dispose()
        {
            Program.Get<IOpcUaConnection>().Disconnect();
            _server.Dispose();
            RuntimeMachine.EndRtssProcesses();
        }

        /// <summary>
        /// The connection dialog, with the user's entries: instance 0 as the user full, who may read the runtime's
        /// licences and device databases. The dialog connects the controller (OpcUaConnection.ConnectToController, on
        /// the server's port), takes the runtime's device databases, and connects the runtime (ConnectToKsSubsystem),
        /// whose subsystem client and API name the port 62567: they are connected to this server first, and
        /// ConnectToKsSubsystem goes on over those sessions. The dialog closes as soon as ConnectToKsSubsystem has
        /// returned, as the product's does (OpcUaConnectionDialog.Connect_Click), and RuntimeConnector then lets go of
        /// the controller. Each call waits for its reply as long as the console's OpcuaOperationTimeoutInMs, since the
        /// API's own 100 ms are less than a busy machine's server may take.
        /// </summary>
        private sealed class ConnectionDialog : IOpcUaConnectionDialogService
        {
            private readonly int _port;

            public ConnectionDialog(int port)
            {
                _port = port;
            }

            public bool ShowOpcUaConnectionDialog(IWindow ownerWindow, RuntimeConnectionInfo runtimeConnectionInfo, Func<Task> onControllerConnected = null,
                string onConnectedTaskDesc = null)
            {
                ((RemoteController)Program.Get<IRemoteController>()).Port = _port;
                Program.Get<IOpcUaConnection>().ConnectToController("localhost", UserRole.Full, Machine.Password, 0).Wait();
                onControllerConnected().Wait();
                var client = Program.Get<IRuntimeSubsystemContainer>().SubsystemOpcUaClient;
                client.Connect("localhost", UserRole.Full, Machine.Password, _port).Wait();
                client.OperationTimeout = AppConfig.OpcuaOperationTimeoutInMs;
                Program.Get<Api>().Connect("localhost", UserRole.Full, Machine.Password, _port).Wait();
                Program.Get<Api>().Session.OperationTimeout = AppConfig.OpcuaOperationTimeoutInMs;
                Program.Get<IOpcUaConnection>().ConnectToKsSubsystem("localhost", 0, UserRole.Full, Machine.Password).Wait();
                return true;
            }
        }
    }
}
