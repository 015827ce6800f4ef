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
    /// connection names (62567, awaited while another test run holds it), over the runtime's stand-in.
    /// RuntimeConnector connects through the connection dialog, whose first step (OpcUaConnection.ConnectToController)
    /// is refused here, since the RtUtility stand-in answers no boot line and 017 reports the real-time subsystem not
    /// booted; its last step (OpcUaConnection.ConnectToKsSubsystem) connects the subsystem and then drops it, since
    /// 023's subsystem never reports itself initialized. Connect connects the subsystem that the console's
    /// SubsystemFactory made, as ConnectToKsSubsystem does first, with the user full, and starts EtherCAT through the
    /// SubsystemModel, as the connection settings page does.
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
            var client = Program.Get<IRuntimeSubsystemContainer>().SubsystemOpcUaClient;
            var subsystem = Program.Get<ISubsystemModel>();
            await client.Connect("localhost", UserRole.Full, Machine.Password);
            client.OperationTimeout = AppConfig.OpcuaOperationTimeoutInMs;
            await subsystem.StartAsync((int)RuntimeMachine.Patience.TotalSeconds);
            return subsystem;
        }

        public void Dispose()
        {
            Program.Get<IRuntimeSubsystemContainer>().SubsystemOpcUaClient.Disconnect();
            _server.Dispose();
            RuntimeMachine.EndRtssProcesses();
        }
    }
}
