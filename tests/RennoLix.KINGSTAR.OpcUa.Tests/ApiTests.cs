using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Tests
{
    [Collection("server")]
    public class ApiTests
    {
        private readonly Server _server;

        public ApiTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task AStatusCallReachesTheServerAndTheControllerHearsTheRuntimeSession()
        {
            var controller = new Controller();
            await controller.Connect("localhost", UserRole.Full, Server.Password, _server.Port);
            // No runtime session exists before the API client calls.
            Assert.False(controller.Control.HasRuntimeClients);

            var api = new Api.Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Server.Password, _server.Port));
            api.Session.OperationTimeout = OpcUaServer.OperationTimeout;
            // A subsystem that is not running is reported as a value, with no error.
            var running = api.SubsystemIsRunning();
            Assert.Equal(KsError.errNoError, running.ErrorId);
            Assert.False(running.Value);

            // The server reports the first runtime session as an event.
            RuntimeMachine.WaitUntil(() => controller.Control.HasRuntimeClients);

            api.Disconnect();
            // After Disconnect, a call returns errOpcDisconnected rather than throwing.
            Assert.Equal(KsError.errOpcDisconnected, api.SubsystemIsRunning().ErrorId);
            controller.Disconnect();
        }
    }
}
