using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.Tests;

namespace KsTuning.Tests
{
    /// <summary>
    /// The Tuning Console's objects, joined as its container joins them, and 017's server on the port the console's
    /// connection names (62567, awaited while another test run holds it), over the runtime's stand-in. Connect takes
    /// the steps of RuntimeConnector's connection, whose dialog is a WPF window: the dialog's connection
    /// (OpcUaConnection.ConnectToController, then ConnectToKsSubsystem) to instance 0 as the console's default role
    /// (Api), but for the runtime's device databases, which that role may not read; then RuntimeConnector's own steps
    /// after the dialog. EtherCAT is started through the SubsystemModel, as the connection settings page does.
    /// </summary>
    public sealed class ConnectedConsole : IDisposable
    {
        private readonly OpcUaServer _server = new OpcUaServer(62567);
        private Task<ISubsystemModel> _connected;

        public ConnectedConsole()
        {
            Program.Register(false, ioc => { });
        }

        public Task<ISubsystemModel> Connect() => _connected ?? (_connected = ConnectCore());

        private static async Task<ISubsystemModel> ConnectCore()
        {
            var connection = Program.Get<IOpcUaConnection>();
            await connection.ConnectToController("localhost", UserRole.Api, Machine.Password, 0);
            await connection.ConnectToKsSubsystem("localhost", 0, UserRole.Api, Machine.Password);
            connection.DisconnectController();
            connection.Api.Session.OperationTimeout = AppConfig.OpcuaOperationTimeoutInMs;
            Program.Get<IRuntimeSubsystemContainer>().SubsystemOpcUaClient.OperationTimeout = AppConfig.OpcuaOperationTimeoutInMs;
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
    }
}
